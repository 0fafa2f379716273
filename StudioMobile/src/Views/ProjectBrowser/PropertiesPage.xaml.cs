/*
 * Shows a read-only list of name and value pairs grouped under category headers, for either a file
 * or a project graph node. The constructor takes the properties from the passed object according
 * to its type. ContinueInitialization then builds the table on a worker thread and sets the page
 * title. Headers follow runs of equal PropertyCategory, so the input order decides the grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StudioMobile.Helpers;
using EvdaVia.MobileWebService;
using StudioMobile.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace StudioMobile.Views.ProjectBrowser
{
    public partial class PropertiesPage : SwContentPage
    {
        /// <summary>
        /// Defaults to File, so the parameterless constructor renders the empty fileProps list.
        /// </summary>
        private PropPageType pageType = PropPageType.File;
        private List<SwQtProperties> fileProps = new List<SwQtProperties>();
        /// <summary>
        /// Set only when a SwQtProjectGraphNodeContract is passed, and refers to that contract's
        /// own Properties list.
        /// </summary>
        private List<SwQtProperties> nodeProps;
        private ObservableCollection<PropertyItem> propItems = new ObservableCollection<PropertyItem>();
        #region "Constructs"
        public PropertiesPage()
        {
            PageName = string.Format("{0} Properties", pageType == PropPageType.File ? "File" : "Node");
            GlobalFunctions.CurrentDebugLogs.AddRecord(new Models.LogRecord(string.Format("{0}: Page Initialization", PageName)));
            InitializeComponent();
            ContinueInitialization();
        }
        public PropertiesPage(PropPageType pageType, object dataObject)
        {
            PageName = string.Format("{0} Properties", pageType == PropPageType.File ? "File" : "Node");
            GlobalFunctions.CurrentDebugLogs.AddRecord(new Models.LogRecord(string.Format("{0}: Page Initialization", PageName)));
            InitializeComponent();
            this.pageType = pageType;
            // Any sequence of properties counts as file data and is copied with ToList; the node
            // check needs the exact contract type, and a null dataObject matches neither branch.
            if (dataObject is IEnumerable<SwQtProperties>)
            {
                fileProps = ((IEnumerable<SwQtProperties>)dataObject).ToList();
            }
            else if (dataObject?.GetType() == typeof(SwQtProjectGraphNodeContract))
            {
                nodeProps = ((SwQtProjectGraphNodeContract)dataObject).Properties;
            }
            ContinueInitialization();
        }
        private async void ContinueInitialization()
        {
            // LoadPropertyData returns at its own inner await, so the title can be set before the
            // table appears.
            await Task.Run(() => { LoadPropertyData(); });
            Title = pageType == PropPageType.File ? Resx.AppResources.titleFileProperties : Resx.AppResources.titleNodeProperties;
        }
        #endregion
        private async void LoadPropertyData()
        {
            await Task.Run(() =>
            {
                TableRoot newRoot = new TableRoot();
                ShowProgressBar(Resx.AppResources.titlePleaseWait, Resx.AppResources.lblLoadingProperties);
                TableSection tbl = new TableSection();
                // A starting value that differs from ordinary category names, so the first item
                // opens a header; a header is added each time the category changes, e.g.
                // categories A, A, B, A give headers A, B, A.
                string generalCategory = "NO CATEGORY HERE";
                if (pageType == PropPageType.File)
                {
                    foreach (SwQtProperties item in fileProps)
                    {
                        if (item.PropertyCategory != generalCategory)
                        {
                            tbl.Add(new SwHeaderCell(item.PropertyCategory, SwHeaderCell.eHeaderSize.ShortText));
                            generalCategory = item.PropertyCategory;
                        }
                        tbl.Add(new SwLabelCell(item.PropertyName, item.PropertyValue));
                    }
                    newRoot.Add(tbl);
                }
                else
                {
                    foreach (SwQtProperties item in nodeProps)
                    {
                        if (item.PropertyCategory != generalCategory)
                        {
                            tbl.Add(new SwHeaderCell(item.PropertyCategory, SwHeaderCell.eHeaderSize.ShortText));
                            generalCategory = item.PropertyCategory;
                        }
                        // Node values are laid out horizontally with expanding text; file values
                        // keep the cell's default layout.
                        tbl.Add(new SwLabelCell(item.PropertyName, item.PropertyValue) { Orientation = StackOrientation.Horizontal, ExpandText = true });
                    }
                    newRoot.Add(tbl);
                }
                // The Root assignment and hiding the progress bar both run on the main thread once
                // the table is built.
                Device.BeginInvokeOnMainThread(() =>
                {
                    tblProperties.Root = newRoot;
                    HideProgressBar();
                });
            });
        }
    }
}
