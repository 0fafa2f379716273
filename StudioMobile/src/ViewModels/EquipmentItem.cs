/*
 * Holds one equipment entry as plain strings, IDs and flags, a parent ID with a group flag, and a
 * dynamic property object, in a type that exposes a change-notification event.
 */
using System.ComponentModel;
using EvdaVia.DynamicObjects;

namespace StudioMobile.ViewModels
{
	public class EquipmentItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string ItemNum { get; set; }

		public long ItemID { get; set; }

		public bool IsGroup { get; set; }

		public long ParentID { get; set; }

		public string FxCatType { get; set; }

		public string Category { get; set; }

		public string Tag { get; set; }

		public string Quantity { get; set; }

		/// <summary>
		/// The constructor does not set this, so it starts as false by default.
		/// </summary>
		public bool ShowItem { get; set; }

		public SwQtDynamicObject Properties;

		public EquipmentItem()
		{
			ItemNum = string.Empty;
			ItemID = 0;
			IsGroup = false;
			ParentID = 0;
			FxCatType = string.Empty;
			Category = string.Empty;
			Tag = string.Empty;
			Quantity = string.Empty;
			// Each item gets its own new object, so Properties is non-null right after
			// construction.
			Properties = new SwQtDynamicObject();
		}
	}
}
