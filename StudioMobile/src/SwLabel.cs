/*
 * A label that starts out in the system font returned by GlobalFunctions, and a static helper that
 * turns an eTextSize value into a point size. SwImageTextCell then overwrites the family, size and
 * attributes through SetLabelProperties.
 */
using Xamarin.Forms;
using StudioMobile.Helpers;

namespace StudioMobile
{
    /// <summary>
    /// Studio Mobile Label.
    /// </summary>
    public class SwLabel : Label
    {
        /// <summary>
        /// Font size enum
        /// </summary>
        public enum eTextSize
        {
            Small,
            Medium,
            Standard,
            Large
        }


        protected Font font;

        /// <summary>
        /// Initializes a new instance of the <see cref="StudioMobile.SwLabel"/> class.
        /// </summary>
        public SwLabel()
        {
            // The constructor keeps the font in the field and copies its family, attributes and
            // size onto the label.
            font = GlobalFunctions.ReturnSystemFont();
            FontFamily = font.FontFamily;
            FontAttributes = font.FontAttributes;
            FontSize = font.FontSize;

        }

        public static double ReturnFontSizeFromEnum(eTextSize textSize)
        {
            switch (textSize)
            {
                case eTextSize.Small:
                    return 11;
                case eTextSize.Medium:
                    return 13;
                case eTextSize.Large:
                    return 16;
                // Standard has no case of its own and lands here, returning 15, as does any other
                // integer cast to eTextSize.
                default:
                    return 15;

            }
        }
    }
}
