/*
 * Shows a caption label and a value label as one cell, either side by side or stacked, and
 * rebuilds its view when a layout-affecting bindable property changes. The constructors set
 * IsLoading around their property assignments so that OnPropertyChanged returns early, then call
 * UpdateLayout once. After that, changes to the text properties only push new text into the
 * labels, while the other listed names trigger a full UpdateLayout. A tap anywhere on the row runs
 * a command that raises ItemTapped with the current ValueText.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StudioMobile
{
    public class SwLabelCell : SwViewCell
    {
        /// <summary>
        /// Property names that make OnPropertyChanged rebuild the whole view rather than only
        /// updating label text.
        /// </summary>
        private static List<string> UpdatePropertiesList = new List<string> { "LabelText", "ValueText", "BackgroundColor", "Orientation", "ValueTextSize", "IsLink", "ExpandText" };
        public static BindableProperty IsLinkProperty = BindableProperty.Create<SwLabelCell, bool>(p => p.IsLink, false);
        /// <summary>
        /// The handler is stored as a bindable property, so it can be set through bindings; the tap
        /// command reads it at tap time.
        /// </summary>
        public static BindableProperty ItemTappedProperty = BindableProperty.Create<SwLabelCell, ItemTapEventHandler>(p => p.ItemTapped, null);
        /// <summary>
        /// The enum is turned into a point size by SwLabel.ReturnFontSizeFromEnum during
        /// UpdateLayout.
        /// </summary>
        public static BindableProperty ValueTextSizeProperty = BindableProperty.Create<SwLabelCell, SwLabel.eTextSize>(p => p.ValueTextSize, SwLabel.eTextSize.Standard);
        public static BindableProperty ValueTextAttributesProperty = BindableProperty.Create<SwLabelCell, FontAttributes>(p => p.ValueTextAttributes, FontAttributes.None);
        public static BindableProperty ValueTextProperty = BindableProperty.Create<SwLabelCell, string>(p => p.ValueText, string.Empty);
        public static BindableProperty ExpandTextProperty = BindableProperty.Create<SwLabelCell, bool>(p => p.ExpandText, false);

        public bool IsLink
        {
            set { SetValue(IsLinkProperty, value); }
            get { return (bool)GetValue(IsLinkProperty); }
        }
        public delegate void ItemTapEventHandler(object sender, ItemTappedEventArgs e);
        public ItemTapEventHandler ItemTapped
        {
            set { SetValue(ItemTappedProperty, value); }
            get { return (ItemTapEventHandler)GetValue(ItemTappedProperty); }
        }
        public string ValueText
        {
            set { SetValue(ValueTextProperty, value); }
            get { return (string)GetValue(ValueTextProperty); }
        }
        public SwLabel.eTextSize ValueTextSize
        {
            set { SetValue(ValueTextSizeProperty, value); }
            get { return (SwLabel.eTextSize)GetValue(ValueTextSizeProperty); }
        }
        public FontAttributes ValueTextAttributes
        {
            set { SetValue(ValueTextAttributesProperty, value); }
            get { return (FontAttributes)GetValue(ValueTextAttributesProperty); }
        }
        public bool ExpandText
        {
            set { SetValue(ExpandTextProperty, value); }
            get { return (bool)GetValue(ExpandTextProperty); }
        }
        private StackLayout layout = new StackLayout();
        private SwLabel lblValue = new SwLabel();
        public SwLabelCell()
        {
            // Property defaults apply here, so the view is built once with default text and sizes.
            InitializeComponents();
            UpdateLayout();
        }

        public SwLabelCell(string strLabelText, string strValueText)
        {
            // While IsLoading is true, OnPropertyChanged returns at once, so the assignments below
            // do not each rebuild the view; it is cleared before the single UpdateLayout.
            IsLoading = true;
            InitializeComponents();
            LabelText = strLabelText;
            ValueText = strValueText;
            IsLoading = false;

            UpdateLayout();
        }
        public SwLabelCell(string strLabelText, string strValueText, SwLabel.eTextSize eLabelSize)
        {
            IsLoading = true;
            InitializeComponents();
            LabelText = strLabelText;
            LabelTextSize = eLabelSize;
            ValueText = strValueText;
            // This overload uses the same size for both labels.
            ValueTextSize = eLabelSize;
            IsLoading = false;

            UpdateLayout();
        }
        public SwLabelCell(string strLabelText, string strValueText, SwLabel.eTextSize eLabelSize, SwLabel.eTextSize eValueSize)
        {
            IsLoading = true;
            InitializeComponents();
            LabelText = strLabelText;
            LabelTextSize = eLabelSize;
            ValueText = strValueText;
            ValueTextSize = eValueSize;
            IsLoading = false;

            UpdateLayout();
        }
        protected override void InitializeComponents()
        {
            base.InitializeComponents();
            // The command must exist before UpdateLayout, which attaches it to the tap recognizer.
            // With no handler set, a tap does nothing.
            _tapCommand = new Command((parms) =>
            {
                if (ItemTapped != null)
                    ItemTapped(this, new ItemTappedEventArgs(this, ValueText));
            });
        }

        /// <summary>
        /// Reapplies fonts, colours, alignment and margins from the current property values, then
        /// builds a new layout and replaces View.
        /// </summary>
        protected override void UpdateLayout()
        {
            lblLabel.TextColor = Color.Black;
            // On iOS both labels always fill vertically; elsewhere only when ExpandText is true.
            // The orientation branch below then sets VerticalOptions again.
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                lblValue.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            else
            {
                if (ExpandText)
                    lblLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                if (ExpandText)
                    lblValue.VerticalOptions = LayoutOptions.FillAndExpand;
            }

            lblLabel.FontSize = SwLabel.ReturnFontSizeFromEnum(LabelTextSize);
            lblLabel.FontAttributes = LabelTextAttributes;
            lblValue.FontSize = SwLabel.ReturnFontSizeFromEnum(ValueTextSize);
            lblValue.FontAttributes = ValueTextAttributes;
            lblLabel.VerticalTextAlignment = TextAlignment.Center;
            lblValue.VerticalTextAlignment = TextAlignment.Center;

            // Link values are drawn blue; plain values are black.
            lblValue.TextColor = IsLink ? Color.Blue : Color.Black;

            lblLabel.HorizontalOptions = LayoutOptions.Fill;

            // Horizontal puts the label at the start and the value at the end, with a 10-unit gap
            // right of the label. Vertical puts the label on top and indents the value 10 units
            // from the left.
            if(Orientation == StackOrientation.Horizontal)
            {
                lblLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                lblLabel.VerticalOptions = LayoutOptions.Center;
                lblValue.HorizontalOptions = LayoutOptions.EndAndExpand;
                lblValue.VerticalOptions = LayoutOptions.FillAndExpand;
                lblLabel.Margin = new Thickness(0, 0, 10, 0);
                lblValue.Margin = new Thickness(0);
            }
            else 
            {
                lblLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                lblLabel.VerticalOptions = LayoutOptions.Start;
                lblValue.HorizontalOptions = LayoutOptions.FillAndExpand;
                lblValue.VerticalOptions = LayoutOptions.FillAndExpand;
                lblLabel.Margin = new Thickness(0);
                lblValue.Margin = new Thickness(10, 0, 0, 0);

            }

            // Turns the two-character sequence backslash-n into a real line break. For example,
            // the text Line1\nLine2 shows on two lines. A null text stays null.
            SetLabelText(LabelText?.Replace(@"\n", System.Environment.NewLine));
            SetValueText(ValueText?.Replace(@"\n", System.Environment.NewLine));

            // Each call gets a new layout, so the old one and its tap recognizer are dropped when
            // View is replaced.
            layout =  CreateMainLayout();

            layout.Orientation = Orientation;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.MinimumHeightRequest = 45;
            layout.Spacing = 0;
			layout.Padding = new Thickness(8, 2);

            // The whole row, padding included, responds to taps.
            layout.GestureRecognizers.Add(new TapGestureRecognizer { Command = _tapCommand });
            layout.Children.Add(lblLabel);
            layout.Children.Add(lblValue);

            this.View = layout;
            
        }

        /// <summary>
        /// Callers can change the value label directly, but the next UpdateLayout overwrites its
        /// font, colour, options and text.
        /// </summary>
        public Label GetValueLabel()
        {
            return lblValue;
        }


        private void SetValueText(string strNewText)
        {
            lblValue.Text = strNewText;
        }

        /// <summary>
        /// Nothing runs while IsLoading is set, not even the base notification.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (IsLoading)
                return;

            base.OnPropertyChanged(propertyName);

            if (propertyName == null)
                return;
            // Text changes are written as given, without the newline conversion that UpdateLayout
            // applies.
            if(propertyName == "LabelText")
            {
                SetLabelText(LabelText);
            }
            else if(propertyName == "ValueText")
            {
                SetValueText(ValueText);
            }
            else if (UpdatePropertiesList.IndexOf(propertyName) >= 0)
            {
                UpdateLayout();
            }
        }
    }
}
