/*
 * Builds a section header cell: a padded row holding the cell's label. The row background and the
 * label colour come from the resource dictionary, with white as the fallback.
 */
using Xamarin.Forms;
using StudioMobile.Helpers;

namespace StudioMobile
{
	public class SwHeaderCell : SwViewCell
	{
		#region Enumerations
		/// <summary>
		/// LongText picks the fixed Medium font size; ShortText uses the cell's LabelTextSize.
		/// </summary>
		public enum eHeaderSize
		{
			ShortText = 0,
			LongText = 1
		};
		#endregion

		#region Private Variables
		private eHeaderSize HeaderSize;
		#endregion

		/// <summary>
		/// Stores the text and the size only; the visible layout comes from UpdateLayout.
		/// </summary>
		public SwHeaderCell(string strText, eHeaderSize headerSize = eHeaderSize.ShortText)
		{
			LabelText = strText;
			HeaderSize = headerSize;
		}

		protected override void UpdateLayout()
		{
			var layout = CreateMainLayout();
			layout.VerticalOptions = LayoutOptions.Fill;
			layout.Padding = new Thickness(0, 3, 3, 3);
			layout.BackgroundColor = GlobalFunctions.GetColorFromResourceDictionary("HeaderBackground", "#FFFFFF");

			SetLabelText(LabelText);
			if(HeaderSize == eHeaderSize.LongText)
				lblLabel.FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium);
			else
				lblLabel.FontSize = SwLabel.ReturnFontSizeFromEnum(LabelTextSize);

			lblLabel.VerticalOptions = LayoutOptions.Center;

			// Both branches set the same colour; only non-Android platforms also make the text
			// bold.
			if(Device.RuntimePlatform == Device.Android)
			{
				lblLabel.TextColor = GlobalFunctions.GetColorFromResourceDictionary("HeaderText", "#FFFFFF");
			}
			else
			{
				lblLabel.TextColor = GlobalFunctions.GetColorFromResourceDictionary("HeaderText", "#FFFFFF");
				lblLabel.FontAttributes = FontAttributes.Bold;
			}
			layout.Children.Add(lblLabel);

			View = layout;
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
		}
	}
}
