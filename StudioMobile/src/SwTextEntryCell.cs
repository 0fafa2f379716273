/*
 * Pairs a caption label with an SwEntry inside SwViewCell's stack. The entry's text changes are
 * forwarded as TextChanged with the cell as sender, except while SetTextWithoutUpdate raises the
 * blnSuppressUpdate flag.
 */
using System;
using Xamarin.Forms;

namespace StudioMobile
{
    /// <summary>
    /// Cell with a caption and a text entry; TextChanged passes the entry's TextChangedEventArgs
    /// with the cell as sender.
    /// </summary>
    public class SwTextEntryCell : SwViewCell
    {
        /// <summary>
        /// Created by a field initializer so it exists when the base constructor calls the
        /// UpdateLayout override.
        /// </summary>
        private SwEntry entText = new SwEntry { HorizontalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// Raised only inside SetTextWithoutUpdate; while it is set, the entry's changes are not
        /// forwarded.
        /// </summary>
        private bool blnSuppressUpdate = false;

        public EventHandler TextChanged { get; set; }

        public string LabelID { get; set; } = string.Empty;

        public bool IsPassword { get { return entText.IsPassword; } set { entText.IsPassword = value; } }

        public int MaxLength { get { return entText.MaxLength; } set { entText.MaxLength = value; } }

        public Keyboard Keyboard { get { return entText.Keyboard; } set { entText.Keyboard = value; } }

        /// <summary>
        /// Defaults to vertical, with the caption above the entry.
        /// </summary>
        public SwTextEntryCell(string strLabelText, string strText) : this(strLabelText, strText, StackOrientation.Vertical) { }

        public SwTextEntryCell(string strLabelText, string strText, StackOrientation orientation)
        {
            LabelText = strLabelText;
            // The base constructor already built the layout with the defaults (an empty caption
            // and horizontal orientation). Setting LabelText updates the label in place, but
            // Orientation only takes effect through the UpdateLayout call below.
            Orientation = orientation;
            entText.Text = strText;
            entText.TextChanged += (s, e) =>
            {
                if (!blnSuppressUpdate && TextChanged != null)
                    TextChanged(this, e);
            };
            UpdateLayout();
            IsLoading = false;
        }

        public bool HasIDProperty(string strID)
        {
            // An exact comparison; since LabelID defaults to empty, a cell without an id matches
            // "".
            return LabelID == strID;
        }

        /// <summary>
        /// Sets the entry's text without raising TextChanged.
        /// </summary>
        public void SetTextWithoutUpdate(string strText)
        {
            // The entry raises TextChanged while its Text is being set, so the flag must be raised
            // around the assignment for that event to be dropped.
            blnSuppressUpdate = true;
            entText.Text = strText;
            blnSuppressUpdate = false;
        }

        protected override void UpdateLayout()
        {
            StackLayout layout = CreateMainLayout();
            SetLabelText(LabelText);
            // Centers the caption beside the entry when the orientation is horizontal.
            lblLabel.VerticalOptions = LayoutOptions.Center;
            layout.Children.Add(lblLabel);
            layout.Children.Add(entText);
            View = layout;
        }
    }
}
