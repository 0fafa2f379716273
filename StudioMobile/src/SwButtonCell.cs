using System;
using Xamarin.Forms;

namespace StudioMobile
{
    /// <summary>
    /// Cell holding one button; a click raises ButtonTapped with the cell as sender.
    /// </summary>
    public class SwButtonCell : SwViewCell
    {
        /// <summary>
        /// Field initializers run before the base constructor, so the button already exists when
        /// SwViewCell's constructor calls this class's UpdateLayout override.
        /// </summary>
        private SwButton btnButton = new SwButton { HorizontalOptions = LayoutOptions.FillAndExpand };

        public EventHandler ButtonTapped { get; set; }

        public string ButtonText { get { return btnButton.Text; } set { btnButton.Text = value; } }

        public SwButtonCell()
        {
            btnButton.Clicked += (s, e) =>
            {
                if (ButtonTapped != null)
                    ButtonTapped(this, e);
            };
            // Cleared only after the click handler is attached.
            IsLoading = false;
        }

        public Button GetButton()
        {
            return btnButton;
        }

        protected override void UpdateLayout()
        {
            // Each call builds a new padded stack and puts the same button into it.
            StackLayout layout = CreateMainLayout();
            layout.Children.Add(btnButton);
            View = layout;
        }
    }
}
