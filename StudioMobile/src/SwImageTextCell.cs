using System;
using System.Collections.Generic;
using Xamarin.Forms;
using StudioMobile.Helpers;


namespace StudioMobile
{
    /// <summary>
    /// Cellular Element that has a Image and up to 4 Text lines
    /// </summary>
    public class SwImageTextCell:SwViewCell
    {
        /// <summary>
        /// Views added before the image and text lines
        /// </summary>
        protected List<View> preAdditions;
        /// <summary>
        /// Views added after the image and text lines
        /// </summary>
        protected List<View> postAdditions;

        /// <summary>
        /// Replaced wholesale on every rebuild: UpdateLayout builds a new layout through
        /// CreateMainLayout and assigns it to View, so nothing added to this field's children
        /// survives a rebuild.
        /// </summary>
        private StackLayout mainLayout = new StackLayout();

        #region Constructors
        public SwImageTextCell()
        {
            // InitializeComponents has to run before UpdateLayout, because UpdateLayout wires
            // _tapCommand into the tap recognizer and a null command would leave the
            // cell untappable.
            InitializeComponents();
            UpdateLayout();
            // IsLoading is cleared only after the first layout, so property changes made during
            // construction do not each trigger a full rebuild through OnPropertyChanged.
            this.IsLoading = false;
        }

        public SwImageTextCell(string strCellImage)
        {
            // CellImage is set before UpdateLayout while IsLoading still suppresses rebuilds, so
            // the image appears in the single layout built here rather than causing an extra one.
            InitializeComponents();
            this.CellImage = strCellImage;
            UpdateLayout();
            this.IsLoading = false;
        }



        #endregion
       
        #region BindableProperties

        /// <summary>
        /// # of text lines
        /// </summary>
        public static BindableProperty TextLinesProperty = BindableProperty.Create("TextLines",
        typeof(int),typeof(SwImageTextCell),0);
        /// <summary>
        /// The number of lines to display - limited to
        /// (0-4 lines )
        /// </summary>
        /// <value>The text lines.</value>
        public int TextLines
        {
            get { return (int)GetValue(SwImageTextCell.TextLinesProperty); }
            set
            {
                // Values outside 0 to 4 are dropped silently and the previous value is kept, so
                // setting 5 leaves TextLines unchanged instead of throwing. Bindings that go
                // through TextLinesProperty directly skip this check.
                if (value >= 0 && value <= 4)
                {
                    SetValue(SwImageTextCell.TextLinesProperty, value);
                }
            }
            
        }

        /// <summary>
        /// First Line of Text
        /// </summary>
        public static BindableProperty TextLine1Property = BindableProperty.Create("TextLine1",
        typeof(string),typeof(SwImageTextCell),string.Empty);
        /// <summary>
        /// First Line of Text
        /// </summary>
        /// <value>The top line.</value>
        public string TextLine1
        {
            get { return (string)GetValue(SwImageTextCell.TextLine1Property); }
            set {
                SetValue(SwImageTextCell.TextLine1Property, value);
            }

        }

        /// <summary>
        /// Second Line of Text
        /// </summary>
        public static BindableProperty TextLine2Property = BindableProperty.Create("TextLine2",
        typeof(string), typeof(SwImageTextCell), string.Empty);
        /// <summary>
        /// Second Line of Text
        /// </summary>
        /// <value>The second line.</value>
        public string TextLine2
        {
            get { return (string)GetValue(SwImageTextCell.TextLine2Property); }
            set
            {
                SetValue(SwImageTextCell.TextLine2Property, value);
            }

        }

        /// <summary>
        /// Third Line of Text
        /// </summary>
        public static BindableProperty TextLine3Property = BindableProperty.Create("TextLine3",
        typeof(string), typeof(SwImageTextCell), string.Empty);
        /// <summary>
        /// Third Line of Text
        /// </summary>
        /// <value>The third line.</value>
        public string TextLine3
        {
            get { return (string)GetValue(SwImageTextCell.TextLine3Property); }
            set
            {
                SetValue(SwImageTextCell.TextLine3Property, value);
            }

        }

        /// <summary>
        /// Fourth Line of Text
        /// </summary>
        public static BindableProperty TextLine4Property = BindableProperty.Create("TextLine4",
        typeof(string), typeof(SwImageTextCell), string.Empty);
        /// <summary>
        /// Fourth Line of Text
        /// </summary>
        /// <value>The fourth line.</value>
        public string TextLine4
        {
            get { return (string)GetValue(SwImageTextCell.TextLine4Property); }
            set
            {
                SetValue(SwImageTextCell.TextLine4Property, value);
            }

        }

       
        /// <summary>
        /// Properties for first text line
        /// </summary>
        public static BindableProperty TextLine1PropertiesProperty = BindableProperty.Create("TextLine1Properties",
        typeof(LineProperties), typeof(SwImageTextCell), null);
        /// <summary>
        /// First text line properties
        /// </summary>
        /// <value>The top line properties.</value>
        public LineProperties TextLine1Properties
        {
            get { return (LineProperties)GetValue(SwImageTextCell.TextLine1PropertiesProperty); }
            set
            {
                SetValue(SwImageTextCell.TextLine1PropertiesProperty, value);
            }

        }

        /// <summary>
        /// Second text line properties
        /// </summary>
        public static BindableProperty TextLine2PropertiesProperty = BindableProperty.Create("TextLine2Properties",
        typeof(LineProperties), typeof(SwImageTextCell), null);
        /// <summary>
        /// Second text line properties
        /// </summary>
        /// <value>The second line properties.</value>
        public LineProperties TextLine2Properties
        {
            get { return (LineProperties)GetValue(SwImageTextCell.TextLine2PropertiesProperty); }
            set
            {
                SetValue(SwImageTextCell.TextLine2PropertiesProperty, value);
            }

        }

        /// <summary>
        /// Third text line properties
        /// </summary>
        public static BindableProperty TextLine3PropertiesProperty = BindableProperty.Create("TextLine3Properties",
        typeof(LineProperties), typeof(SwImageTextCell), null);
        /// <summary>
        /// Third text line properties
        /// </summary>
        /// <value>The third line properties.</value>
        public LineProperties TextLine3Properties
        {
            get { return (LineProperties)GetValue(SwImageTextCell.TextLine3PropertiesProperty); }
            set
            {
                SetValue(SwImageTextCell.TextLine3PropertiesProperty, value);
            }

        }

        /// <summary>
        /// Fourth text line properties
        /// </summary>
        public static BindableProperty TextLine4PropertiesProperty = BindableProperty.Create("TextLine4Properties",
        typeof(LineProperties), typeof(SwImageTextCell), null);
        /// <summary>
        /// Fourth text line properties
        /// </summary>
        /// <value>The fourth line properties.</value>
        public LineProperties TextLine4Properties
        {
            get { return (LineProperties)GetValue(SwImageTextCell.TextLine4PropertiesProperty); }
            set
            {
                SetValue(SwImageTextCell.TextLine4PropertiesProperty, value);
            }

        }

        /// <summary>
        /// Cell Image
        /// </summary>
        public static BindableProperty CellImageProperty = BindableProperty.Create("CellImage",
        typeof(string),typeof(SwImageTextCell),string.Empty);
        /// <summary>
        /// Sets the cell image for the icon
        /// </summary>
        /// <value>The cell image.</value>
        public string CellImage
        {
            get { return (string)GetValue(SwImageTextCell.CellImageProperty); }
            set {
                SetValue(SwImageTextCell.CellImageProperty, value);
            }

        }

        /// <summary>
        /// Cell Image scale for the icon
        /// </summary>
        public static BindableProperty CellImageScaleProperty = BindableProperty.Create("CellImageScale",
        typeof(double), typeof(SwImageTextCell), (double)1);
        /// <summary>
        /// Sets the cell image scale for the icon
        /// </summary>
        /// <value>The cell image scale.</value>
        public double CellImageScale
        {
            get { return (double)GetValue(SwImageTextCell.CellImageScaleProperty); }
            set
            {
                SetValue(SwImageTextCell.CellImageScaleProperty, value);
            }

        }


        /// <summary>
        /// Cell Image source - used when not a static image 
        /// i.e. run time generated (Xamarin.Forms.View related)
        /// </summary>
        public static BindableProperty CellImageSourceProperty = BindableProperty.Create("CellImageSource",
        typeof(ImageSource), typeof(SwImageTextCell), null);
        /// <summary>
        /// Sets the cell image source for the icon
        /// </summary>
        /// <value>The cell image - source</value>
        public ImageSource CellImageSource
        {
            get { return (ImageSource)GetValue(SwImageTextCell.CellImageSourceProperty); }
            set
            {
                SetValue(SwImageTextCell.CellImageSourceProperty, value);
            }

        }

        /// <summary>
        /// Sets Height Explicitly for the cell
        /// </summary>
        public static BindableProperty HeightRequestedProperty = BindableProperty.Create("HeightRequested",
        typeof(int), typeof(SwImageTextCell), -1);
        /// <summary>
        /// Sets the height explicity vs. the default
        /// </summary>
        /// <value>The height requested.</value>
        public int HeightRequested
        {
            get { return (int)GetValue(SwImageTextCell.HeightRequestedProperty); }
            set
            {
                SetValue(SwImageTextCell.HeightRequestedProperty, value);

            }

        }



        #endregion
        //Protected to be overridden in virtual class
        #region Methods


        protected override void InitializeComponents()
        {
            base.InitializeComponents();
            // The command reads ItemTapped when it runs, not when it is created, so handlers
            // attached after construction still fire. With no subscribers a tap does nothing.
            _tapCommand = new Command(() =>{
                if(this.ItemTapped!=null)
                {
                    this.ItemTapped(this,new EventArgs());
                }
            });

        }

        /// <summary>
        /// Updates the base layout.
        /// This method is used to cascade assignments of the layout.
        /// When it is overriden, make sure to override the return type as well.
        /// (Example is with ButtonTextcell, but same applies)        
        /// </summary>
        protected override void UpdateLayout()
        {
            var stkLayout = CreateMainLayout();

            stkLayout.Orientation = StackOrientation.Horizontal;
            stkLayout.HorizontalOptions = LayoutOptions.Fill;
            stkLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            // A new recognizer is added to each freshly built layout, so handlers are not stacked
            // across rebuilds.
            stkLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = _tapCommand });

            // Order of children is fixed: preAdditions, image, text column, postAdditions.
            // Subclasses fill preAdditions and postAdditions to place views around the standard
            // content.
            if (preAdditions != null)
            {
                foreach (var item in preAdditions)
                {
                    stkLayout.Children.Add(item);
                }
            }

            //Image Add
            Image img = new Image {
                HorizontalOptions=LayoutOptions.Start,
                VerticalOptions= LayoutOptions.CenterAndExpand
            };
            
            // A non-empty CellImage takes precedence; CellImageSource is used only when CellImage
            // is exactly empty. A null CellImage is not equal to string.Empty, so it takes this
            // branch and is passed to LoadImage.
            if (CellImage != string.Empty)
            {
                // The image is added to the layout only if loading succeeds; on failure the error
                // is logged and the cell is built without an icon rather than failing.
                try
                {
                    img.Source = GlobalFunctions.LoadImage(this.CellImage);
                    // ScaleTo animates over 250 ms, so the icon grows to the platform scale factor
                    // times CellImageScale after the cell appears.
                    img.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages() * CellImageScale, 250);
                    // Margins of 5 on the left and 15 on the right separate the icon from the cell
                    // edge and from the text column.
                    img.Margin = new Thickness(5, 0, 15, 0);
                    stkLayout.Children.Add(img);

                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogError("SwImageTextCell.UpdateLayoutCellImage", ex, "");
                }

            }
            else if (this.CellImageSource != null)
            {
                try
                {
                    img.Source = this.CellImageSource;
                    img.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages() * CellImageScale, 250);
                    img.Margin = new Thickness(5, 0, 15, 0);
                    stkLayout.Children.Add(img);

                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogError("SwImageTextCell.UpdateLayoutCellImageSource", ex, "");
                }

            }
            
                  //Labels Add
            if (TextLines > 0)
            {
                var textLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(8, 0)
                };

                // Lines are numbered from 1, so TextLines = 2 shows TextLine1 and TextLine2 only.
                // Values of lines above TextLines are kept but not shown.
                for (int i = 1; i <= TextLines; i++)
                {
                    
                    var lbl= new SwLabel {
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    };
                    //Check Properties
                    if (i == 1 && TextLine1Properties != null)
                    {
                        SetLabelProperties(lbl,TextLine1Properties);
                    }
                    else if (i == 2 && TextLine2Properties != null)
                    {
                        SetLabelProperties(lbl, TextLine2Properties);
                    }
                    else if (i == 3 && TextLine3Properties != null)
                    {
                        SetLabelProperties(lbl, TextLine3Properties);
                    }
                    else if (i == 4 && TextLine4Properties != null)
                    {
                        SetLabelProperties(lbl, TextLine4Properties);
                    }
                    else
                    {
                        // A line whose properties are null gets size 14 with a null family and
                        // default attributes, which overrides the system font that SwLabel set in
                        // its constructor.
                        SetLabelProperties(lbl, new LineProperties { FontSize = 14 });

                    }
                    //SetProps
                    if (i == 1)
                    {
                        lbl.Text = TextLine1;

                    }
                    else if (i == 2)
                    {
                        lbl.Text = TextLine2;
                    }
                    else if (i == 3)
                    {
                        lbl.Text = TextLine3;
                    }
                    else
                    {
                        // The else branch covers i == 4 only, because the loop never goes past 4
                        // while TextLines stays within the setter's range.
                        lbl.Text = TextLine4;
                    }
                    textLayout.Children.Add(lbl);

                }
                stkLayout.Children.Add(textLayout);

            }
            //Do any others that were requested
            if (postAdditions != null)
            {
                foreach (var item in postAdditions)
                {
                    stkLayout.Children.Add(item);
                }
            }

            // Zero and negative values, including the default -1, fall back to a fixed height of
            // 75.
            if (this.HeightRequested > 0)
            {
                this.Height = this.HeightRequested;
            }
            else
            {
                this.Height = 75;
            }
            
            this.View = stkLayout;


        }

        /// <summary>
        /// Sets the label properties.
        /// </summary>
        /// <param name="lbl">Lbl.</param>
        /// <param name="props">Properties.</param>
        protected void SetLabelProperties(SwLabel lbl,LineProperties props)
        {
            // All three fields are copied as given, so a null FontFamily or a FontSize of 0 in
            // props replaces the value the label already had. FontColor is not applied.
            lbl.FontFamily = props.FontFamily;
            lbl.FontSize = props.FontSize;
            lbl.FontAttributes = props.FontAttributes;
        }


        #region Property Lifecycle

        /// <summary>
        /// Captures property changes to the object
        /// Different from the BindableProperty changing,
        /// these are set as explicit properties on the item
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Rebuilds are skipped until the constructor finishes, and a null name cannot be
            // matched against any of the watched properties.
            if (IsLoading) return;
            if (propertyName == null) return;
            //List ALL properties here that you want to trigger a needs to rebuild event
            if (propertyName.Contains("TextLine")
                || propertyName == "CellImage"
                || propertyName=="CellImageSource"
                || propertyName=="HeightRequested")
            {
                // Each matching change builds a new layout from scratch. Setting several lines in
                // a row therefore rebuilds once per property.
                UpdateLayout();
            }
            
            


        }







        #endregion

        #endregion
    }
}
