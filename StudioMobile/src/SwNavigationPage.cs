/*
 * Navigation page with a white page and bar background; bar text is gray on iOS and black
 * elsewhere, applied by both constructors.
 */
using Xamarin.Forms;

namespace StudioMobile
{
    public class SwNavigationPage : NavigationPage
    {
        public SwNavigationPage() : base()
        {
            Initialize();
        }
        public SwNavigationPage(Page root) : base(root)
        {
            Initialize();
        }
        private void Initialize()
        {
            BackgroundColor = Color.White;
            BarBackgroundColor = Color.White;
            BarTextColor = Device.RuntimePlatform == Device.iOS ? Color.Gray : Color.Black;
        }
    }
}
