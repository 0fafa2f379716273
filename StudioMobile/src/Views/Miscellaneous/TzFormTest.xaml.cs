using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using StudioMobile.Helpers;
using StudioMobile.MobileService;
using EvdaVia;
using EvdaVia.MobileWebService;

namespace StudioMobile.Views.Miscellaneous
{
	/// <summary>
	/// TzFormTest is a test page that builds a table layout from a Tz Form loaded from the web service
	/// </summary>
	public partial class TzFormTest : SwContentPage
	{
		private bool _fromLogin = false;
		private MobileDataService wsService;

		public TzFormTest ()
		{
			InitializeComponent ();

			LoadTestForm ("SampleTestView");
		}

		private async void LoadTestForm(string strFormName)
		{
			wsService = new MobileDataService (GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);

			// First, bring up the progress bar
			ShowProgressBar ("Please wait...", "Loading Tz Form");
			// Get the TZ Form information from the web service
			SwQtTzMobileFormResponse formResponse = await wsService.GetTzForm (strFormName);
			// After the form response is received, we hide the progress bar and examine the data
			try
			{
				// The form is used only when FormData decodes to a non-empty string; any other
				// response shows the server's error message.
				if (formResponse != null && formResponse.FormData != null && GlobalFunctions.DecodeBase64String (formResponse.FormData) != string.Empty)
				{
					// Add the information to the applications' prism!  Now every page will have this information whenever it needs it.
					Context.AddOrReplace ("FormData", formResponse);
					ProcessFormLoading (GlobalFunctions.DecodeBase64String (formResponse.FormData));
				}
				else
				{
					if (formResponse != null)
						await DisplayAlert ("Error", formResponse.ResultError.DetailedErrorMessage, "OK");
				}
			}
			finally
			{
				// Hide progress bar
				HideProgressBar ();
			}
		}

		private void ProcessFormLoading(string strFormLayout)
		{
			// All Forms must have a TableView
			TableRoot tableRoot = new TableRoot ();
			// All rows go into one untitled section.
			TableSection tableSection = new TableSection ("");

			try
			{
				// This expects Form.Controls.Row to be an array. Any parse or shape problem is
				// caught below, and whatever rows were built before it still get shown.
				JArray jsonRows = (JArray)JObject.Parse (strFormLayout)["Form"]["Controls"]["Row"];
				foreach (JObject rowData in jsonRows)
				{
					// Don't create a cell if there are no controls for that row.  Parser sometimes pushes bad control data in!
					if (rowData.Children ().Count () > 0)
					{
						if (rowData.HasTypes (new List<string> { "TextBox" }))
						{
							JToken currLabel = rowData.GetChild ("Label");
							JToken currEntryChild = rowData.GetChild ("TextBox");
							// The entry's text is read before the null check used for
							// PropertyName.
							SwTextEntryCell currTEC = new SwTextEntryCell (currLabel != null ? currLabel.Value<string> ("@Text") : null, currEntryChild.Value<string> ("@Text"));
							currTEC.LabelID = "SampleTestLabel";
							currTEC.PropertyName = currEntryChild != null ? currEntryChild.Value<string>("@PropertyName") : null;
							if (currTEC.HasIDProperty("SampleTestLabel"))
							{
								currTEC.LabelID = "testy";
							}
							tableSection.Add (currTEC);
						}
						else if (rowData.HasTypes (new List<string> { "DropDownList" }))
						{
							JToken currLabel = rowData.GetChild ("Label");
							JToken currDropDown = rowData.GetChild ("DropDownList");
							SwPickerCell currPC = new SwPickerCell (currLabel != null ? currLabel.Value<string> ("@Text") : null);
							if (currDropDown.Value<string> ("@FixedItems") != null && currDropDown.Value<string> ("@FixedItems") != String.Empty)
							{
								// FixedItems is a semicolon-separated list, so "A;B;C" gives three
								// picker choices.
								List<string> decodedFItems = new List<string>(Regex.Split (currDropDown.Value<string> ("@FixedItems"), ";").ToList ());
								currPC.SetPickerData (decodedFItems, "");
							}
							tableSection.Add (currPC);
						}
						else if (rowData.HasTypes (new List<string> { "CheckBox" }))
						{
							JToken currLabel = rowData.GetChild ("Label");
							JToken currCheckBox = rowData.GetChild ("CheckBox");
							// The check box's own text is used, falling back to the row label's
							// text when it is empty.
							SwSwitchCell currSwC = new SwSwitchCell (!string.IsNullOrEmpty (currCheckBox.Value<string>("@Text")) ? currCheckBox.Value<string>("@Text") : currLabel != null ? currLabel.Value<string>("@Text") : null, SwLabel.eTextSize.Standard);
							currSwC.SwitchID = currCheckBox != null ? currCheckBox.Value<string>("@ID") : null;
							// Every switch starts in the on position, whatever the form data says.
							currSwC.SwitchValue = SwSwitchCell.eSwitchValue.True;
							tableSection.Add (currSwC);
						}
						else if (rowData.HasTypes (new List<string> { "Button" }))
						{
							JToken currLabel = rowData.GetChild ("Label");
							JToken currButton = rowData.GetChild ("Button");
							SwButtonCell currBC = new SwButtonCell ();
							currBC.ButtonText = currButton != null ? currButton.Value<string> ("@Text") : null;
							tableSection.Add (currBC);
						}
						else if (rowData.HasTypes (new List<string> { "Label" }))
						{
							SwLabelCell currLC = new SwLabelCell (rowData.GetChild ("Label")?.Value<string> ("@Text"), "");
							tableSection.Add (currLC);
						}
					}
				}
			}
			catch (Exception)
			{

			}
			// It is crucial that we add our section to the table root, BEFORE we set the Root value, which builds the TableView being displayed.
			// If it is not added to the TableRoot, the table will be empty.
			tableRoot.Add (tableSection);
			// Build onto the main thread instead of in a background thread.  This prevents clicking entries maxing out the processors and causes the 
			// "broken pipe" messages!
			Device.BeginInvokeOnMainThread(() => tblMain.Root = tableRoot);
		}
	}
}
