/*
 * Builds a read-only detail page for one calendar item, turning each of its non-empty properties
 * into a row of a single table. The constructor fills three key-to-label lists, loads the XAML,
 * shows the date, then calls FinalizeInitialization. That method adds emergency and callback
 * banners first, then side-by-side rows, then tappable link rows, then vertical rows for long
 * text, all in one TableSection. Link rows get tap handlers chosen by key in SetHandlerFromType,
 * which open a maps app, a mailto link, or the dialer after a Yes/No prompt.
 */
using StudioMobile.Helpers;
using StudioMobile.Resx;
using StudioMobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace StudioMobile.Views.Calendar
{
    public partial class DetailViewPage : SwContentPage
    {
        private bool returnToWeekly = true;

        private ItemViewModel inputData;

        /// <summary>
        /// Each pair maps a property name read through GetPropertyString to its localized label
        /// with a trailing colon; list order is display order.
        /// </summary>
        private List<KeyValuePair<string, string>> leftRightItems;

        /// <summary>
        /// Rows built from these keys are marked as links, and each key must match a case in
        /// SetHandlerFromType or its row gets no tap handler.
        /// </summary>
        private List<KeyValuePair<string, string>> linkItems;

        /// <summary>
        /// Text that may be long, shown with the label above the value.
        /// </summary>
        private List<KeyValuePair<string, string>> longItems;

        /// <summary>
        /// fromWeekly defaults to true when the caller omits it.
        /// </summary>
        public DetailViewPage(ItemViewModel inData, bool fromWeekly=true)
        {
            leftRightItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("EmployeeName", string.Format("{0}:", AppResources.lblEmployeeName)),
                new KeyValuePair<string, string>("EventTitle", string.Format("{0}:", AppResources.lblEventTitle)),
                new KeyValuePair<string, string>("CustomerName", string.Format("{0}:", AppResources.lblCustomerName)),
                new KeyValuePair<string, string>("WorkOrderNumber", string.Format("{0}:", AppResources.lblWorkOrderNum)),
                new KeyValuePair<string, string>("JobNumber", string.Format("{0}:", AppResources.lblJobNumber)),
                new KeyValuePair<string, string>("JobName", string.Format("{0}:", AppResources.lblJobName)),
                new KeyValuePair<string, string>("CallType", string.Format("{0}:", AppResources.lblCallType)),
                new KeyValuePair<string, string>("TaskCode", string.Format("{0}:", AppResources.lblTaskCode)),
                new KeyValuePair<string, string>("ContactName", string.Format("{0}:", AppResources.lblContactName))
            };
            linkItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ContactPhone", string.Format("{0}:", AppResources.lblContactPhone)),
                new KeyValuePair<string, string>("ContactEmail", string.Format("{0}:", AppResources.lblContactEmail)),
                new KeyValuePair<string, string>("FullAddress", string.Format("{0}:", AppResources.lblAddress))
            };
            longItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("EventDescription", string.Format("{0}:", AppResources.lblDescription)),
                new KeyValuePair<string, string>("WorkOrderDescription", string.Format("{0}:", AppResources.lblWorkOrderDescription)),
                new KeyValuePair<string, string>("EventDetail", string.Format("{0}:", AppResources.lblDetail))
            };
            // PageName is set before logging so the log record carries the page name.
            PageName = "Calendar Event Detail Page";
            GlobalFunctions.CurrentDebugLogs.AddRecord(new StudioMobile.Models.LogRecord(String.Format("{0}: Page Initialization", PageName)));

            // InitializeComponent must run before lblDetailDateTime, tblItemDetail and
            // lblDetailLastModified are used, since those are created by the XAML load.
            this.InitializeComponent();

            this.inputData = inData;
            this.returnToWeekly = fromWeekly;
            // Produces the full weekday name, two spaces, then the date in the pattern taken from
            // the settingDisplayShortDate resource.
            this.lblDetailDateTime.Text = inData.EventDateTime.ToString("dddd  " + AppResources.settingDisplayShortDate);
            
            this.FinalizeInitialization();
        }

        private void FinalizeInitialization()
        {
            TableRoot root = new TableRoot();
            TableSection tbs = new TableSection();

            // Emergency is added before callback, so when both flags are set both banners sit at
            // the top in that order.
            if (this.inputData.IsEmergency)
                tbs.Add(this.GenerateAlertCell(AppResources.lblEmergency));
            if (this.inputData.IsCallback)
                tbs.Add(this.GenerateAlertCell(AppResources.lblCallback));

            foreach (KeyValuePair<string, string> s in leftRightItems)
            {
                // Only an exact empty string skips a row, so a whitespace-only value still gets a
                // row.
                if (this.inputData.GetPropertyString(s.Key) != string.Empty)
                {
                    // Keys other than EventTitle pass the first clause; EventTitle is shown only
                    // when its text differs from EmployeeName, so the same text is not listed
                    // twice.
                    if ((s.Key != "EventTitle") || ((s.Key == "EventTitle") && (this.inputData.GetPropertyString(s.Key) != this.inputData.GetPropertyString("EmployeeName"))))
                    {  
                        SwLabelCell c = new SwLabelCell(s.Value, this.inputData.GetPropertyString(s.Key))
                        {
                            LabelTextSize = SwLabel.eTextSize.Medium,
                            ValueTextSize = SwLabel.eTextSize.Medium
                        };
                        c.GetLabel().FontAttributes = FontAttributes.Bold;

                        tbs.Add(c);
                    }
                }
            }

            foreach (KeyValuePair<string, string> s2 in linkItems)
            {
                if (this.inputData.GetPropertyString(s2.Key) != string.Empty)
                {
                    string val = this.inputData.GetPropertyString(s2.Key);
                    // Tests the localized label text, not the key, for "Phone" case-insensitively,
                    // so formatting depends on the label in the current language containing that
                    // word.
                    if (s2.Value.IndexOf("Phone", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        val = val.FormatPhoneNumber();

                    SwLabelCell c = new SwLabelCell(s2.Value, val) { 
                        IsLink = true, 
                        LabelTextSize = SwLabel.eTextSize.Medium, 
                        ValueTextSize = SwLabel.eTextSize.Medium
                    };
                    c.GetLabel().FontAttributes = FontAttributes.Bold;
                    // The handler is picked by the property key, not by the label.
                    this.SetHandlerFromType(ref c, s2.Key);

                    tbs.Add(c);
                }
            }

            foreach (KeyValuePair<string, string> s in longItems)
            {
                if (this.inputData.GetPropertyString(s.Key) != string.Empty)
                {                    
                    // Vertical orientation stacks label over value, giving long text the full row
                    // width.
                    SwLabelCell c = new SwLabelCell(s.Value, this.inputData.GetPropertyString(s.Key)) {
                        Orientation = StackOrientation.Vertical,
                        LabelTextSize = SwLabel.eTextSize.Medium, 
                        ValueTextSize = SwLabel.eTextSize.Medium
                    };
                    c.GetLabel().FontAttributes = FontAttributes.Bold;

                    tbs.Add(c);
                }
            }

            // The text is built even when LastModified is null; the next line hides the label in
            // that case.
            this.lblDetailLastModified.Text = AppResources.lblLastMod + this.inputData.LastModified;
            this.lblDetailLastModified.IsVisible = this.inputData.LastModified != null;

            // Attaching the section and assigning the root are posted to the main thread, so the
            // table shows its rows only once that queued call runs.
            Device.BeginInvokeOnMainThread(() =>
            {
                root.Add(tbs);
                this.tblItemDetail.Root = root;
            });
        }

        /// <summary>
        /// Returns a full-width banner with bold, centered red text on a pale background, at a
        /// fixed height of 30.
        /// </summary>
        private SwViewCell GenerateAlertCell(string strText)
        {
            SwViewCell cell = new SwViewCell
            {
                LabelText = strText,
                BackgroundColor = Color.FromHex("#f9f9ea"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            SwLabel lbl = cell.GetLabel();
            lbl.TextColor = Color.FromHex("#ff0010");
            lbl.FontAttributes = FontAttributes.Bold;
            lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
            lbl.HorizontalTextAlignment = TextAlignment.Center;
            lbl.FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium);

            cell.Height = 30;

            return cell;
        }

        /// <summary>
        /// An unmatched key leaves ItemTapped unset, so tapping that row does nothing.
        /// </summary>
        private void SetHandlerFromType(ref SwLabelCell cell, string type)
        {
            switch (type)
            {
                case "ContactPhone":
                    cell.ItemTapped = OnPhoneClicked;
                    break;
                case "ContactEmail":
                    cell.ItemTapped = OnEmailClicked;
                    break;
                case "FullAddress":
                    cell.ItemTapped = OnAddressClicked;
                    break;
            }
        }

        private void ShowHideStackLayout(StackLayout slItem, string strData)
        {
            // Null or empty data hides the layout; any other string shows it.
            slItem.IsVisible = !String.IsNullOrEmpty(strData);
        }

        private void OnAddressClicked(object sender, EventArgs e)
        {
            // The tapped item's string is the displayed address; the cast assumes the cell raises
            // ItemTappedEventArgs.
            ItemTappedEventArgs evt = (ItemTappedEventArgs)e;
            // Unlike the email and phone handlers this test does not trim, so a whitespace-only
            // address still opens a maps URI.
            if (evt.Item.ToString() != "")
            {
                // Each platform gets its own maps URI scheme; any platform not listed does
                // nothing.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // WebUtility.UrlEncode turns spaces into '+', whereas the UWP branch uses
                        // EscapeDataString, which turns them into %20.
                        Device.OpenUri(new Uri(String.Format("http://maps.apple.com/?q={0}", System.Net.WebUtility.UrlEncode(evt.Item.ToString()))));
                        break;
                    case Device.Android:
                        Device.OpenUri(new Uri(String.Format("geo:0,0?q={0}", System.Net.WebUtility.UrlEncode(evt.Item.ToString()))));
                        break;
                    case Device.UWP:
                        Device.OpenUri(new Uri(String.Format("bingmaps:?where={0}", Uri.EscapeDataString(evt.Item.ToString()))));
                        break;
                }
            }

        }

        private void OnEmailClicked(object sender, EventArgs e)
        {
            ItemTappedEventArgs evt = (ItemTappedEventArgs)e;
            if (evt.Item.ToString().Trim() != "")
            {
                // The address is appended to mailto: as shown, without trimming or encoding.
                Device.OpenUri(new Uri("mailto:" + evt.Item.ToString()));
            }
        }

        /// <summary>
        /// async void is used because this is an event handler, so the page can await the prompt
        /// without blocking.
        /// </summary>
        private async void OnPhoneClicked(object sender, EventArgs e)
        {
            ItemTappedEventArgs evt = (ItemTappedEventArgs)e;
            if (evt.Item.ToString().Trim() != "")
            {
                // The prompt shows the formatted number and returns true only for the Yes button.
                bool isCalling = await this.DisplayAlert(AppResources.titleCallNumber, String.Format(AppResources.msgCallNumber, evt.Item.ToString()), AppResources.btnYes, AppResources.btnNo);
                if (isCalling)
                {
                    // When PhoneFunctions is null, confirming the prompt has no effect.
                    if (this.PhoneFunctions != null)
                    {
                        // The displayed value went through FormatPhoneNumber, so it is passed
                        // through UnformatPhoneNumber before being sent to the dialer.
                        this.PhoneFunctions.ExecuteDialer(evt.Item.ToString().UnformatPhoneNumber());
                    }
                }
            }
        }
    }
}
