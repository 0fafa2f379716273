/*
 * The parameterless constructor starts each instance with the family, attributes and size of the
 * system font from GlobalFunctions.
 */
using StudioMobile;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public partial class LineProperties
    {
        public LineProperties ()
        {
            Font retFont = GlobalFunctions.ReturnSystemFont ();
            FontFamily = retFont.FontFamily;
            FontAttributes = retFont.FontAttributes;
            FontSize = retFont.FontSize;
        }
    }
}
