using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using StudioMobile.Resx;
using StudioMobile.Helpers;
using EvdaVia.DynamicObjects;
using StudioMobile.ViewModels;
using StudioMobile.Models;

namespace StudioMobile.Views.Equipment
{
	/// <summary>
	/// A screen that lists Equipment items for a selected parent (Service Agreement)
	/// </summary>
	public partial class EquipmentList : SwContentPage
	{
		private DynamicItem selectedServiceAgreement;
		private List<EquipmentItem> currentItems = new List<EquipmentItem>();
		private int currentItemNum = 1;

		public EquipmentList ()
		{
			// Set the Page Name
			PageName = "Equipment List";
			GlobalFunctions.CurrentDebugLogs.AddRecord( new LogRecord ($"{PageName}: Page Initialization") );
			InitializeComponent ();
			// Other Setup
			lstEquipmentItems.ItemsSource = App.CurrentData.EquipmentData;
			lstEquipmentItems.ItemTapped += ShowEquipmentItem;
			// On iOS the picker selection only takes effect when the load button is pressed. Other
			// platforms reload as soon as the selection changes.
			if (Device.RuntimePlatform == Device.iOS)
			{
				btnLoad.Clicked += UnfocusedPicker;
			}
			else
			{
				spnServiceAgreement.SelectedIndexChanged += ChangeSelectedAgreement;
			}
			ContinueInitialization ();
		}

		private void UnfocusedPicker(object sender, EventArgs e)
		{
			// Nothing is selected when SelectedIndex is -1, and ChangeSelectedAgreement would
			// index Items with it.
			if (spnServiceAgreement.SelectedIndex >= 0)
			{
				ChangeSelectedAgreement (sender, new EventArgs());
			}
		}

		/// <summary>
		/// ContinueInitialization is a small routine to finish setting up the Activity.
		/// </summary>
		private void ContinueInitialization()
		{
			// Load the data, synchronously
			LoadServiceAgreementData ();
			// Clear out the equipment data, since nothing is selected yet
			ClearEquipmentData (true);
		}

		/// <summary>
		/// ClearEquipmentData is a small routine to clear out the Equipment data.
		/// </summary>
		private void ClearEquipmentData(bool dontShowProgress = false)
		{
			// Clear out everything here.
			App.CurrentData.EquipmentData.Clear ();
			currentItems.Clear ();
			// Bring up progress bar again
			if (!dontShowProgress)
				ShowProgressBar (AppResources.titlePleaseWait, AppResources.lblLoadingEquipmentItems);
		}

		/// <summary>
		/// EquipmentFinalization is a small routine to finalize processing of Equipment items.
		/// </summary>
		private void EquipmentFinalization()
		{
			// Finalize things here.
			try
			{
				LastDataPoll.equipmentData = DateTime.Now;
				foreach (EquipmentItem item in currentItems)
				{
					// Only items marked ShowItem reach the bound list, and currentItems keeps
					// every item for parent lookups.
					if (item.ShowItem)
						App.CurrentData.EquipmentData.Add (item);
				}
			}
			finally
			{
				// Hide progress bar
				HideProgressBar ();
			}
		}

		// Clear out Service Agreement data
		private void ClearSAData()
		{
			// Clear out everything here, before the loader adds the new rows.
			App.CurrentData.ServiceAgreementData.Clear ();
			// Bring up progress bar again
			ShowProgressBar (AppResources.titlePleaseWait, AppResources.lblLoadingServiceAgreements);
		}

		/// <summary>
		/// Service Agreement Finalization.
		/// </summary>
		private void SAFinalization()
		{
			// Sets when the data is last returned and available
			LastDataPoll.serviceAgreementData = DateTime.Now;
		}

		// Load the Service Agreement info
		private async void LoadServiceAgreementData()
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord( new LogRecord ($"{PageName}: Load Service Agreement Data") );
			try
			{
				ObservableCollection<DynamicItem> collData = await DataFunctions.LoadDynamicData("SELECT A.ServiceAgreementId, A.ServiceAgreementName, A.EqListID, A.ServiceAgreementAcctNumber "
					+ "FROM ServiceAgreements A ORDER BY A.ServiceAgreementName ASC", 
					new DataFunctions.PreProcessing(ClearSAData), new DataFunctions.AdditionalProcessing(AddItemToList), new DataFunctions.PostProcessing(SAFinalization));
				App.CurrentData.ServiceAgreementData = collData;
			}
			finally
			{
				// Hide progress bar
				HideProgressBar ();
			}
		}

		// AlternateAddItem routine
		private void AlternateAddItem(ref List<SwQtDynamicObject> dataList, SwQtDynamicObject dynObj)
		{
			EquipmentItem newEq = new EquipmentItem();
			// A missing EqListItemID gives an empty string, and long.Parse throws on it.
			newEq.ItemID = long.Parse(GlobalFunctions.ReturnDataFromListItem(dynObj, "EqListItemID", ""));
			newEq.ParentID = long.Parse (GlobalFunctions.ReturnDataFromListItem (dynObj, "ParentItemID", "0"));
			newEq.Properties = dynObj;
			newEq.IsGroup = GlobalFunctions.ReturnDataFromListItem (dynObj, "IsGroup", "false").ToUpper() == "TRUE";
			// The joined text is blanked when HasValidCharactersAndNumbers rejects it, for example
			// when both parts are empty and only " / " is left.
			newEq.FxCatType = GlobalFunctions.ReturnDataFromListItem (dynObj, "EqFxCatalog", "") + " / " + StringExtensions.RemoveLeadingTrailingSeparator(GlobalFunctions.ReturnDataFromListItem (dynObj, "EqFxType", "").Trim(), "/");
			if (!StringExtensions.HasValidCharactersAndNumbers(newEq.FxCatType))
				newEq.FxCatType = string.Empty;
			newEq.Category = StringExtensions.RemoveLeadingTrailingSeparator((GlobalFunctions.ReturnDataFromListItem (dynObj, "EqCategoryA", "") + " / " + GlobalFunctions.ReturnDataFromListItem (dynObj, "EqCategoryB", "") + " / " + GlobalFunctions.ReturnDataFromListItem (dynObj, "EqCategoryC", "")).Trim(), "/");
			if (!StringExtensions.HasValidCharactersAndNumbers(newEq.Category))
				newEq.Category = string.Empty;
			// The two spaces keep Tag and Location apart, and Trim drops them when either one is
			// empty.
			newEq.Tag = (GlobalFunctions.ReturnDataFromListItem (dynObj, "Tag", "") + "  " + GlobalFunctions.ReturnDataFromListItem (dynObj, "Location", "")).Trim();
			newEq.Quantity = GlobalFunctions.ReturnDataFromListItem (dynObj, "Quantity", "0");
			// A ParentID of zero or less (a missing ParentItemId defaults to "0") marks a
			// top-level item, which takes the next running number.
			if (newEq.ParentID > 0)
			{
				int siblingCount = currentItems.Where (x => x.ParentID == newEq.ParentID).Count ();
				EquipmentItem parentItem = currentItems.FirstOrDefault (x => x.ItemID == newEq.ParentID);
				// If the parent has not been read yet, the child keeps no ItemNum and its own
				// catalog and category values.
				if (parentItem != null)
				{
					// We set FxCatType, Category to the parent item's values.
					newEq.FxCatType = GlobalFunctions.ReturnDataFromListItem (parentItem.Properties, "EqFxCatalog", "") + " / " + StringExtensions.RemoveLeadingTrailingSeparator(GlobalFunctions.ReturnDataFromListItem (parentItem.Properties, "EqFxType", "").Trim(), "/");
					if (!StringExtensions.HasValidCharactersAndNumbers(newEq.FxCatType))
						newEq.FxCatType = string.Empty;
					newEq.Category = StringExtensions.RemoveLeadingTrailingSeparator((GlobalFunctions.ReturnDataFromListItem (parentItem.Properties, "EqCategoryA", "") + " / " + GlobalFunctions.ReturnDataFromListItem (parentItem.Properties, "EqCategoryB", "") + " / " + GlobalFunctions.ReturnDataFromListItem (parentItem.Properties, "EqCategoryC", "")).Trim(), "/");
					if (!StringExtensions.HasValidCharactersAndNumbers(newEq.Category))
						newEq.Category = string.Empty;

					// Child numbers come from the parent's number plus one more than the siblings
					// already read, so a third child of item "2" becomes "2.3". This works because
					// the query orders by ParentItemID, so a parent is added before its children.
					newEq.ItemNum = $"{parentItem.ItemNum}.{siblingCount + 1}";
				}
			} else {
				newEq.ItemNum = currentItemNum.ToString();
				currentItemNum++;
			}
			// If it's a Group, and Quantity is > 1, DO NOT SHOW IT!!!
			newEq.ShowItem = !newEq.IsGroup || (newEq.IsGroup && int.Parse (newEq.Quantity) <= 1);
			currentItems.Add (newEq);
		}

		// ShowEquipmentItem routine
		private async void ShowEquipmentItem(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null)
				return;

			var selItem = (EquipmentItem)e.Item;
			GlobalFunctions.CurrentDebugLogs.AddRecord(new LogRecord($"{PageName}: View Equipment Details for '{(selItem.Tag != string.Empty ? selItem.Tag : selItem.ItemID.ToString())}"));
			// A child item opens together with its parent. First throws if the parent is not in
			// currentItems.
			await Navigation.PushAsync(new EquipmentInfo(selectedServiceAgreement.GetValueForKey("ServiceAgreementName"), selItem, selItem.ParentID > 0 ? currentItems.First(x => x.ItemID == selItem.ParentID) : null));
		}

		// AddItemToList is a small routine used in the DataFunctions class to add an item to a given list
		private void AddItemToList(SwQtDynamicPropertyInstance prop)
		{
			// Only the name property feeds the picker, so picker order follows the query's ORDER
			// BY on ServiceAgreementName.
			if (prop.Name == "ServiceAgreementName")
				spnServiceAgreement.Items.Add (GlobalFunctions.ReturnValueFromItem(prop, ""));
		}

		// Load Selected Equipment data
		private async Task LoadSelectedEquipment()
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord(new LogRecord($"{PageName}: Load Equipment for Service Agreement"));
			// REINIT CURRENT ITEM NUM
			currentItemNum = 1;

			long eqListId;
			// If EqListID does not parse, eqListId stays 0 and the query uses that value.
			long.TryParse (selectedServiceAgreement.GetValueForKey("EqListID"), out eqListId);
			// Equipment items are loaded simply by getting data where the EqListID = the selected Service Agreement's EqListID.  Hierarchy is built that way!
			await DataFunctions.LoadDynamicDataDynamicProperty ($"SELECT A.*, COALESCE(B.SiteName, '') AS \"SiteName\" FROM [EqListItems] A "
				+ $"LEFT JOIN [CustomerSites] B ON A.OverrideCustomerSiteID=B.CustomerSiteID "
				+ $"WHERE A.[EqListID] = {eqListId} ORDER BY A.ParentItemID ASC, A.DisplayOrder ASC",
				new DataFunctions.PreProcessing(() => { ClearEquipmentData(false); }), new DataFunctions.AlternateProcessing(AlternateAddItem), null, new DataFunctions.PostProcessing(EquipmentFinalization));
			// Sort the data properly: by each part of the number as a number, so 2 comes before 10
			App.CurrentData.EquipmentData.Sort (eq => string.Concat (eq.ItemNum.Split ('.').Select (s => s.PadLeft (10, '0'))), true);
		}

		// ChangeSelectedAgreement
		private async void ChangeSelectedAgreement(object sender, EventArgs e)
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord(new LogRecord($"{PageName}: Change Service Agreement"));
			// The agreement is matched by its display name, so if two agreements share a name, the
			// first one in the list wins.
			foreach (DynamicItem item in App.CurrentData.ServiceAgreementData)
			{
				object tmpName = "";
				if (item.Item.ContainsKey ("ServiceAgreementName") && item.Item.TryGetValue ("ServiceAgreementName", out tmpName) && tmpName.ToString () == spnServiceAgreement.Items [spnServiceAgreement.SelectedIndex])
				{
					selectedServiceAgreement = item;
					break;
				}
			}
			// Retrieve the EquipmentList for the selected Service Agreement, on the main thread
			// since it fills the list the page shows
			await LoadSelectedEquipment ();
		}
	}
}
