/*
 * Shows one list row for either a file or a project and rebuilds its whole view from its bindable
 * properties. Each constructor sets IsLoading first, so property changes during setup are ignored.
 * It then fills the properties and calls ContinueInitialization, which builds the layout once and
 * clears IsLoading. After that, OnPropertyChanged rebuilds the view when a displayed property
 * changes and reloads the action button when its type changes. On tablets, with
 * ChangeLayoutOnTablets true, the labels go into a four-column grid without their text prefixes;
 * otherwise they sit in a horizontal stack with prefixes.
 */
using Newtonsoft.Json;
using StudioMobile.Helpers;
using StudioMobile.Resx;
using EvdaVia.MobileWebService;
using System;
using Xamarin.Forms;

namespace StudioMobile
{
    /// <summary>
    /// Row cell whose content is either file details or project details, chosen by CellContentType.
    /// </summary>
    public class SwProjectFileItemCell : SwViewCell
    {
        /// <summary>
        /// Replaced by a new Image on every call to CheckAddImageToLayout, so each rebuild gets a
        /// fresh icon view.
        /// </summary>
        Image imgIcon = new Image();
        SwLabel lblFileProjectName = new SwLabel() { FontAttributes = FontAttributes.Bold, FontSize = 13 };
        SwLabel lblFileSize = new SwLabel() { FontSize = 13 };
        SwLabel lblFileProjectProperties = new SwLabel() { FontSize = 13 };
        SwLabel lblProjectType = new SwLabel() { FontSize = 13 };
        SwLabel lblProjectStatus = new SwLabel() { FontSize = 13 };
        SwLabel lblProjectJobQuote = new SwLabel() { FontSize = 13 };
        SwLabel lblFileProjectModified = new SwLabel() { FontSize = 13 };
        /// <summary>
        /// Created in LoadActionButtonImage; tapping it raises ActionButtonClicked with this cell
        /// as sender.
        /// </summary>
        Image imgButton;
        /// <summary>
        /// Set only in LoadActionButtonImage: true only for File cells whose button image loaded,
        /// and read by UpdateLayout to decide whether to append imgButton.
        /// </summary>
        bool addActionButton = false;
        /// <summary>
        /// A single grid kept across rebuilds and used only in the tablet layout, so UpdateLayout
        /// must clear it before refilling it.
        /// </summary>
        public Grid gridItems = new Grid() { RowSpacing = 3, HorizontalOptions = LayoutOptions.Fill };
        #region Public Attributes

        public int ProjectFileId { get { return (int)GetValue(ProjectFileIdProperty); } set { SetValue(ProjectFileIdProperty, value); } }
        /// <summary>
        /// Defaults to -1 when no id is given, as with the parameterless constructor.
        /// </summary>
        public static BindableProperty ProjectFileIdProperty = BindableProperty.Create("ProjectFileId", typeof(int), typeof(SwProjectFileItemCell), -1, BindingMode.OneWay);

        public ContentType CellContentType { get { return (ContentType)GetValue(CellContentTypeProperty); } set { SetValue(CellContentTypeProperty, value); } }
        /// <summary>
        /// Defaults to Project, so a cell built with the parameterless constructor renders the
        /// project branch.
        /// </summary>
        public static BindableProperty CellContentTypeProperty = BindableProperty.Create("CellContentType", typeof(ContentType), typeof(SwProjectFileItemCell), ContentType.Project, BindingMode.OneWay);

        public ActionButtonTypes ActionButtonType { get { return (ActionButtonTypes)GetValue(ActionButtonTypeProperty); } set { SetValue(ActionButtonTypeProperty, value); } }
        /// <summary>
        /// Menu loads the "ButtonMenu" image and any other value loads "ButtonSelect"; a change
        /// triggers LoadActionButtonImage(true).
        /// </summary>
        public static BindableProperty ActionButtonTypeProperty = BindableProperty.Create("ActionButtonType", typeof(ActionButtonTypes), typeof(SwProjectFileItemCell), ActionButtonTypes.Menu, BindingMode.OneWay);

        public bool ChangeLayoutOnTablets { get { return (bool)GetValue(ChangeLayoutOnTabletsProperty); } set { SetValue(ChangeLayoutOnTabletsProperty, value); } }
        public static BindableProperty ChangeLayoutOnTabletsProperty = BindableProperty.Create("ChangeLayoutOnTablets", typeof(bool), typeof(SwProjectFileItemCell), true, BindingMode.OneWay);

        public string FileProjectName { get { return (string)GetValue(FileProjectNameProperty); } set { SetValue(FileProjectNameProperty, value); } }
        public static BindableProperty FileProjectNameProperty = BindableProperty.Create("FileProjectName", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        public string FileProjectOwner { get { return (string)GetValue(FileProjectOwnerProperty); } set { SetValue(FileProjectOwnerProperty, value); } }
        public static BindableProperty FileProjectOwnerProperty = BindableProperty.Create("FileProjectOwner", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        public string FileSize { get { return (string)GetValue(FileSizeProperty); } set { SetValue(FileSizeProperty, value); } }
        public static BindableProperty FileSizeProperty = BindableProperty.Create("FileSize", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        public int FileProjectPropertiesCount { get { return (int)GetValue(FileProjectPropertiesCountProperty); } set { SetValue(FileProjectPropertiesCountProperty, value); } }
        public static BindableProperty FileProjectPropertiesCountProperty = BindableProperty.Create("FileProjectPropertiesCount", typeof(int), typeof(SwProjectFileItemCell), 0, BindingMode.OneWay);

        public DateTime FileProjectModified { get { return (DateTime)GetValue(FileProjectModifiedProperty); } set { SetValue(FileProjectModifiedProperty, value); } }
        /// <summary>
        /// UpdateLayout blanks the modified label only for DateTime.MinValue, so this default still
        /// shows as a date.
        /// </summary>
        public static BindableProperty FileProjectModifiedProperty = BindableProperty.Create("FileProjectModified", typeof(DateTime), typeof(SwProjectFileItemCell), DateTime.Parse("1900-01-01 00:00:00"), BindingMode.OneWay);

        public string CellImage { get { return (string)GetValue(CellImageProperty); } set { SetValue(CellImageProperty, value); } }
        /// <summary>
        /// Image name for the leading icon; an empty string means no icon is added.
        /// </summary>
        public static BindableProperty CellImageProperty = BindableProperty.Create("CellImage", typeof(string), typeof(SwImageTextCell), string.Empty, BindingMode.OneWay);

        public EventHandler ActionButtonClicked { get { return (EventHandler)GetValue(ActionButtonClickedProperty); } set { SetValue(ActionButtonClickedProperty, value); } }
        /// <summary>
        /// Stored as a bindable property instead of a C# event, so only one handler is held; it is
        /// invoked with a null check.
        /// </summary>
        public static BindableProperty ActionButtonClickedProperty = BindableProperty.Create("ActionButtonClicked", typeof(EventHandler), typeof(SwProjectFileItemCell), null, BindingMode.OneWay);

        public string ProjectType { get { return (string)GetValue(ProjectTypeProperty); } set { SetValue(ProjectTypeProperty, value); } }
        public static BindableProperty ProjectTypeProperty = BindableProperty.Create("ProjectType", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        public string ProjectStatus { get { return (string)GetValue(ProjectStatusProperty); } set { SetValue(ProjectStatusProperty, value); } }
        public static BindableProperty ProjectStatusProperty = BindableProperty.Create("ProjectStatus", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        public string ProjectJobQuote { get { return (string)GetValue(ProjectJobQuoteProperty); } set { SetValue(ProjectJobQuoteProperty, value); } }
        public static BindableProperty ProjectJobQuoteProperty = BindableProperty.Create("ProjectJobQuote", typeof(string), typeof(SwProjectFileItemCell), string.Empty, BindingMode.OneWay);

        #endregion
        public SwProjectFileItemCell():base()
        {
            IsLoading = true;
            InitializeComponents();
            ContinueInitialization();
        }
        /// <summary>
        /// Builds a file row; the project-only labels are still given text but are not placed in
        /// this layout.
        /// </summary>
        public SwProjectFileItemCell(int fileId, string fileName, string fileSize, int intFileProperties, object dataObject, bool blnChangeForTablets = true)
        {
            IsLoading = true;
            // Must be set before InitializeComponents, because LoadActionButtonImage reads
            // CellContentType and adds the action button only for File cells.
            CellContentType = ContentType.File;
            InitializeComponents();
            DataObject = dataObject;
            ProjectFileId = fileId;
            FileProjectName = fileName;
            FileSize = fileSize;
            FileProjectPropertiesCount = intFileProperties;
            // File rows built here always get this fixed timestamp, which is displayed because it
            // is not DateTime.MinValue.
            FileProjectModified = DateTime.Parse("1900-01-01 23:15:16");
            ChangeLayoutOnTablets = blnChangeForTablets;
            ContinueInitialization();
        }
        /// <summary>
        /// Builds a project row; CellContentType is set after InitializeComponents, so
        /// LoadActionButtonImage sees the default Project and no action button is added.
        /// </summary>
        public SwProjectFileItemCell(int projectId, string strProjectName, string strProjectType, string strProjectStatus, string strProjectJobQuote, object dataObject, bool blnChangeForTablets = true)
        {
            IsLoading = true;
            InitializeComponents();
            DataObject = dataObject;
            ProjectFileId = projectId;
            CellContentType = ContentType.Project;
            FileProjectName = strProjectName;
            ProjectType = strProjectType;
            ProjectStatus = strProjectStatus;
            ProjectJobQuote = strProjectJobQuote;
            ChangeLayoutOnTablets = blnChangeForTablets;
            ContinueInitialization();
        }
        /// <summary>
        /// Must run last in each constructor: the layout is built once with every property already
        /// set, and only then are property changes allowed to trigger rebuilds.
        /// </summary>
        private void ContinueInitialization()
        {
            UpdateLayout();
            IsLoading = false;
        }
        protected override void InitializeComponents()
        {
            base.InitializeComponents();

            // Load the required action button for the cell
            LoadActionButtonImage();
        }
        /// <summary>
        /// Creates a new Image on each call, so a reload replaces the button rather than stacking
        /// gesture recognizers on one instance; callRefresh rebuilds the layout so the new image is
        /// placed.
        /// </summary>
        private void LoadActionButtonImage(bool callRefresh = false)
        {
            imgButton = new Image() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand };
            // define the tap gesture for the image
            imgButton.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { ActionButtonClicked?.Invoke(this, new EventArgs()); }) });
            // load the image for the button
            if (CellContentType == ContentType.File && GlobalFunctions.LoadImageFileToImage(imgButton, ActionButtonType == ActionButtonTypes.Menu ? "ButtonMenu" : "ButtonSelect"))
            {
                addActionButton = true;
            }
            else
            {
                addActionButton = false;
            }
            if(callRefresh)
            {
                UpdateLayout();
            }
        }
        /// <summary>
        /// Builds a brand-new main StackLayout on every call and assigns it to View. Label texts
        /// are refreshed from the current property values first, then the file or project branch
        /// arranges them.
        /// </summary>
        protected override void UpdateLayout()
        {
            // Get the main layout for the cell.
            StackLayout slMain = CreateMainLayout();
            // Add a gesture recognizer to the main layout to be able to capture taps on the cell
            slMain.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { ItemTapped?.Invoke(this, new EventArgs()); }) });

            slMain.Orientation = StackOrientation.Horizontal;

            lblFileProjectName.Text = FileProjectName;
            // Example: on a phone with FileSize "2 MB", the text is AppResources.lblFileSize
            // followed by "2 MB"; on a tablet with ChangeLayoutOnTablets true it is just "2 MB",
            // since the grid column sets the position.
            lblFileSize.Text = (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblFileSize) + FileSize;
            lblProjectType.Text = (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblProjectType) + ProjectType;
            lblProjectStatus.Text = (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblProjectStatus) + ProjectStatus;
            lblProjectJobQuote.Text = (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblProjectJobQuote) + ProjectJobQuote;
            lblFileProjectProperties.Text = (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblProperties) + FileProjectPropertiesCount;
            // A value equal to DateTime.MinValue gives an empty label; any other value is
            // formatted with DateTimeExtensions.DISPLAY_FORMAT, with the prefix only off-tablet.
            lblFileProjectModified.Text = (FileProjectModified != DateTime.MinValue ? (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet ? "" : AppResources.lblLastModified) + FileProjectModified.ToString(DateTimeExtensions.DISPLAY_FORMAT) : "");

            if (CellContentType == ContentType.File)
            {
                // Padding of 8 on the left and right separates the labels from the icon and the
                // action button.
                StackLayout slLabels = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(8, 0) };

                // Called before the labels are added, so the icon, when present, is the leftmost
                // child.
                CheckAddImageToLayout(slMain);

                if (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet)
                {
                    // Without this clear, each rebuild would add four more children to the shared
                    // grid.
                    gridItems.Children.Clear();
                    
                    // Each label is wrapped by AddNewGridColumn and placed in row 0, columns 0 to
                    // 3, so the same field lines up across rows.
                    gridItems.Children.Add(AddNewGridColumn(lblFileProjectName), 0, 0);                    
                    gridItems.Children.Add(AddNewGridColumn(lblFileSize), 1, 0);
                    gridItems.Children.Add(AddNewGridColumn(lblFileProjectProperties), 2, 0);
                    gridItems.Children.Add(AddNewGridColumn(lblFileProjectModified), 3, 0);

                    slLabels.Children.Add(gridItems);

                }
                else
                {
                    slLabels.Children.Add(lblFileProjectName);
                    slLabels.Children.Add(lblFileSize);
                    // On phones the properties label is left out when the count is 0 or less; the
                    // tablet grid always shows it, for example as "0".
                    if (FileProjectPropertiesCount > 0)
                    {
                        slLabels.Children.Add(lblFileProjectProperties);
                    }
                    slLabels.Children.Add(lblFileProjectModified);
                }

                slMain.Children.Add(slLabels);

                // Add the action button (in case we need it) to the layout.
                if (addActionButton == true)
                {
                    // Added last, so the button sits at the right end of the row.
                    slMain.Children.Add(imgButton);
                }
            }
            else
            {
                // Same structure as the file branch, with type, status and job quote in place of
                // size, properties count and modified date.
                StackLayout slLabels = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(8, 0) };

                CheckAddImageToLayout(slMain);

                if (ChangeLayoutOnTablets == true && Device.Idiom == TargetIdiom.Tablet)
                {
                    gridItems.Children.Clear();

                    gridItems.Children.Add(AddNewGridColumn(lblFileProjectName), 0, 0);
                    gridItems.Children.Add(AddNewGridColumn(lblProjectType), 1, 0);
                    gridItems.Children.Add(AddNewGridColumn(lblProjectStatus), 2, 0);
                    gridItems.Children.Add(AddNewGridColumn(lblProjectJobQuote), 3, 0);

                    slLabels.Children.Add(gridItems);

                }
                else
                {
                    slLabels.Children.Add(lblFileProjectName);
                    slLabels.Children.Add(lblProjectType);
                    slLabels.Children.Add(lblProjectStatus);
                    slLabels.Children.Add(lblProjectJobQuote);
                }

                slMain.Children.Add(slLabels);

                // Add the action button (in case we need it) to the layout.
                if (addActionButton == true)
                {
                    // addActionButton is computed in LoadActionButtonImage, not here, so it
                    // reflects the content type at the time of the last image load.
                    slMain.Children.Add(imgButton);
                }

            }
 
            // Replacing View discards the previous layout along with its tap recognizer.
            View = slMain;
        }

        /// <summary>
        /// Adds a new item to the Grid for tablets so the labels have all the same position and size.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        View AddNewGridColumn(View view)
        {
            // Zero padding keeps each label's position set only by its grid cell.
            StackLayout slContainer = new StackLayout();
            slContainer.Padding = new Thickness(0, 0, 0, 0);
            slContainer.Children.Add(view);
            return slContainer;
        }

        /// <summary>
        /// Returns the object in the DataObject as a SwQtProjectItem.
        /// </summary>
        /// <returns></returns>
        public SwQtProjectItem GetDataObjectAsProjectItem()
        {
            // Requires the exact runtime type (GetType equality, so subclasses yield null) and a
            // Project cell; otherwise it returns null.
            return DataObject != null && DataObject.GetType() == typeof(SwQtProjectItem) && CellContentType == ContentType.Project ? (SwQtProjectItem)this.DataObject : null;
        }

        /// <summary>
        /// Returns the object in the DataObject as a SwQtFileItem.
        /// </summary>
        /// <returns></returns>
        public SwQtFileItem GetDataObjectAsFileItem()
        {
            // Same checks as GetDataObjectAsProjectItem, but for SwQtFileItem and a File cell.
            return DataObject != null && DataObject.GetType() == typeof(SwQtFileItem) && CellContentType == ContentType.File ? (SwQtFileItem)this.DataObject : null;
        }
        /// <summary>
        /// Verifies if it requires to add the image.
        /// </summary>
        /// <param name="slContent"></param>
        void CheckAddImageToLayout(StackLayout slContent)
        {
            // StartAndExpand aligns the icon to the top of the row.
            imgIcon = new Image() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.StartAndExpand };
            // loads the image for the cell
            if (CellImage != string.Empty && GlobalFunctions.LoadImageFileToImage(imgIcon, CellImage))
            {
                // Added to the layout only when CellImage is non-empty and LoadImageFileToImage
                // returns true.
                imgIcon.Source = GlobalFunctions.LoadImage(CellImage);
                slContent.Children.Add(imgIcon);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Check if this cell is currently loading, do not do anything if it is.
            if(IsLoading == true)
            {
                // Returning here also skips base.OnPropertyChanged, so no change notification is
                // raised while a constructor is filling properties.
                return;
            }
            
            base.OnPropertyChanged(propertyName);

            // Check if a value shown in the layout changed
            if(propertyName == "FileProjectName" || 
               propertyName == "FileSize" || 
               propertyName == "FileProjectModified" ||
               propertyName == "CellContentType" || 
               propertyName == "ChangeLayoutOnTablets")
            {
                // ProjectType, ProjectStatus, ProjectJobQuote, FileProjectPropertiesCount and
                // CellImage are not in this list, so changes to them appear only on the next
                // rebuild.
                UpdateLayout();
            }
            // If the action button type changed, reload its image
            else if (propertyName == "ActionButtonType")
            {
                // Passing true makes LoadActionButtonImage rebuild the layout so the new button
                // image replaces the old one.
                LoadActionButtonImage(true);
            }

        }
    }
}
