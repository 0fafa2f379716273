using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

using StudioMobile;
using StudioMobile.Helpers;
using StudioMobile.Models;
using Resx = StudioMobile.Resx;

namespace Xamarin.Forms
{
    /// <summary>
    /// Base page for the app's screens, adding progress and busy state, stack lookup, pick-list
    /// menus and a web service check.
    /// </summary>
    public class SwContentPage : ContentPage
    {
        /// <summary>
        /// Per-instance ID used to find this page on the navigation stack by identity rather than
        /// by equality.
        /// </summary>
        internal string PageID = System.Guid.NewGuid().ToString();
        bool _isLoading = true;

        public IPhoneFunctions PhoneFunctions = DependencyService.Get<IPhoneFunctions>();

        public string PageName = "SwContentPage";

        public SwContextObject Context = new SwContextObject();

        bool _isBusy = false;
        public bool IsBusy {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        bool _showProgress = false;
        public bool ShowProgress {
            get { return _showProgress; }
            // ShowContent always holds the inverse of the last ShowProgress value, and both
            // changes are announced.
            set { _showProgress = value; _showContent = !value; OnPropertyChanged("ShowProgress"); OnPropertyChanged("ShowContent"); }
        }

        bool _showContent = true;
        public bool ShowContent {
            get { return _showContent; }
        }

        public bool IsLoading {
            get { return _isLoading; }
            set { _isLoading = value; OnPropertyChanged("IsLoading"); }
        }

        public SwContentPage()
        {
            if(Device.RuntimePlatform == Device.iOS)
            {
                // this editing is due to iOS7 not pushing our page down upon display as with Android and
                // UWP platforms. Changing this causes errors in the Android/UWP handling
                Padding = new Thickness(4, 20, 4, 4);
            }
            else
            {
                Padding = new Thickness(4, 4, 4, 4);
            }
        }

        #region Special Functions

        /// <summary>
        /// Returns the page directly below this one, or null when this page is the root or not on
        /// the stack.
        /// </summary>
        public SwContentPage GetPreviousPage()
        {
            int nPageIndex = -1;

            //Find this page in the NavigationStack.
            for (int i = 0; i < this.Navigation.NavigationStack.Count; i++)
            {
                // Non-SwContentPage entries are skipped, but the entry below a match is still cast
                // to SwContentPage and must be one.
                if (this.Navigation.NavigationStack[i] is SwContentPage && ((SwContentPage)this.Navigation.NavigationStack[i]).PageID == this.PageID)
                {
                    nPageIndex = i;
                    break;
                }
            }

            //Attempt to retrieve the previous item.
            if (nPageIndex > 0)
            {
                return (SwContentPage)this.Navigation.NavigationStack[nPageIndex - 1];
            }

            return null;
        }

        /// <summary>
        /// Used to return the selected item from a source list
        /// e.g. If a page uses a List, we need to be able to determine which item to return to a popup message
        /// without having to tack on extra properties to the class. This method will find it.
        /// </summary>
        /// <param name="sourceList">Collection of source items shown in the menu</param>
        /// <returns>The selected item, or null when cancelled or destroyed</returns>
        public async Task<object> DisplayReturnMenuSelection(object itemIdentifier, IEnumerable<object> sourceList, string strTitle, string strCancelButton = null, string strDestructButton = null)
        {
            // sourceList is enumerated twice, here and when matching, so it must give the same
            // items in the same order each time.
            List<string> selectionList = new List<string>();

            //Add the item IDs to the menu selections
            foreach (var item in sourceList)
            {
                selectionList.Add(item.ToString());
            }

            //Display the menu and retrieve the selected value
            string strSelection = await DisplayActionSheet(strTitle, strCancelButton, strDestructButton, selectionList.ToArray());

            //Cancel/ destroy options do not get a jump back to the list. Just no selection.
            if (strCancelButton == null || (strCancelButton != null && strSelection != strCancelButton))
            {
                if (strDestructButton == null || (strDestructButton != null && strSelection != strDestructButton))
                {
                    //Find the ID in the list and get the object to return.
                    foreach (var item in sourceList)
                    {
                        // Items are matched by display text, so if several items share text the
                        // first one wins.
                        if (item.ToString() == strSelection)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same as the DisplayReturnMenu function, but returns the selected value instead of the object
        /// </summary>
        public async Task<string> DisplayReturnMenuSelectionString(object itemIdentifier, IEnumerable<object> sourceList, string strTitle,
            string strCancelButton = null, string strDestructButton = null)
        {
            List<string> selectionList = new List<string>();

            //Add the item IDs to the menu selections
            foreach (var item in sourceList)
            {
                selectionList.Add(item.ToString());
            }

            //Display the menu and retrieve the selected value
            return await DisplayActionSheet(strTitle, strCancelButton, strDestructButton, selectionList.ToArray());
        }
        #endregion

        // Helper function to check if web service settings are properly configured
        public bool CheckIfWebServiceSet(bool showMessage = true)
        {
            // Passes only with a valid address and port and a customer account number above zero.
            if (GlobalFunctions.IsValidWebServiceUri(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort.ToString()))
            {
                if (App.CurrentUserInfo.CustomerAccountNumberInt() > 0)
                {
                    return true;
                }
            }

            if (showMessage)
            {
                // The alert is posted to the main thread and not awaited, so false is returned
                // before it appears.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert(Resx.AppResources.titleInvalidInformation, Resx.AppResources.msgInvalidWebSvcInfo, Resx.AppResources.btnOK);
                });
            }

            return false;
        }

        /// <summary>
        /// Posted to the main thread so background work can call it, and runs in the order it was
        /// posted.
        /// </summary>
        protected void ShowProgressBar(string strTitle, string strMessage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PhoneFunctions.DisplayProgressOverlay(strTitle, strMessage);
            });
        }

        protected void HideProgressBar()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PhoneFunctions.HideProgressOverlay();
            });
        }

        /// <summary>
        /// Empty hook for subclasses; the base class never calls it.
        /// </summary>
        protected virtual void LoadContext() { }
    }
    
}
