/*
 * A table cell that shows a caption label beside either a dropdown picker or a text entry with an
 * open button, plus a loading spinner. The spinner replaces those controls while data loads. Items
 * come either from a list given to SetPickerData, which dedupes and sorts them on the main thread,
 * or from the ItemsSource string, parsed by LoadPickerData whenever that property changes. Both
 * fill a dictionary from shown text to data value. NewItemSelected reads the chosen row back
 * through that dictionary into SelectedItem and raises SelectedItemChanged. Two flags,
 * LoadingPicker and blnDataLoading, block selection handling while items are rebuilt or loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace StudioMobile
{
	public class SwPickerCell : SwViewCell
	{

		#region Control Definition

		private bool blnDataLoading = false;
		/// <summary>
		/// Keys are the texts shown in the picker and values are their data values. NewItemSelected
		/// looks up the shown text here, so every picker item needs a matching key.
		/// </summary>
		private Dictionary<string, string> dicItems = new Dictionary<string, string>();
		private Label lblText = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
		private SwPicker spnPicker = new SwPicker() { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, };
		private StackLayout slTextEntry = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = false };
		private Entry entPickerValue = new Entry() { HorizontalOptions = LayoutOptions.EndAndExpand };
		private Button btnPickerOpen = new Button() { HorizontalOptions = LayoutOptions.EndAndExpand, Text = "^" };
		private ActivityIndicator prgLoadingData = new ActivityIndicator() { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, };

		private SelectedPickerItem selectedItem = new SelectedPickerItem();

		#endregion

		#region Contructors

		public SwPickerCell()
		{
			// On iOS a choice is taken when the picker loses focus; on other platforms it is taken
			// on every index change. All three constructors wire the same handlers, so a change
			// here must be made in each.
			if (Device.RuntimePlatform == Device.iOS)
			{
				spnPicker.Unfocused += NewItemSelected;
			}
			else
			{
				spnPicker.SelectedIndexChanged += NewItemSelected;
			}
			btnPickerOpen.Clicked += BtnPickerOpen_Clicked;

			UpdateLayout();
		}

		public SwPickerCell(string strText)
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				spnPicker.Unfocused += NewItemSelected;
			}
			else
			{
				spnPicker.SelectedIndexChanged += NewItemSelected;
			}
			btnPickerOpen.Clicked += BtnPickerOpen_Clicked;

			// LabelText is set before UpdateLayout, which copies it into lblText.
			LabelText = strText;
			UpdateLayout();
		}

		public SwPickerCell(string strText, SwLabel.eTextSize eLabelSize)
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				spnPicker.Unfocused += NewItemSelected;
			}
			else
			{
				spnPicker.SelectedIndexChanged += NewItemSelected;
			}
			btnPickerOpen.Clicked += BtnPickerOpen_Clicked;

			LabelText = strText;
			LabelTextSize = eLabelSize;
			UpdateLayout();
		}

		#endregion

		#region Custom Bindable Properties

		public static BindableProperty PickerIDProperty = BindableProperty.Create("PickerID", typeof(string), typeof(SwPickerCell), string.Empty, BindingMode.TwoWay);
		public string PickerID
		{
			get { return (string)GetValue(PickerIDProperty); }
			set { SetValue(PickerIDProperty, value); }
		}

		public static BindableProperty PickerTypeProperty = BindableProperty.Create("PickerType", typeof(PickerTypeLayout), typeof(SwPickerCell), PickerTypeLayout.DropdownList, BindingMode.Default);
		public PickerTypeLayout PickerType
		{
			get { return (PickerTypeLayout)GetValue(PickerTypeProperty); }
			set { SetValue(PickerTypeProperty, value); }
		}

		/// <summary>
		/// Parsed by LoadPickerData as ';'-separated entries of the form key|value, for example
		/// "Red|R;Blue|B".
		/// </summary>
		public static BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(string), typeof(SwPickerCell), string.Empty, BindingMode.Default);
		public string ItemsSource
		{
			get { return (string)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static BindableProperty DefaultItemProperty = BindableProperty.Create("DefaultItem", typeof(string), typeof(SwPickerCell), string.Empty, BindingMode.Default);
		public string DefaultItem
		{
			get { return (string)GetValue(DefaultItemProperty); }
			set { SetValue(DefaultItemProperty, value); }
		}


		/// <summary>
		/// An index of -1 with empty strings means nothing is selected. ClearPickerItems swaps in a
		/// new instance, so a reference taken earlier keeps its old values.
		/// </summary>
		public class SelectedPickerItem
		{
			public string PickerValue		= string.Empty;
			public string DataKey			= string.Empty;
			public string DataValue			= string.Empty;
			public int SelectedIndex		= -1;
		}

		#endregion

		/// <summary>
		/// Setting this shows or hides the spinner in place of the controls. While it is true,
		/// NewItemSelected ignores picks.
		/// </summary>
		public bool LoadingData
		{
			get
			{
				return this.blnDataLoading;
			}
			set
			{
				this.blnDataLoading = value;
				StartEndLoading();
			}
		}

		public SelectedPickerItem SelectedItem
		{
			get
			{
				return selectedItem;
			}
		}

		public event EventHandler SelectedItemChanged;

		#region Event Handling for Picker

		private void BtnPickerOpen_Clicked(object sender, EventArgs e)
		{
			spnPicker.Focus();
		}

		bool LoadingPicker = false;
		private void NewItemSelected(object sender, EventArgs e)
		{
			// SetPickerData sets LoadingPicker while it rebuilds items, so its own SelectedIndex
			// assignment raises no SelectedItemChanged.
			if (LoadingPicker == true)
				return;

			if (blnDataLoading == false)
			{
				// An empty or cleared picker reports -1.
				if (spnPicker.SelectedIndex < 0)
					return;

				selectedItem.SelectedIndex = spnPicker.SelectedIndex;
				selectedItem.PickerValue = spnPicker.Items[spnPicker.SelectedIndex];
				selectedItem.DataKey = selectedItem.PickerValue;
				// With ItemsSource "Red|R", choosing "Red" gives DataKey "Red" and DataValue "R".
				selectedItem.DataValue = dicItems[selectedItem.DataKey];

				if (SelectedItemChanged != null)
					SelectedItemChanged(this, e);
			}
		}

		#endregion

		#region UI related methods

		/// <summary>
		/// Builds a new view tree and replaces View on each call. It runs from the constructors and
		/// again when Orientation or PickerType changes. PickerType decides whether the dropdown or
		/// the entry row is visible.
		/// </summary>
		protected override void UpdateLayout()
		{
			spnPicker.IsVisible = (PickerType == PickerTypeLayout.DropdownList);
			slTextEntry.IsVisible = (PickerType == PickerTypeLayout.EntryTextWithList);

			StackLayout slMain = CreateMainLayout();
			slMain.Orientation = Orientation;
			slMain.HorizontalOptions = LayoutOptions.Fill;
			slMain.VerticalOptions = LayoutOptions.StartAndExpand;

			this.lblLabel.VerticalTextAlignment = TextAlignment.Center;
			lblText.FontSize = SwLabel.ReturnFontSizeFromEnum(LabelTextSize);
			lblText.Text = LabelText;

			slMain.Children.Add(lblText);

			StackLayout stlayControls = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.EndAndExpand };

			spnPicker.VerticalOptions = LayoutOptions.Center;
			stlayControls.Children.Add(spnPicker);

			slTextEntry.Children.Add(entPickerValue);
			slTextEntry.Children.Add(btnPickerOpen);

			stlayControls.Children.Add(slTextEntry);

			stlayControls.Children.Add(prgLoadingData);

			slMain.Children.Add(stlayControls);

			slMain.MinimumHeightRequest = 45;
			slMain.Spacing = 0;
			slMain.Padding = new Thickness(8, 2);

			// Keeps the row at least as tall as the 45 given in MinimumHeightRequest.
			if (Height < 45)
				Height = 45;

			View = slMain;
		}

		public Picker GetPicker()
		{
			return spnPicker;
		}

		public IList<String> GetPickerItems()
		{
			return spnPicker.Items;
		}

		/// <summary>
		/// Only the picker items and the selection are reset; dicItems keeps its entries until the
		/// next load.
		/// </summary>
		public void ClearPickerItems()
		{
			this.blnDataLoading = true;
			StartEndLoading();
			try
			{
				spnPicker.Items.Clear();
				selectedItem = new SelectedPickerItem();
			}
			finally
			{
				this.blnDataLoading = false;
				StartEndLoading();
			}
		}

		private void StartEndLoading()
		{
			// The lambda reads blnDataLoading when it runs, not when it is queued. So when both
			// calls from ClearPickerItems run after that method has finished, both see false.
			Device.BeginInvokeOnMainThread(() =>
			{
				prgLoadingData.IsRunning = blnDataLoading;
				prgLoadingData.IsVisible = blnDataLoading;

				if (PickerType == PickerTypeLayout.DropdownList)
					spnPicker.IsVisible = !blnDataLoading;
				else
					slTextEntry.IsVisible = !blnDataLoading;

			});
		}

		/// <summary>
		/// The work is queued to the main thread, so this returns before any item is added.
		/// lstItems is the caller's list, so the initial value is appended to it and it is sorted
		/// in place.
		/// </summary>
		public void SetPickerData(List<string> collItems, string strInitialValue = "")
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				LoadingPicker = true;
				try
				{
					spnPicker.Items.Clear();
					dicItems.Clear();

					List<string> lstItems = collItems;
					if (!string.IsNullOrEmpty(strInitialValue) && lstItems.IndexOf(strInitialValue) < 0)
						lstItems.Add(strInitialValue);

					//Just in case some junk has found in the service side
					lstItems.Sort();

					// Dedupes so that dicItems.Add cannot meet a repeated key. For example,
					// ["b","a","a"] with initial value "c" becomes a, b, c.
					var mDistinctItems = new List<string>();
					foreach (var strItem in lstItems)
					{
						if (mDistinctItems.IndexOf(strItem) < 0)
						{
							spnPicker.Items.Add(strItem);
							dicItems.Add(strItem, strItem);
							mDistinctItems.Add(strItem);
						}
					}

					if (!string.IsNullOrEmpty(strInitialValue))
					{
						// This selects the matching item while LoadingPicker is still true, so
						// SelectedItem is not updated by it.
						foreach (string item in spnPicker.Items)
						{
							if (strInitialValue == item)
								spnPicker.SelectedIndex = spnPicker.Items.IndexOf(item);
						}
					}
				}
				finally
				{
					LoadingPicker = false;
				}
			});
		}

		/// <summary>
		/// Runs on the caller's thread. Entries that do not split into exactly two parts on '|' are
		/// skipped, and a repeated key makes Add throw. DefaultItem is added with itself as its
		/// value when it is missing. The picker then lists the keys in sorted order.
		/// </summary>
		public void LoadPickerData()
		{
			spnPicker.Items.Clear();
			dicItems.Clear();

			if (!string.IsNullOrEmpty(this.ItemsSource))
			{
				var lstPickerData = this.ItemsSource.Split(';').ToList();

				foreach (var strPickerData in lstPickerData)
				{
					var lstPickerItem = strPickerData.Split('|').ToList();
					if (lstPickerItem.Count == 2)
						dicItems.Add(lstPickerItem[0], lstPickerItem[1]);
				}
			}

			if (!string.IsNullOrEmpty(this.DefaultItem))
			{
				if (!dicItems.ContainsKey(this.DefaultItem))
					dicItems.Add(this.DefaultItem, this.DefaultItem);
			}

			var orderedDicItems = dicItems.OrderBy(x => x.Key);
			foreach (var strKey in orderedDicItems.Select(x => x.Key))
			{
				spnPicker.Items.Add(strKey);
			}
		}

		/// <summary>
		/// Reacts to changes of its own properties: LabelText updates the label, ItemsSource
		/// reloads the items, and Orientation or PickerType rebuild the layout.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == null)
				return;

			if (propertyName == "PropertyName")
				return;
			else if (propertyName == "LabelText")
				this.SetLabelText(this.LabelText);
			else if (propertyName == "ItemsSource")
			{
				LoadPickerData();
			}
			else if (propertyName == "Orientation" || propertyName == "PickerType")
			{
				UpdateLayout();
			}

		}

		#endregion
	}
}
