using StudioMobile;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class LineProperties
    {
        public string FontFamily { get; set;}

        public FontAttributes FontAttributes { get; set; }

        public double FontSize { get; set; }

        public LineProperties ()
        {
            Font retFont = GlobalFunctions.ReturnSystemFont ();
            FontFamily = retFont.FontFamily;
            FontAttributes = retFont.FontAttributes;
            FontSize = retFont.FontSize;
        }
    }
}
