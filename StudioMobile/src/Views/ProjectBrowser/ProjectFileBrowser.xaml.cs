/*
 * Lists either a project's files or the user's projects in one table page, chosen by the page-type
 * argument. Construction resets the shared "ProjectData" context entry, builds the file action
 * menu, creates the web client and starts GetDataFromServer. That method fills the full files or
 * projects list sorted by name; projects come from the app-wide cache unless it is older than 30
 * minutes or empty. LoadData then filters the full list by the search text on a worker thread and
 * swaps a new table root in on the main thread, and searching reruns only LoadData. Tapping a file
 * offers view, download or properties, while tapping a project opens its node browser.
 */
using StudioMobile.Helpers;
using StudioMobile.Models;
using EvdaVia.MobileWebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace StudioMobile.Views.ProjectBrowser
{
    public partial class ProjectFileBrowser : SwContentPage
    {
        /// <summary>
        /// Web service client, created in ContinueInitialization just before the first fetch;
        /// GetDataFromServer and ItemSelected both depend on it existing.
        /// </summary>
        private MobileService.MobileDataService wsService;
        /// <summary>
        /// Selects file or project behaviour everywhere in the page; the parameterless constructor
        /// leaves it at the enum's default value.
        /// </summary>
        private PFPageType pageMode;
        /// <summary>
        /// Every file from the last successful fetch, sorted by name; this is the unfiltered source
        /// that LoadData filters.
        /// </summary>
        private List<SwProjectFileItemCell> files = new List<SwProjectFileItemCell>();
        /// <summary>
        /// Files shown now: a filtered copy, or the same list instance as files when the search
        /// text is blank.
        /// </summary>
        private List<SwProjectFileItemCell> currentFiles = new List<SwProjectFileItemCell>();
        /// <summary>
        /// Every project from the server or the cache, sorted by name; the unfiltered source for
        /// project mode.
        /// </summary>
        private List<SwProjectFileItemCell> projects = new List<SwProjectFileItemCell>();
        /// <summary>
        /// Projects shown now: a filtered copy, or the projects list itself when there is no search
        /// text.
        /// </summary>
        private List<SwProjectFileItemCell> currentProjects = new List<SwProjectFileItemCell>();
        /// <summary>
        /// Passed with projectId to GetFileList; stays -1 when the caller gives none.
        /// </summary>
        private int nodeId = -1;
        private int projectId = -1;
        /// <summary>
        /// Action menu labels for a tapped file; ItemSelected compares the chosen label against
        /// these same resource strings.
        /// </summary>
        private List<string> selectionItems = new List<string>();
        /// <summary>
        /// Timing marks for the fetch, store, filter and add-to-view steps; SearchForText replaces
        /// it so each search starts with fresh marks.
        /// </summary>
        private DataPerformance perfData = new DataPerformance();
        #region " Constructors "
        /// <summary>
        /// Leaves pageMode, projectId and nodeId at their field defaults before the shared
        /// initialization runs.
        /// </summary>
        public ProjectFileBrowser()
        {
            PageName = "Project/File Browser";
            GlobalFunctions.CurrentDebugLogs.AddRecord(new Models.LogRecord(string.Format("{0}: Page Initialization", PageName)));
            InitializeComponent();
            ContinueInitialization();
        }
        /// <summary>
        /// The mode and ids must be stored before ContinueInitialization, which reads pageMode for
        /// the title, the menu, the permission check and the fetch.
        /// </summary>
        public ProjectFileBrowser(PFPageType pfType, int projectId = -1, int nodeId = -1)
        {
            PageName = string.Format("{0} Browser", pfType == PFPageType.File ? "File" : "Project");
            GlobalFunctions.CurrentDebugLogs.AddRecord(new Models.LogRecord(string.Format("{0}: Page Initialization", PageName)));
            InitializeComponent();
            pageMode = pfType;
            this.projectId = projectId;
            this.nodeId = nodeId;
            ContinueInitialization();
        }
        private void ContinueInitialization()
        {
            // Resets the shared ProjectData entry to a placeholder object; in project mode
            // GetDataFromServer later replaces it with the loaded collection.
            Context.AddOrReplace<object>("ProjectData", new object());

            // Tablets show a column header row instead of row separators; GetDataFromServer builds
            // that header row.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                tblPFContents.ShowSeparator = false;
            }
            else
            {
                tblPFContents.ShowSeparator = true;
            }
            Title = pageMode == PFPageType.File ? Resx.AppResources.titleFileBrowser : Resx.AppResources.titleProjectBrowser;
            // iOS gets View and Properties only; other platforms also get Download between them.
            if (Device.RuntimePlatform == Device.iOS)
            {
                selectionItems.Add(Resx.AppResources.menuView);
                selectionItems.Add(Resx.AppResources.menuProperties);
            }
            else
            {
                selectionItems.Add(Resx.AppResources.menuView);
                selectionItems.Add(Resx.AppResources.menuDownload);
                selectionItems.Add(Resx.AppResources.menuProperties);
            }
            // The search button wraps the current text in a TextChangedEventArgs; LoadData rereads
            // srchProjectFile.Text itself anyway.
            btnSearch.Command = new Command(() => { SearchForText(this, new TextChangedEventArgs("", srchProjectFile.Text)); });
            // Not awaited, so the permission prompt runs alongside the first fetch rather than
            // before it.
            CheckPermissions();
            wsService = new MobileService.MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
            GetDataAndLoad();
        }
        #endregion

        /// <summary>
        /// Only file mode asks for storage access, since only files are saved to the device.
        /// </summary>
        private async void CheckPermissions()
        {
            if (pageMode == PFPageType.File)
                await DependencyService.Get<IAppPermissions>().RequestAccessToPermissionGroup(SwPermissionGroups.Storage, Resx.AppResources.permStorageRequired);
        }
        private void GetDataAndLoad()
        {
            // This progress bar is hidden in the finally blocks of GetDataFromServer.
            ShowProgressBar(Resx.AppResources.titlePleaseWait, pageMode == PFPageType.File ? Resx.AppResources.lblLoadingFiles : Resx.AppResources.lblLoadingProjects);
            GetDataFromServer();
        }
        /// <summary>
        /// Async void so the constructor can start it; exceptions inside the try are logged and
        /// shown, and the page still shows whatever was collected.
        /// </summary>
        private async void GetDataFromServer()
        {
            if (pageMode == PFPageType.File)
            {
                // Clearing first means a reload does not stack duplicate header labels; the four
                // labels go into grid columns 0 to 3 of row 0.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    grdHeaders.Children.Clear();
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblName }, 0, 0); //Name
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblFileSize }, 1, 0); //File Size
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblProperties }, 2, 0); //Properties
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblLastModified }, 3, 0); //Last Modified
                    slHeaders.IsVisible = true;
                }
                else
                    slHeaders.IsVisible = false;
                // The WCF end mark is set only on success, so a failed call leaves the measurement
                // open.
                perfData.SetWCFStart();
                // Cleared before the request, so a failed fetch leaves an empty list and LoadData
                // shows an empty table.
                files.Clear();
                SwQtFileListContract result = null;
                try
                {
                    // Uses the ids given to the constructor, or -1 for either when omitted.
                    result = await wsService.GetFileList(projectId, nodeId);
                    if (result == null)
                        await DisplayAlert(Resx.AppResources.titleErrorOccurred, Resx.AppResources.msgCommunicationError, Resx.AppResources.btnOK);
                    else
                    {
                        // An empty ErrorMessage marks success; any other text is shown to the user
                        // as-is and no files are added.
                        if (result.ErrorMessage != string.Empty)
                            await DisplayAlert(Resx.AppResources.titleErrorOccurred, result.ErrorMessage, Resx.AppResources.btnOK);
                        else
                        {
                            perfData.SetWCFEnd();
                            perfData.SetStoreDataStart();
                            // Sorted by FileName before adding, so the table is alphabetical
                            // regardless of the order the server returns.
                            foreach (var item in result.FileList.OrderBy(o => o.FileName))
                            {
                                // A file whose FileProperties is null counts as zero properties.
                                int totalProps = 0;
                                if (item.FileProperties != null)
                                    totalProps = item.FileProperties.Count();
                                // Both the row tap and its action button go to ItemSelected, which
                                // receives this cell as sender and reads the item back from
                                // DataObject.
                                files.Add(new SwProjectFileItemCell(item.FileId, item.FileName, item.FileSizeFormatted, totalProps, item, true)
                                {
                                    FileProjectModified = item.FileLastModified,
                                    ItemTapped = ItemSelected,
                                    ActionButtonClicked = ItemSelected,
                                });
                            }
                            perfData.SetStoreDataEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged; no alert is shown, unlike null or error-message
                    // results.
                    GlobalFunctions.LogError(this, "ProjectFileBrowser.GetFileList", ex);
                }
                finally
                {
                    // Hides the progress bar opened by GetDataAndLoad on every path; LoadData runs
                    // on a worker and marshals its own UI update.
                    HideProgressBar();
                    await Task.Run(() => { LoadData(); });
                }
            }
            else
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    grdHeaders.Children.Clear();
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblName }, 0, 0); //Name
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblProjectType }, 1, 0);
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblProjectStatus }, 2, 0);
                    grdHeaders.Children.Add(new SwLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, Text = Resx.AppResources.lblProjectJobQuote }, 3, 0);
                    slHeaders.IsVisible = true;
                }
                else
                    slHeaders.IsVisible = false;
                // Cleared first, so a failed or rejected load renders an empty project table.
                projects.Clear();
                perfData.SetWCFStart();
                SwQtProjectListContract result = null;
                try
                {
                    // Tracks whether result came from the network, because only then is the
                    // app-wide cache refreshed.
                    bool wasFromServer = false;
                    // Starts from the app-wide cached list with an empty error, so a fresh cache
                    // skips the network entirely.
                    result = new SwQtProjectListContract { ProjectList = App.CurrentData.ProjectData.ProjectList, ErrorMessage = string.Empty };
                    // Refetches when the cache is over 30 minutes old in UTC or is empty; for
                    // example, a list retrieved at 10:00 UTC is refetched on a visit at 10:31 but
                    // reused at 10:29.
                    if (App.CurrentData.ProjectData.LastRetrieved < DateTime.UtcNow.AddMinutes(-30) || App.CurrentData.ProjectData.ProjectList.Count == 0)
                    {
                        result = await wsService.GetProjectList();
                        wasFromServer = true;
                    }

                    // A null server response shows the generic communication error and leaves
                    // projects empty.
                    if (object.Equals(result, null))
                        await DisplayAlert(Resx.AppResources.titleErrorOccurred, Resx.AppResources.msgCommunicationError, Resx.AppResources.btnOK);
                    else
                    {
                        if (result.ErrorMessage != string.Empty)
                            await DisplayAlert(Resx.AppResources.titleErrorOccurred, result.ErrorMessage, Resx.AppResources.btnOK);
                        else
                        {
                            // Only a server result updates the cache and its timestamp; new List
                            // copies the returned items so the cache holds its own list.
                            if (wasFromServer)
                            {
                                App.CurrentData.ProjectData.ProjectList = new List<SwQtProjectItem>(result.ProjectList);
                                App.CurrentData.ProjectData.LastRetrieved = DateTime.UtcNow;
                            }
                            // Publishes the cached list under the ProjectData key that
                            // ContinueInitialization reset to a placeholder.
                            Context.AddOrReplace<ProjectDataCollection>("ProjectData", new ProjectDataCollection { ProjectList = App.CurrentData.ProjectData.ProjectList });
                            // Set even when the cache was used, in which case the WCF interval
                            // covers only the cache check.
                            perfData.SetWCFEnd();
                            perfData.SetStoreDataStart();
                            foreach (var item in result.ProjectList.OrderBy(o => o.Name))
                            {
                                // Project cells wire only ItemTapped; ItemSelected then opens
                                // NodeBrowser for the project.
                                projects.Add(new SwProjectFileItemCell(item.Id, item.Name, item.Type, item.Status, item.JobQuote, item, true)
                                {
                                    ItemTapped = ItemSelected
                                });
                            }
                            perfData.SetStoreDataEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogError(this, "ProjectFileBrowser.GetProjectList", ex);
                }
                finally
                {
                    HideProgressBar();
                    await Task.Run(() => { LoadData(); });
                }
            }
        }
        /// <summary>
        /// Runs on a worker thread: builds a new table from the full list filtered by the current
        /// search text, then assigns it on the main thread. Blank or whitespace-only text shows
        /// every item, and other text is passed untrimmed to ContainsText.
        /// </summary>
        private void LoadData()
        {
            TableRoot tbr = new TableRoot();
            TableSection tbl = new TableSection();
            // Covers a missing search bar or null text; for example "  " becomes "", while " pump"
            // stays " pump" with its leading space.
            string searchText = (srchProjectFile != null && srchProjectFile.Text != null && srchProjectFile.Text.Trim() != string.Empty ? srchProjectFile.Text : "");
            if (pageMode == PFPageType.File)
            {
                perfData.SetFilterStart();
                // The cast relies on every file cell being built with its SwQtFileItem as
                // DataObject; with no search text, currentFiles is the files list itself, not a
                // copy.
                currentFiles = (searchText != string.Empty ? new List<SwProjectFileItemCell>(files.Where(o => ((SwQtFileItem)o.DataObject).ContainsText(searchText))) : files);
                perfData.SetFilterEnd();
                perfData.SetAddViewStart();
                foreach (SwProjectFileItemCell item in currentFiles)
                    tbl.Add(item);
                perfData.SetAddViewEnd();
            }
            else
            {
                perfData.SetFilterStart();
                // Same filter as file mode, with each project cell's DataObject cast to
                // SwQtProjectItem.
                currentProjects = (searchText != string.Empty ? new List<SwProjectFileItemCell>(projects.Where(o => ((SwQtProjectItem)o.DataObject).ContainsText(searchText))) : projects);
                perfData.SetFilterEnd();
                perfData.SetAddViewStart();
                foreach (SwProjectFileItemCell item in currentProjects)
                    tbl.Add(item);
                perfData.SetAddViewEnd();
            }
            tbr.Add(tbl);
            GC.Collect();
            // Cells are built on the worker thread; only the Root assignment is marshalled to the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                tblPFContents.Root = tbr;
            });
        }
        /// <summary>
        /// Shared by tap and action-button events; sender must be the SwProjectFileItemCell that
        /// raised the event.
        /// </summary>
        private async void ItemSelected(object sender, EventArgs e)
        {
            try
            {
                if (pageMode == PFPageType.File)
                {
                    SwQtFileItem file = (SwQtFileItem)((SwProjectFileItemCell)sender).DataObject;
                    // A null result means the menu was cancelled, and nothing else happens.
                    object result = await DisplayReturnMenuSelection(null, selectionItems, Resx.AppResources.titleSelectAction, Resx.AppResources.btnCancel, null);
                    if (result != null)
                    {
                        // View and Download both fetch and save the file first; they differ only
                        // after saving.
                        if ((result.ToString() == Resx.AppResources.menuView) || (result.ToString() == Resx.AppResources.menuDownload))
                        {
                            ShowProgressBar(Resx.AppResources.titlePleaseWait, Resx.AppResources.lblDownloadingFile);
                            // The file is fetched by id on every selection; nothing is kept
                            // between taps.
                            SwQtFileData resultFile = await wsService.GetFile(file.FileId);
                            if (resultFile.ErrorMessage.IsNullOrEmpty())
                            {
                                IFileSystem fileSys = DependencyService.Get<IFileSystem>();
                                // Saved under the server-supplied file name, and OpenFile below
                                // receives that same name with the MIME type.
                                fileSys.SaveFile(resultFile.FileName, resultFile.Data);
                                HideProgressBar();
                                // Compared against the resource string the menu was built from, so
                                // View opens the file in any language.
                                if (result.ToString() == Resx.AppResources.menuView)
                                    fileSys.OpenFile(resultFile.FileName, resultFile.MimeType);
                                else
                                    await DisplayAlert(Resx.AppResources.titleFileDownloaded, Resx.AppResources.msgFileDownloadSuccess.Replace("$file", resultFile.FileName), Resx.AppResources.btnOK);
                            }
                            else
                            {
                                HideProgressBar();
                                // The server's error text goes only to the log; the user sees the
                                // generic failure message with $file replaced by the file name.
                                GlobalFunctions.LogError(string.Format("{0}.OpenFile", PageName), resultFile.ErrorMessage, resultFile.FileName);
                                await DisplayAlert(Resx.AppResources.titleFileDownloaded, Resx.AppResources.msgFileDownloadFailed.Replace("$file", resultFile.FileName), Resx.AppResources.btnOK);
                            }
                        }
                        else if (result.ToString() == Resx.AppResources.menuProperties)
                        {
                            // Passes the FileProperties already loaded with the list, so no
                            // further server call is made; PropertiesPage treats any property
                            // sequence as file data.
                            await Navigation.PushAsync(new PropertiesPage(PropPageType.File, file.FileProperties));
                        }
                    }
                }
                else
                {
                    // Project mode has no action menu; any tap opens the node browser for that
                    // project.
                    await Navigation.PushAsync(new NodeBrowser(((SwProjectFileItemCell)sender).GetDataObjectAsProjectItem()));
                }
            }
            catch (Exception ex)
            {
                // Closes a progress bar that may still be open if GetFile, saving or opening
                // threw.
                HideProgressBar();
                GlobalFunctions.LogError("ProjectFileBrowser.ItemSelected", ex, "");
            }
        }
        /// <summary>
        /// Reapplies the filter to the lists already fetched, with no server call; the progress bar
        /// is hidden in finally even if LoadData throws.
        /// </summary>
        private async void SearchForText(object sender, TextChangedEventArgs e)
        {
            ShowProgressBar(Resx.AppResources.titlePleaseWait, pageMode == PFPageType.File ? Resx.AppResources.lblLoadingFiles : Resx.AppResources.lblLoadingProjects);
            try
            {
                perfData = new DataPerformance();
                await Task.Run(() => LoadData());
            }
            finally { HideProgressBar(); }
        }
    }
}
