/*
 * Shows a project graph one level at a time: a breadcrumb trail of the current node's ancestors
 * and a table of its children. When built with a project, the page fetches the graph through the
 * mobile data service and puts the project-tree and/or network-tree roots under a container node,
 * which becomes the current node. Breadcrumb and cell taps change currentNode on a background task
 * and call ReloadNodePath. ReloadNodePath rebuilds the trail and table off the UI thread and posts
 * every view change to the main thread. Each cell's menu button opens a file browser or properties
 * page for that node.
 */
using StudioMobile.Helpers;
using StudioMobile.MobileService;
using Xamarin.Forms;
using EvdaVia.MobileWebService;
using StudioMobile.Resx;
using System.Collections.Generic;
using System;
using StudioMobile.Models;

namespace StudioMobile.Views.ProjectBrowser
{
    public partial class NodeBrowser : SwContentPage
    {
        /// <summary>
        /// The node whose children are listed. Tap handlers write it from thread-pool tasks, and
        /// ReloadNodePath reads it there too.
        /// </summary>
        SwQtProjectGraphNodeContract currentNode;
        SwQtProjectItem Project = null;
        MobileDataService wsService;

        /// <summary>
        /// Container for the selected tree roots, and the target of the "Root" crumb. It is created
        /// here so a tap before loading finishes still has a non-null node to show.
        /// </summary>
        SwQtProjectGraphNodeContract nodeItems = new SwQtProjectGraphNodeContract();
        /// <summary>
        /// Held by ReloadNodePath so that only one rebuild runs at a time.
        /// </summary>
        readonly object reloadLock = new object();

        /// <summary>
        /// With no project, LoadData returns at once, so this page stays empty.
        /// </summary>
        public NodeBrowser()
        {
            this.PageName = "Node Browser";
            GlobalFunctions.CurrentDebugLogs.AddRecord(new LogRecord($"{this.PageName}: Page Initialization"));
            InitializeComponent();
            ContinueInitialization();
        }
        public NodeBrowser(SwQtProjectItem project)
        {
            this.PageName = "Node Browser";
            GlobalFunctions.CurrentDebugLogs.AddRecord(new LogRecord($"{this.PageName}: Page Initialization"));
            InitializeComponent();
            this.Project = project;
            ContinueInitialization();
        }

        /// <summary>
        /// Finds the project that is parent to this node
        /// </summary>
        /// <returns></returns>
        public SwContentPage GetParentProjectPage()
        {
            // Walks back through earlier pages until a ProjectFileBrowser is found. Returns null
            // if the stack runs out first.
            SwContentPage tmp = this.GetPreviousPage();
            while (!(tmp is ProjectBrowser.ProjectFileBrowser) && tmp != null)
            {
                tmp = tmp.GetPreviousPage();
            }
            return tmp;
        }

        /// <summary>
        /// Completes initialization asynchronously
        /// </summary>
        void ContinueInitialization()
        {
            // Must be created before LoadData, which calls it.
            wsService = new MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress,
                GlobalFunctions.DataServiceInfo.WebServicePort);
            Device.BeginInvokeOnMainThread(() =>
            {
                GetParentProjectPage()?.Context.Get<ProjectDataCollection>("ProjectData");
            });
            // LoadData is async void, so the constructor returns before the graph arrives.
            LoadData();
        }

        async void LoadData()
        {
            // Without a project, nothing is fetched and no progress bar is shown.
            if (Project == null)
            {
                return;
            }
            this.ShowProgressBar(AppResources.titlePleaseWait, AppResources.lblLoadingNodes);
            try
            {
                SwQtProjectGraphContract result = await wsService.GetProjectGraph(Project.Id);
                // A null result counts as a communication failure, and a non-empty ErrorMessage as
                // a server error. Both show an alert and return, and the finally block still hides
                // the progress bar.
                if (result == null)
                {
                    await this.DisplayAlert(AppResources.titleErrorOccurred, AppResources.msgCommunicationError, AppResources.btnOK);
                    return;
                }
                if (result.ErrorMessage != string.Empty)
                {
                    await this.DisplayAlert(AppResources.titleErrorOccurred, result.ErrorMessage, AppResources.btnOK);
                    return;
                }
                // Stores the whole graph in the page Context under "ProjectNodes", replacing any
                // earlier copy.
                this.Context.AddOrReplace("ProjectNodes", result);
                // A fresh container on each load keeps roots from building up across reloads. With
                // both view flags set, it holds two children, project tree first; with neither,
                // the table is empty.
                nodeItems = new SwQtProjectGraphNodeContract();
                if (result != null)
                {
                    if (this.Project.ViewProjectTree)
                    {
                        this.nodeItems.Children.Add(result.ProjectTreeRoot);
                    }
                    if (this.Project.ViewNetworkTree)
                    {
                        this.nodeItems.Children.Add(result.NetworkTreeRoot);
                    }
                }
                currentNode = this.nodeItems;
                ReloadNodePath();
            }
            catch (Exception exc)
            {
                // Failures are only logged; the user sees no alert.
                GlobalFunctions.LogError(this, $"{nameof(NodeBrowser)}.{nameof(LoadData)}", exc);
            }
            finally
            {
                this.HideProgressBar();
            }
        }

        /// <summary>
        /// Reloads the breadcrumb trail and results when a breadcrumb is selected
        /// </summary>
        async void NodeClick(object sender, EventArgs e)
        {
            // Runs on a thread-pool task, so currentNode is changed off the UI thread.
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    SwNodeLabel nodeLabel = FindNodeLabel(sender);
                    if (nodeLabel != null)
                    {
                        // The "Root" crumb is built from a string, not a node, and is marked by
                        // NodePath "Root" (see ReloadNodePath), so it maps back to the container.
                        // An unknown sender or any exception also falls back to the container.
                        if (nodeLabel.NodePath == "Root")
                        {
                            currentNode = this.nodeItems;
                        }
                        else
                        {
                            currentNode = nodeLabel.Node;
                        }
                    }
                    else
                    {
                        currentNode = this.nodeItems;
                    }
                }
                catch (Exception)
                {
                    currentNode = this.nodeItems;
                }
                ReloadNodePath();
            });
        }

        SwNodeLabel FindNodeLabel(object sender)
        {
            // Exact type checks, so subclasses of SwNodeLabel or Frame do not match. In stylized
            // mode the tapped Frame wraps a StackLayout holding the crumb. A failed cast there is
            // swallowed and yields null.
            if (sender.GetType() == typeof(SwNodeLabel))
            {
                return (SwNodeLabel)sender;
            }
            if (sender.GetType() == typeof(Frame))
            {
                Frame frame = (Frame)sender;
                try
                {
                    StackLayout layout = (StackLayout)frame.Content;
                    if (layout.Children.Count > 0)
                    {
                        foreach (View view in layout.Children)
                        {
                            if (view.GetType() == typeof(SwNodeLabel))
                            {
                                return (SwNodeLabel)view;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Loads the child breadcrumbs when a cell is tapped
        /// </summary>
        async void NodeCellClick(object sender, EventArgs e)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Taps on leaf cells do nothing; only a node with children becomes current.
                if (((SwNodeImageTextCell)sender).Node.Children.Count > 0)
                {
                    try
                    {
                        currentNode = ((SwNodeImageTextCell)sender).Node;
                        ReloadNodePath();
                    }
                    catch (Exception exc)
                    {
                        GlobalFunctions.LogError($"{PageName}_NodeCellClick", exc);
                    }
                }
            });
        }

        /// <summary>
        /// async void, so callers go on before the rebuild ends. The lock holds across building and
        /// posting, but the posted main-thread work can still run after the lock is released.
        /// </summary>
        async void ReloadNodePath()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                // One reload at a time: each one queues its clear, crumbs and table in turn, so
                // quick taps cannot mix their crumbs or cells.
                lock (reloadLock)
                {
                    // Posted first from this thread, so the clear runs before the crumb and table
                    // posts below.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        slNavigationPane.Children.Clear();
                        this.tblNodeContents.Root = new TableRoot();
                    });
                    TableSection tblData = new TableSection();
                    TapGestureRecognizer TGR = new TapGestureRecognizer();
                    TGR.Tapped += NodeClick;

                    // Build the breadcrumb trail
                    List<View> breadcrumbs = new List<View>();
                    SwQtProjectGraphNodeContract node;
                    // Follows Parent links up from the current node. A node whose Name is null
                    // produces no crumbs. Example: current C under B under A gives [C, B, A], then
                    // Root is added, then the list is reversed to [Root, A, B, C].
                    for (node = currentNode.Name == null ? null : currentNode; node != null; node = node.Parent)
                    {
                        // Build the breadcrumb
                        SwNodeLabel nodeCrumb = new SwNodeLabel(node);
                        // Add the click handler to show the child tables with these contents
                        nodeCrumb.GestureRecognizers.Add(TGR);
                        // Place the breadcrumb
                        breadcrumbs.Add(nodeCrumb);
                    }
                    SwNodeLabel rootNode = new SwNodeLabel("Root", false) { NodePath = "Root" };
                    // In stylized mode the wrapping Frame gets the recognizer instead (see below),
                    // so the root label itself does not.
                    if (!App.CurrentUserInfo.StylizedNodes)
                    {
                        rootNode.GestureRecognizers.Add(TGR);
                    }
                    breadcrumbs.Add(rootNode);
                    breadcrumbs.Reverse();
                    SwNodeLabel lastNodeLabel = new SwNodeLabel();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (View crumb in breadcrumbs)
                        {
                            if (App.CurrentUserInfo.StylizedNodes)
                            {
                                Frame frame = new Frame { Content = new StackLayout { Children = { crumb } }, Padding = new Thickness(3, 4) };
                                frame.GestureRecognizers.Add(TGR);
                                slNavigationPane.Children.Add(frame);
                            }
                            else
                            {
                                slNavigationPane.Children.Add(crumb);
                            }
                            // Adds a "/" separator after every crumb but the last. The last crumb
                            // is kept as the scroll target.
                            if (breadcrumbs.IndexOf(crumb) < breadcrumbs.Count - 1)
                            {
                                slNavigationPane.Children.Add(new SwNodeLabel("/", true) { VerticalOptions = LayoutOptions.CenterAndExpand });
                            }
                            else
                            {
                                // The crumb itself is the scroll target: its Bounds are not laid
                                // out yet at this point.
                                lastNodeLabel = (SwNodeLabel)crumb;
                            }
                        }
                        // Only Android scrolls the trail so the newest crumb is in view.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            scrBreadcrumb.ScrollToAsync(lastNodeLabel, ScrollToPosition.End, true);
                        }
                    });

                    // See if children have grandchildren
                    bool childrenHaveChildren = false;
                    // One flag is shared by every cell. If any child has children, all cells are
                    // built with true.
                    foreach (SwQtProjectGraphNodeContract child in currentNode.Children)
                    {
                        if (child.Children.Count > 0)
                        {
                            childrenHaveChildren = true;
                            break;
                        }
                    }
                    // Add the data
                    foreach (SwQtProjectGraphNodeContract child in currentNode.Children)
                    {
                        // A cell tap drills down through NodeCellClick, and its menu button opens
                        // ItemMenuClicked.
                        SwNodeImageTextCell cell = new SwNodeImageTextCell(child, GlobalFunctions.LoadImage(child.ImageFileName), childrenHaveChildren)
                        {
                            ItemTapped = NodeCellClick,
                            ActionButtonType = ActionButtonTypes.Menu,
                            ActionButtonClicked = ItemMenuClicked
                        };

                        tblData.Add(cell);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Runs after the posted clear has replaced Root, so the section lands in
                        // the new, empty table.
                        this.tblNodeContents.Root.Add(tblData);
                    });
                }
            });
        }

        public async void ItemMenuClicked(object sender, EventArgs e)
        {
            SwNodeImageTextCell cell = (SwNodeImageTextCell)sender;
            List<string> options = new List<string>();
            // "View files" is offered only for nodes with files; "View properties" is always
            // offered.
            if (cell.Node.FileCount > 0)
            {
                options.Add(AppResources.menuViewFiles);
            }
            options.Add(AppResources.menuViewProperties);
            object selectedButton = await DisplayReturnMenuSelection(null, options, AppResources.titleSelectAction, AppResources.btnCancel, null);
            // Null means the menu was dismissed, so nothing happens.
            if (selectedButton != null)
            {
                if (selectedButton.ToString() == AppResources.menuViewFiles)
                {
                    if (cell.Node.FileCount > 0)
                    {
                        // Opens the file browser filtered to this node's project and node id.
                        await Navigation.PushAsync(new ProjectFileBrowser(PFPageType.File, cell.Node.ProjectId, cell.Node.Qtnid));
                    }
                }
                else if (selectedButton.ToString() == AppResources.menuViewProperties)
                {
                    await Navigation.PushAsync(new PropertiesPage(PropPageType.Node, cell.Node));
                }
            }
        }
    }
}
