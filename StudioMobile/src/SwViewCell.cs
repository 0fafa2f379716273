/*
 * Base cell that builds a padded StackLayout from its bindable properties and puts a caption label
 * in it. The constructor calls the virtual UpdateLayout, so a subclass override runs before the
 * subclass constructor body and can rely only on its field initializers. After construction,
 * changes to LabelText and BackgroundColor reach the existing view at once through
 * OnPropertyChanged. Orientation and the layout options take effect only when a layout is built
 * again by CreateMainLayout.
 */
using System;
using Xamarin.Forms;

namespace StudioMobile
{
    /// <summary>
    /// Base of the app's cells: a caption label in a stack layout, and the properties the cells
    /// share. Used alone it shows just the caption.
    /// </summary>
    public class SwViewCell : ViewCell
    {
        #region Bindable Properties
        /// <summary>
        /// Each default here is what the layout built in the constructor uses, since subclass
        /// values are set only afterwards.
        /// </summary>
        public static BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(SwViewCell), string.Empty);
        public static BindableProperty LabelTextSizeProperty = BindableProperty.Create(nameof(LabelTextSize), typeof(SwLabel.eTextSize), typeof(SwViewCell), SwLabel.eTextSize.Standard);
        public static BindableProperty LabelTextAttributesProperty = BindableProperty.Create(nameof(LabelTextAttributes), typeof(FontAttributes), typeof(SwViewCell), FontAttributes.None);
        /// <summary>
        /// Horizontal by default; SwTextEntryCell's two-argument constructor passes Vertical.
        /// </summary>
        public static BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(SwViewCell), StackOrientation.Horizontal);
        public static BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SwViewCell), Color.Default);
        /// <summary>
        /// The options and orientation are copied into the stack when CreateMainLayout runs, so
        /// changing them later does not alter a layout already built.
        /// </summary>
        public static BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(SwViewCell), LayoutOptions.FillAndExpand);
        public static BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(SwViewCell), LayoutOptions.FillAndExpand);
        public static BindableProperty PropertyNameProperty = BindableProperty.Create(nameof(PropertyName), typeof(string), typeof(SwViewCell), string.Empty);

        public string LabelText { get { return (string)GetValue(LabelTextProperty); } set { SetValue(LabelTextProperty, value); } }
        public SwLabel.eTextSize LabelTextSize { get { return (SwLabel.eTextSize)GetValue(LabelTextSizeProperty); } set { SetValue(LabelTextSizeProperty, value); } }
        public FontAttributes LabelTextAttributes { get { return (FontAttributes)GetValue(LabelTextAttributesProperty); } set { SetValue(LabelTextAttributesProperty, value); } }
        public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
        public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }
        /// <summary>
        /// The name of the data property the cell edits or shows.
        /// </summary>
        public string PropertyName { get { return (string)GetValue(PropertyNameProperty); } set { SetValue(PropertyNameProperty, value); } }
        #endregion

        /// <summary>
        /// True until a subclass's constructor has built its layout; subclasses skip rebuilds
        /// while it is set.
        /// </summary>
        public bool IsLoading { get; set; } = true;

        public EventHandler ItemTapped { get; set; }

        public object DataObject { get; set; }

        protected Command _tapCommand;

        /// <summary>
        /// A field initializer, so the label exists when the constructor's UpdateLayout call uses
        /// it.
        /// </summary>
        protected SwLabel lblLabel = new SwLabel();

        /// <summary>
        /// Builds the layout once, so every cell has a view even when its constructor builds none.
        /// </summary>
        public SwViewCell()
        {
            // A virtual call: for SwTextEntryCell it runs that class's override while LabelText is
            // still empty, which is why that constructor calls UpdateLayout again.
            UpdateLayout();
        }

        protected virtual void InitializeComponents() { }

        protected virtual void UpdateLayout()
        {
            StackLayout layout = CreateMainLayout();
            SetLabelText(LabelText);
            layout.Children.Add(lblLabel);
            View = layout;
        }

        protected StackLayout CreateMainLayout()
        {
            // Reads the current property values, giving every cell 10 units of padding on all
            // sides.
            return new StackLayout
            {
                Orientation = Orientation,
                BackgroundColor = BackgroundColor,
                HorizontalOptions = HorizontalOptions,
                VerticalOptions = VerticalOptions,
                Padding = new Thickness(10)
            };
        }

        protected void SetLabelText(string strText)
        {
            lblLabel.Text = strText;
        }

        public SwLabel GetLabel()
        {
            return lblLabel;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A LabelText change updates the label text in place without rebuilding the layout. A
            // BackgroundColor change is applied to the view only once one has been built.
            if (propertyName == nameof(LabelText))
                SetLabelText(LabelText);
            else if (propertyName == nameof(BackgroundColor) && View != null)
                View.BackgroundColor = BackgroundColor;
        }
    }
}
