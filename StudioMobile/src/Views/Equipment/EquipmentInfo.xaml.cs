/*
 * Shows one equipment item as a table of sections, either as read-only labels or as editable
 * cells, and writes each edit straight into the selected item's property list. LoadEquipmentData
 * builds a new TableRoot from selectedItem, and from parentItem for the category and type fields,
 * then swaps it in; ChangePageMode flips the mode and calls it again. The change handlers share
 * the IsLoading flag with LoadEquipmentData: while it is set they record nothing, so values placed
 * in cells during a build are not taken as edits. The two category pickers are filled by database
 * queries, and a change to the first one reloads the second.
 */
using StudioMobile.Helpers;
using StudioMobile.Models;
using StudioMobile.Resx;
using StudioMobile.ViewModels;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using static StudioMobile.Helpers.DataFunctions;
using EvdaVia.DynamicObjects;
using static StudioMobile.Helpers.GlobalFunctions;

namespace StudioMobile.Views.Equipment
{
	public partial class EquipmentInfo : SwContentPage
	{
		/// <summary>
		/// Agreement code handed in by the three-argument constructor; the default constructor
		/// leaves it empty.
		/// </summary>
		private string serviceAgreement = string.Empty;
		/// <summary>
		/// When not null, category A/B/C, FX catalog and FX type are shown from this item's
		/// properties instead of selectedItem's, while edits to those fields still go into
		/// selectedItem.Properties.
		/// </summary>
		private EquipmentItem parentItem = null;
		private EquipmentItem selectedItem = null;
		/// <summary>
		/// False means read-only labels; ChangePageMode flips it before each rebuild.
		/// </summary>
		private bool pageEditEnabled = false;
		/// <summary>
		/// Set by every handler that records an edit; nothing shown here clears it.
		/// </summary>
		private bool pageIsDirty = false;
		/// <summary>
		/// Recreated on each edit-mode build; PckCategoryA_SelectedItemChanged reads the current
		/// instance's value to filter the second picker.
		/// </summary>
		private SwPickerCell pckCategoryA;
		private SwPickerCell pckCategoryB;

		#region "Initialization"

		List<string> comboItems = new List<string>();
		string comboField = string.Empty;

		/// <summary>
		/// Leaves selectedItem null, so LoadEquipmentData returns at once and builds no table.
		/// </summary>
		public EquipmentInfo()
		{
			PageName = "EquipmentInfo";
			CurrentDebugLogs.AddRecord(new LogRecord(string.Format("{0}: Page Initialization", PageName)));
			InitializeComponent();
			LoadEquipmentData();
		}

		public EquipmentInfo(string svcAgreement, EquipmentItem item, EquipmentItem parentItem)
		{
			PageName = "EquipmentInfo";
			CurrentDebugLogs.AddRecord(new LogRecord(string.Format("{0}: Page Initialization", PageName)));
			InitializeComponent();
			this.IsLoading = true;

			// The items must be stored before LoadEquipmentData runs, since it reads them to build
			// every section.
			this.serviceAgreement = svcAgreement;
			this.selectedItem = item;
			this.parentItem = parentItem;
			LoadEquipmentData();
			this.IsLoading = false;
		}

		private void ChangePageMode(object sender, EventArgs e)
		{
			// Every switch between modes rebuilds the whole table from selectedItem, so edit cells
			// always start from the stored properties. It runs on the main thread, which the
			// button's click comes on, since it sets the title and shows the progress bar.
			pageEditEnabled = !pageEditEnabled;
			LoadEquipmentData();
		}
		#endregion

		#region "Page events"

		#region "General Event Handlers"

		/// <summary>
		/// Passed to LoadDynamicDataDynamicProperty in SetComboData as the add-item callback; it
		/// appends each object it is given, keeping order and filtering nothing.
		/// </summary>
		private void AlternateAddItem(ref List<SwQtDynamicObject> dataList, SwQtDynamicObject dynObj)
		{
			// Add item to list.  
			dataList.Add(dynObj);
		}

		/// <summary>
		/// Runs the query, reads strField from each returned row into a list of strings and hands
		/// that list to the picker with strInitialValue as the wanted selection. LoadingData stays
		/// set for the whole run and is cleared in finally, even when the query throws.
		/// </summary>
		private async void SetComboData(SwPickerCell pickerCell, string strSQL, string strField, string strInitialValue = "")
		{
			pickerCell.LoadingData = true;
			try
			{
				// Create a list where we can populate new objects that we create
				List<SwQtDynamicObject> data = await LoadDynamicDataDynamicProperty(strSQL, null, AlternateAddItem, null, null);

				// Get the dynamic data list...
				List<string> ls = new List<string>();
				foreach (SwQtDynamicObject item in data)
				{
					// A row without the field yields "", so it becomes an empty entry rather than
					// being skipped.
					ls.Add(ReturnDataFromListItem(item, strField, ""));
				}

				pickerCell.SetPickerData(ls, strInitialValue);
			}
			finally
			{
				pickerCell.LoadingData = false;
			}
		}

		private void EntryItemChanged(object sender, EventArgs e)
		{
			// Skipped while a build places initial text, so only later typing counts as an edit.
			if (this.IsLoading == true) { return; }

			// Exact type match: an instance of a subclass of SwTextEntryCell falls through and
			// nothing is recorded.
			if (sender.GetType() == typeof(SwTextEntryCell))
			{
				SwTextEntryCell editCell = (SwTextEntryCell)sender;
				// The key is the cell's PropertyName, e.g. typing "A12" in the Tag cell stores
				// "A12" under "Tag".
				UpdateValue(
					this.selectedItem.Properties, editCell.PropertyName, ((TextChangedEventArgs)e).NewTextValue);
				pageIsDirty = true;
			}
		}

		private void PickerItemSelectorChanged(object sender, EventArgs e)
		{
			if (this.IsLoading == true) { return; }

			if (sender.GetType() == typeof(SwPickerCell))
			{
				SwPickerCell editCell = (SwPickerCell)sender;
				// Stores the PickerValue of the chosen entry, so the property holds the category
				// text itself.
				UpdateValue(
					this.selectedItem.Properties, editCell.PropertyName, editCell.SelectedItem.PickerValue);
				pageIsDirty = true;
			}
		}

		private void SwitchValueChanged(object sender, EventArgs e)
		{
			if (this.IsLoading == true) { return; }

			if (sender.GetType() == typeof(SwSwitchCell))
			{
				SwSwitchCell editCell = (SwSwitchCell)sender;

				// True stores "1"; Unset on a three-state switch stores ""; every other case,
				// False included, stores "0". The two-state Not Serviced switch therefore only
				// writes "1" or "0", which matches the read that treats only "1" as yes.
				if (editCell.SwitchValue == SwSwitchCell.eSwitchValue.True)
				{
					UpdateValue(
						 this.selectedItem.Properties, editCell.PropertyName, "1");
				}
				else if (editCell.SwitchType == SwSwitchCell.eSwitchType.ThreeState &&
					 editCell.SwitchValue == SwSwitchCell.eSwitchValue.Unset)
				{
					UpdateValue(
						 this.selectedItem.Properties, editCell.PropertyName, "");
				}
				else
				{
					UpdateValue(
						 this.selectedItem.Properties, editCell.PropertyName, "0");
				}

				pageIsDirty = true;
			}
		}

		private async void PckCategoryA_SelectedItemChanged(object sender, EventArgs e)
		{
			// The change is recorded only outside a build, but the second list is reloaded either
			// way so its choices follow the first picker.
			if (this.IsLoading == false)
			{
				PickerItemSelectorChanged(sender, e);
			}

			// Single quotes are doubled before going into the SQL literal, so a category O'Brien
			// becomes 'O''Brien', and a null value gives EqCategoryA=''. An empty initial value is
			// passed, so no entry of the old second list is asked for.
			await Task.Run(() => SetComboData(pckCategoryB,
				"SELECT DISTINCT EqCategoryB FROM Pz_Eq WHERE EqCategoryA='" +
				(pckCategoryA.SelectedItem.PickerValue ?? "").Replace("'", "''") + "' ORDER BY EqCategoryB ASC", "EqCategoryB", ""));
		}


		#endregion

		#endregion

		#region "Screen Load"
		/// <summary>
		/// Does nothing when selectedItem is null. Otherwise it sets IsLoading, shows the progress
		/// bar, builds three sections (category, type, item details) as editable cells or labels
		/// according to pageEditEnabled, queues the new root for the table, then hides the bar and
		/// clears IsLoading in finally, so a throw while building still releases both.
		/// </summary>
		private async void LoadEquipmentData()
		{
			if (selectedItem != null)
			{
				IsLoading = true;
				TableRoot tbr = new TableRoot();

				// Set the page title
				Title = "Item #" + selectedItem.ItemNum;

				try
				{
					// Show busy indicator...
					ShowProgressBar(AppResources.titlePleaseWait, AppResources.lblLoadingEquipmentInfo);

					if (pageEditEnabled)
					{
						#region "Edit Mode"

						// 1. Equiment category
						TableSection tbsCat = new TableSection(AppResources.tblsecEquipCat);

						pckCategoryA = new SwPickerCell(AppResources.lblCategory) { PropertyName = "EqCategoryA" };
						pckCategoryB = new SwPickerCell("") { PropertyName = "EqCategoryB" };

						// Category values come from parentItem when present; the pickers are asked
						// to preselect these strings.
						string strEqCatA = ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryA", "");
						string strEqCatB = ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryB", "");

						await Task.Run(() => SetComboData(pckCategoryA,
							"SELECT DISTINCT EqCategoryA FROM Pz_Eq ORDER BY EqCategoryA ASC", "EqCategoryA", strEqCatA));

						// The second list is filtered by the first category's starting value, with
						// quotes escaped the same way as in the change handler.
						await Task.Run(() => SetComboData(pckCategoryB,
							"SELECT DISTINCT EqCategoryB FROM Pz_Eq WHERE EqCategoryA='" + (strEqCatA ?? "").Replace("'", "''") + "' ORDER BY EqCategoryB ASC", "EqCategoryB", strEqCatB));

						// Handlers are attached to the freshly built pickers; earlier instances go
						// away with the old table.
						pckCategoryA.SelectedItemChanged += PckCategoryA_SelectedItemChanged;
						pckCategoryB.SelectedItemChanged += PickerItemSelectorChanged;

						tbsCat.Add(pckCategoryA);
						tbsCat.Add(pckCategoryB);
						tbsCat.Add(new SwTextEntryCell("", ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryC", ""))
						{ TextChanged = EntryItemChanged, PropertyName = "EqCategoryC" });

						tbr.Add(tbsCat);

						// Equipment Type
						TableSection eqType = new TableSection(AppResources.tblsecEquipType);

						// FX Catalog
						eqType.Add(
							new SwTextEntryCell(
								AppResources.lblFxCategory,
								ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqFxCatalog", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "EqFxCatalog" });

						// FX Type
						eqType.Add(
							new SwTextEntryCell(
								AppResources.lblFxCategory,
								ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqFxType", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "EqFxType" });

						tbr.Add(eqType);

						// Additional data
						TableSection eqInfo = new TableSection(AppResources.tblsecEquipSpecificInfo);

						// Customer Site
						eqInfo.Add(new SwLabelCell(AppResources.lblCustomerSite, ""));

						// Part Number
						eqInfo.Add(
							new SwTextEntryCell(
								AppResources.lblPartNumber,
								ReturnDataFromListItem(selectedItem.Properties, "PartNumber", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "PartNumber" });

						// Manufacturer							
						eqInfo.Add(
							new SwTextEntryCell(
								AppResources.lblManufacturer,
								ReturnDataFromListItem(selectedItem.Properties, "MfgName", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "MfgName" });

						// Tag
						eqInfo.Add(
							new SwTextEntryCell(
								AppResources.lblTag,
								ReturnDataFromListItem(selectedItem.Properties, "Tag", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "Tag" });

						//Location
						eqInfo.Add(
							new SwTextEntryCell(
								AppResources.lblLocation,
								ReturnDataFromListItem(selectedItem.Properties, "Location", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "Location" });

						//Serial Number
						eqInfo.Add(
							new SwTextEntryCell(
								AppResources.lblSerialNum,
								ReturnDataFromListItem(selectedItem.Properties, "SerialNumber", ""))
							{ TextChanged = EntryItemChanged, PropertyName = "SerialNumber" });

						//Not Serviced
						eqInfo.Add(
							new SwSwitchCell(
								AppResources.lblNotServiced)
							{
								SwitchType = SwSwitchCell.eSwitchType.TwoState,
								PropertyName = "IsNotServiced",
								SwitchValue =
									(ReturnDataFromListItem(selectedItem.Properties, "IsNotServiced", "0") == "1") ?
									SwSwitchCell.eSwitchValue.True : SwSwitchCell.eSwitchValue.False,
								ImageDictionary = App.CurrentData.ResourceIcons,
								Toggled = SwitchValueChanged
							});

						tbr.Add(eqInfo);

						#endregion

					}
					else
					{
						#region "Read Only Mode"

						// 1. Equipment category
						TableSection tbsCat = new TableSection(AppResources.tblsecEquipCat);

						// Read-only mode shows the same fields as plain labels from the same
						// sources and runs no database queries.
						tbsCat.Add(new SwLabelCell(AppResources.lblCategory, ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryA", "")));
						tbsCat.Add(new SwLabelCell("", ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryB", "")));
						tbsCat.Add(new SwLabelCell("", ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqCategoryC", "")));

						tbr.Add(tbsCat);

						// Equipment Type
						TableSection eqType = new TableSection(AppResources.tblsecEquipType);

						eqType.Add(new SwLabelCell(AppResources.lblFxCategory, ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqFxCatalog", "")));
						eqType.Add(new SwLabelCell(AppResources.lblFxCategory, ReturnDataFromListItem(parentItem != null ? parentItem.Properties : selectedItem.Properties, "EqFxType", "")));

						tbr.Add(eqType);

						// Additional data
						TableSection eqInfo = new TableSection(AppResources.tblsecEquipSpecificInfo);

						// Customer Site is always blank, in this mode and in edit mode.
						eqInfo.Add(new SwLabelCell(AppResources.lblCustomerSite, ""));
						eqInfo.Add(new SwLabelCell(AppResources.lblPartNumber, ReturnDataFromListItem(selectedItem.Properties, "PartNumber", "")));
						eqInfo.Add(new SwLabelCell(AppResources.lblManufacturer, ReturnDataFromListItem(selectedItem.Properties, "MfgName", "")));
						eqInfo.Add(new SwLabelCell(AppResources.lblTag, ReturnDataFromListItem(selectedItem.Properties, "Tag", "")));
						eqInfo.Add(new SwLabelCell(AppResources.lblLocation, ReturnDataFromListItem(selectedItem.Properties, "Location", "")));
						eqInfo.Add(new SwLabelCell(AppResources.lblSerialNum, ReturnDataFromListItem(selectedItem.Properties, "SerialNumber", "")));
						// Only a stored "1" shows Yes; any other value, or a missing one (read as
						// "0"), shows No.
						eqInfo.Add(new SwLabelCell(AppResources.lblNotServiced,
							(ReturnDataFromListItem(selectedItem.Properties, "IsNotServiced", "0") == "1") ?
							AppResources.btnYes : AppResources.btnNo));

						tbr.Add(eqInfo);

						#endregion
					}

					// Set the table values.
					Device.BeginInvokeOnMainThread(() =>
					{
						// The new root replaces the whole table, dropping every old cell with its
						// handlers; it is queued on the main thread, so the old table can still be
						// visible when finally runs.
						tblEquipment.Root = tbr;
					});
				}
				finally
				{
					// Remove busy indicator...
					HideProgressBar();
					// Cleared here so the change handlers record edits again.
					IsLoading = false;
				}
			}
		}

		#endregion
	}
}
