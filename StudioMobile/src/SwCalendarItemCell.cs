/*
 * Renders one calendar entry as a tappable cell. UpdateLayout builds a horizontal row: optional
 * preAdditions, then a shadowed frame with one label per visible text line of CalendarItem, then
 * optional postAdditions, and assigns the row to View. A tap on the row runs the command created
 * in InitializeComponents, which passes the cell and its CalendarItem to the ItemTapped handler.
 * Constructors build the components first, then the layout, then clear IsLoading.
 * OnPropertyChanged ignores changes while IsLoading is set; after that, a change to any listed
 * property rebuilds the whole row.
 */
using Xamarin.Forms;
using StudioMobile.Helpers;
using StudioMobile.ViewModels;
using System.Collections.Generic;

namespace StudioMobile
{
	public class SwCalendarItemCell : SwViewCell
	{		
		/// <summary>
		/// Tap handler held as a bindable property so a binding can set it; when it is null, taps
		/// do nothing.
		/// </summary>
		public static BindableProperty ItemTappedProperty =  BindableProperty.Create ("ItemTapped", typeof(ItemTapEventHandler), typeof(SwCalendarItemCell), default(ItemTapEventHandler), BindingMode.TwoWay);
		/// <summary>
		/// Item whose colour and text lines the frame shows; when it is null, the row holds only
		/// the pre and post additions.
		/// </summary>
		public static BindableProperty CalendarItemProperty = BindableProperty.Create("CalendarItem", typeof(ItemViewModel), typeof(SwCalendarItemCell), default (ItemViewModel), BindingMode.TwoWay);
		public delegate void ItemTapEventHandler(object sender, ItemTappedEventArgs e);
		public ItemViewModel CalendarItem {
			get {
				return (ItemViewModel)GetValue(CalendarItemProperty);
			}
			set {
				SetValue(CalendarItemProperty, value);
			}
		}
		public ItemTapEventHandler ItemTapped {
			get {
				return (ItemTapEventHandler)GetValue(ItemTappedProperty);
			}
			set {
				SetValue(ItemTappedProperty, value);
			}
		}

		protected List<View> preAdditions;
		protected List<View> postAdditions;

		private StackLayout mainLayout = new StackLayout();
		/// <summary>
		/// Width requested for the item frame; zero or below, including the default -1, leaves the
		/// frame width to the layout.
		/// </summary>
		private double requestedWidth = -1;

		public SwCalendarItemCell()
		{			
			InitializeComponents();
			UpdateLayout();
			IsLoading = false;
		}

		/// <summary>
		/// CalendarItem is assigned before the first UpdateLayout so that build already shows it;
		/// if IsLoading is clear at that point, the assignment also triggers a rebuild through
		/// OnPropertyChanged.
		/// </summary>
		public SwCalendarItemCell(ItemViewModel calendarItem, double requestedWidth = -1)
		{			
			InitializeComponents();
			this.requestedWidth = requestedWidth;
			this.CalendarItem = calendarItem;
			UpdateLayout();
			IsLoading = false;
		}


		protected override void InitializeComponents()
		{
			base.InitializeComponents();
			// The lambda reads ItemTapped and CalendarItem when the tap happens, not when the
			// command is created, so later changes to either are used.
			_tapCommand = new Command(() => {
				if(ItemTapped != null)
					ItemTapped(this, new ItemTappedEventArgs(this,CalendarItem));
			});
		}

		protected override void UpdateLayout()
		{
			var layout = CreateMainLayout();
			layout.Orientation = StackOrientation.Horizontal;
			layout.HorizontalOptions = LayoutOptions.FillAndExpand;
			layout.VerticalOptions = LayoutOptions.FillAndExpand;

			layout.GestureRecognizers.Add(new TapGestureRecognizer(){Command = _tapCommand});

			// Caller-supplied views are placed around the item, giving the child order
			// preAdditions, frame, postAdditions.
			if(preAdditions != null)
				foreach(var element in preAdditions)
					layout.Children.Add(element);

			if(CalendarItem != null)
			{
				// A null BackgroundColor string falls back to white; a non-null one is parsed as
				// hex, e.g. "#FF0000" gives red.
				var lblFrame = new Frame{
					BackgroundColor = CalendarItem.BackgroundColor != null ? Color.FromHex(CalendarItem.BackgroundColor) : Color.White,
					Padding = new Thickness(2,0),					 				 
					HasShadow = true,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Fill
				};

				if (requestedWidth > 0)
					lblFrame.WidthRequest = requestedWidth;

				var lblStack = new StackLayout{					
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				lblFrame.Content = lblStack;

				if(CalendarItem.TextLines.Count > 0)
				{
					var lblLines = new StackLayout{						
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						Padding = new Thickness(8,0)
					};

					foreach(var line in CalendarItem.TextLines)
					{
						if(line.Text != string.Empty)
						{
							// This is the same as ShowItemUser || !IsUserLine: with ShowItemUser
							// false, user lines are skipped and other lines kept; lines with empty
							// text were already dropped above.
							if(CalendarItem.ShowItemUser || (!CalendarItem.ShowItemUser && !line.IsUserLine))
							{								
								var lbl = new SwLabel { HorizontalOptions = LayoutOptions.StartAndExpand};								
								lbl.Text = line.Text;
								// An empty FontFamily keeps the label's default font rather than
								// assigning an empty family.
								if (line.LineProperties.FontFamily != "")
									lbl.FontFamily = line.LineProperties.FontFamily;										
								lbl.FontAttributes = line.LineProperties.FontAttributes;
								lbl.FontSize = line.LineProperties.FontSize;
								lblLines.Children.Add(lbl);
							}				
						}
					}					
					lblStack.Children.Add(lblLines);
				}
				layout.Children.Add(lblFrame);
			}

			if(postAdditions != null)
				foreach(var element in postAdditions)
					layout.Children.Add(element);			

			View = layout;
		}

		void SetLabelProperties(Label lbl, LineProperties props)
		{
			if (props.FontFamily != "")
				lbl.FontFamily = props.FontFamily;
			lbl.FontSize = props.FontSize;
			lbl.FontAttributes = props.FontAttributes;
		}

		/// <summary>
		/// Returns before the base call while IsLoading is set, so no PropertyChanged is raised
		/// then. Once IsLoading is clear, any name below, including Height, rebuilds the row from
		/// scratch.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			if(IsLoading) { return; }
			base.OnPropertyChanged(propertyName);
			if(propertyName == null)
				return;

			if((propertyName == "CalendarItem")
				|| (propertyName == "TextLines")
				|| (propertyName == "TextLine1")
				|| (propertyName == "TextLine2")
				|| (propertyName == "TextLine3")
				|| (propertyName == "TextLine4")
				|| (propertyName == "CellImage")
				|| (propertyName == "CellImageSource")
				|| (propertyName == "Height")
			)
				UpdateLayout();
		}



	}
}
