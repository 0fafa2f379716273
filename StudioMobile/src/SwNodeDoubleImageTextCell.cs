/*
 * Shows a tree-node row in one horizontal, tappable layout between preAdditions and postAdditions.
 * The row holds a node indicator image when HasChildNodes is set, then the cell image, then up to
 * four text labels. Each image comes from its name string when that is non-empty, otherwise from
 * its ImageSource; a load failure is logged and that image is left out. UpdateLayout rebuilds the
 * whole row, and clearing IsLoading after the first build lets later changes to the listed
 * properties trigger rebuilds. OnAppearing reapplies CellImageScale to every image in the nested
 * stack layouts.
 */
using System;
using Xamarin.Forms;
using StudioMobile.Helpers;

namespace StudioMobile
{
	public class SwNodeDoubleImageTextCell : SwImageTextCell
	{
		/// <summary>
		/// Controls the node indicator image and the wider image margin. It is not among the names
		/// that trigger a rebuild in OnPropertyChanged, so changing it alone leaves the row as
		/// built.
		/// </summary>
		public static BindableProperty HasChildNodesProperty = BindableProperty.Create("HasChildNodes", typeof(bool), typeof(SwNodeDoubleImageTextCell), default(bool), BindingMode.TwoWay);
		/// <summary>
		/// Name of the node indicator image; the empty default means NodesCellImageSource is used
		/// instead.
		/// </summary>
		public static BindableProperty NodesCellImageProperty = BindableProperty.Create("NodesCellImage", typeof(string), typeof(SwNodeDoubleImageTextCell), string.Empty, BindingMode.TwoWay);
		public static BindableProperty NodesCellImageSourceProperty = BindableProperty.Create("NodesCellImageSource", typeof(ImageSource), typeof(SwNodeDoubleImageTextCell), default(ImageSource), BindingMode.TwoWay);

		public bool HasChildNodes {
			get {
				return (bool)GetValue(HasChildNodesProperty);
			}
			set {
				SetValue(HasChildNodesProperty, value);
			}
		}
		public string NodesCellImage {
			get {
				return (string)GetValue(NodesCellImageProperty);
			}
			set {
				SetValue(NodesCellImageProperty, value);
			}
		}
		public ImageSource NodesCellImageSource {
			get {
				return (ImageSource)GetValue(NodesCellImageSourceProperty);
			}
			set {
				SetValue(NodesCellImageSourceProperty, value);
			}
		}

		private StackLayout mainLayout = new StackLayout();

		public SwNodeDoubleImageTextCell()
		{
			InitializeComponents();
			UpdateLayout();
			IsLoading = false;
		}

		protected override void UpdateLayout()
		{
			var layout = CreateMainLayout();
			layout.Orientation = StackOrientation.Horizontal;
			layout.HorizontalOptions = LayoutOptions.Fill;
			layout.VerticalOptions = LayoutOptions.FillAndExpand;

			// The scale is recomputed on each rebuild and kept in CellImageScale so OnAppearing
			// can apply it again.
			CellImageScale = GlobalFunctions.ReturnScaleFactorForImages();

			layout.GestureRecognizers.Add(new TapGestureRecognizer(){Command = _tapCommand});

			if(preAdditions != null)
				foreach(var element in preAdditions)
					layout.Children.Add(element);

			// Records whether the indicator was actually added, so the cell image margin can
			// account for its absence.
			var NodeShown = false;
			var NodesImageDisplay = new Image { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand };

			if(HasChildNodes)
			{
				if(NodesCellImage != string.Empty)
				{
					try{
						NodesImageDisplay.Source = GlobalFunctions.LoadImage(NodesCellImage);
						NodesImageDisplay.Margin = new Thickness(0,0,3,0);
						NodeShown = true;
						// ScaleTo animates the scale and is not awaited, so the layout build does
						// not wait for it.
						NodesImageDisplay.ScaleTo(CellImageScale);
						layout.Children.Add(NodesImageDisplay);
					} catch(Exception exf ){
						GlobalFunctions.LogError("SwDoubleImageTextCell.UpdateLayoutCellImage",exf,"");
					}
				}
				else if(NodesCellImageSource != null)
				{
					try{
						NodesImageDisplay.Source = NodesCellImageSource;
						NodesImageDisplay.Margin = new Thickness(0,0,3,0);
						NodesImageDisplay.ScaleTo(CellImageScale);
						NodeShown = true;
						layout.Children.Add(NodesImageDisplay);
					} catch(Exception exf ){
						GlobalFunctions.LogError("SwDoubleImageTextCell.UpdateLayoutCellImageSource",exf,"");
					}
				}
			}

			var imgDisplay = new Image { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand };
			if(CellImage != string.Empty)
			{
				try{
					imgDisplay.Source = GlobalFunctions.LoadImage(CellImage);
					// A node row whose indicator was not added gets a left margin of 20 instead of
					// 13. For example, HasChildNodes true with both indicator sources empty gives
					// 20, and a row without child nodes gives 13.
					if(HasChildNodes && NodeShown == false)
						imgDisplay.Margin = new Thickness(20,0,0,0);
					else
						imgDisplay.Margin = new Thickness(13,0,0,0);
					imgDisplay.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages());
					layout.Children.Add(imgDisplay);
				} catch(Exception exf ){
					GlobalFunctions.LogError("SwImageTextCell.UpdateLayoutCellImage",exf,"");
				}
			}
			else if(CellImageSource != null)
			{
				// Unlike the named-image branch, no ScaleTo is applied here; OnAppearing later
				// scales this image with CellImageScale.
				try{
					imgDisplay.Source = CellImageSource;
					if(HasChildNodes && NodeShown == false)
						imgDisplay.Margin = new Thickness(20,0,0,0);
					else
						imgDisplay.Margin = new Thickness(13,0,0,0);
					layout.Children.Add(imgDisplay);
				} catch(Exception exf ){
					GlobalFunctions.LogError("SwDoubleImageTextCell.UpdateLayoutCellImageSource",exf,"");
				}
			}

			if(TextLines > 0)
			{
				var lblLines = new StackLayout{					
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Padding = new Thickness(8,0)
				};
				// Labels take their text by position: indices 1 to 3 map to TextLine1 to
				// TextLine3, and any higher index maps to TextLine4. Line properties apply only
				// for indices 1 to 4 whose settings are non-null. For example, TextLines = 2
				// yields two labels, from TextLine1 and TextLine2.
				for(int i = 1; i <= TextLines;i++)
				{
					var lbl = new SwLabel { HorizontalOptions = LayoutOptions.StartAndExpand};
					if(i == 1 && TextLine1Properties != null)
					{						
						SetLabelProperties(lbl, TextLine1Properties);
					}
					else if(i == 2 && TextLine2Properties != null)
					{						
						SetLabelProperties(lbl, TextLine2Properties);
					}
					else if(i == 3 && TextLine3Properties != null)
					{						
						SetLabelProperties(lbl, TextLine3Properties);
					}
					else if(i == 4 && TextLine4Properties != null)
					{						
						SetLabelProperties(lbl, TextLine4Properties);
					}
					if(i == 1)
						lbl.Text = TextLine1;
					else if(i == 2)
						lbl.Text = TextLine2;
					else if(i == 3)
						lbl.Text = TextLine3;
					else
						lbl.Text = TextLine4;

					lblLines.Children.Add(lbl);
				}
				layout.Children.Add(lblLines);
			}

			if(postAdditions != null)
				foreach(var element in postAdditions)
					layout.Children.Add(element);

			View = layout;
		}

		protected override void OnAppearing()
		{
			SetImageScale(View);
		}

		/// <summary>
		/// Walks nested StackLayouts depth first and scales each Image it finds. The exact type
		/// checks mean other containers, such as a Frame, are not entered, and subclasses of
		/// StackLayout or Image are skipped.
		/// </summary>
		void SetImageScale(View view)
		{
			if(view.GetType() == typeof(StackLayout))
			{
				foreach(var item in ((StackLayout)view).Children)
				{
					SetImageScale(item);
				}
			}
			else if(view.GetType() == typeof(Image))
			{
				((Image)view).ScaleTo(CellImageScale);
			}
		}

		/// <summary>
		/// The base call runs first, so change notifications still go out while IsLoading is set;
		/// only the rebuild is skipped. A null name also skips the rebuild.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if(IsLoading)
				return;

			if(propertyName == null)
				return;

			if((propertyName == "TextLines")
				|| (propertyName == "TextLine1")
				|| (propertyName == "TextLine2")
				|| (propertyName == "TextLine3")
				|| (propertyName == "TextLine4")
				|| (propertyName == "CellImage")
				|| (propertyName == "CellImageSource")
				|| (propertyName == "NodesCellImage")
				|| (propertyName == "NodesCellImageSource")
			)
				UpdateLayout();

			
		}



	}
}
