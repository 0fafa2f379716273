/*
 * A stack layout that sets its background colour to white on construction.
 */
using Xamarin.Forms;

namespace StudioMobile {
    public class SwStackLayout : StackLayout {
        public SwStackLayout() : base() {
            Initialize();
        }

        private void Initialize() {
            BackgroundColor = Color.White;
        }
    }
}
