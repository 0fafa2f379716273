/*
 * Defines a tappable calendar header row: a white, centered label inside a blue frame. A tap
 * raises the bindable ItemTapped handler with the date string given at construction. The
 * constructor creates the tap command before building the layout, because UpdateLayout attaches
 * _tapCommand to the layout's tap recognizer.
 */
using Xamarin.Forms;
using EvdaVia.DynamicObjects;
using EvdaVia.MobileWebService;
using StudioMobile.Helpers;
using StudioMobile.MobileService;
using StudioMobile.Models;

namespace StudioMobile
{
	public class SwCalendarHeaderCell : SwViewCell
	{
		public SwLabel HeaderLabel = new SwLabel();
        #region Attributes
        private string HeaderText = string.Empty;
        private string ParamDate = string.Empty;
        #endregion

        public delegate void CalendarHeaderTappedEventHandler(object sender, ItemTappedEventArgs e);

        #region Data Bindable Properties
        public CalendarHeaderTappedEventHandler ItemTapped
        {
            get { return (CalendarHeaderTappedEventHandler)GetValue(ItemTappedProperty); }
            set { SetValue(ItemTappedProperty, value); }
        }

        /// <summary>
        /// Because this is a bindable property, the handler can be set or bound after construction;
        /// while it is null, taps do nothing.
        /// </summary>
        public static BindableProperty ItemTappedProperty =
            BindableProperty.Create("ItemTapped", typeof(CalendarHeaderTappedEventHandler),
                                     typeof(SwCalendarHeaderCell), null, BindingMode.OneWay, null, null);
        #endregion
 
		/// <summary>
		/// The order matters: InitializeComponents creates _tapCommand, UpdateLayout then attaches
		/// it, and IsLoading is cleared last.
		/// </summary>
		public SwCalendarHeaderCell (string text, string parameterDate)
		{
            InitializeComponents();

			HeaderLabel.Text = text;
            ParamDate = parameterDate;

            UpdateLayout();

            IsLoading = false;
        }

        protected override void InitializeComponents()
        {
            base.InitializeComponents();
            // The handler is read at tap time, so one assigned after construction still receives
            // taps; the arguments carry this cell and ParamDate.
            _tapCommand = new Command(delegate () {
                if (ItemTapped != null)
                {
                    ItemTapped(this, new ItemTappedEventArgs(this, ParamDate));
                }
            });
        }

        /// <summary>
        /// Each call builds a new layout around HeaderLabel and replaces View with it.
        /// </summary>
        protected override void UpdateLayout()
        {
            var layout = CreateMainLayout();
            layout.GestureRecognizers.Add(new TapGestureRecognizer { Command = _tapCommand });
            HeaderLabel.FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium);
            HeaderLabel.TextColor = Color.White;
            HeaderLabel.HorizontalTextAlignment = TextAlignment.Center;
            HeaderLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.VerticalOptions = LayoutOptions.StartAndExpand;

            // A 2-unit padding leaves a thin band of the frame's colour around the label.
            var frame = new Frame { BackgroundColor = Color.FromHex("#5D7597"), HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(2) };
            var subLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Orientation = StackOrientation.Horizontal };
            subLayout.Children.Add(HeaderLabel);
            frame.Content = subLayout;
            layout.Children.Add(frame);
            View = layout;
		}
	}
}
