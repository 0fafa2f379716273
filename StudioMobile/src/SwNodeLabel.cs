/*
 * A blue, 13-point label for showing node names, plain text or bold black separators, optionally
 * carrying the project graph node and a path string.
 */
using Xamarin.Forms;
using EvdaVia;
using EvdaVia.MobileWebService;
using StudioMobile.Helpers;

namespace StudioMobile {
    public class SwNodeLabel : SwLabel {
        #region Variables
        public static BindableProperty NodePathProperty = BindableProperty.Create(nameof(NodePath), typeof(string), typeof(SwNodeLabel), string.Empty);
        public static BindableProperty NodeProperty = BindableProperty.Create(nameof(Node), typeof(SwQtProjectGraphNodeContract), typeof(SwNodeImageTextCell));
        public string NodePath { get { return (string)GetValue(NodePathProperty); } set { SetValue(NodePathProperty, value); } }
        public SwQtProjectGraphNodeContract Node { get { return (SwQtProjectGraphNodeContract)GetValue(NodeProperty); } set { SetValue(NodeProperty, value); } }
        #endregion

        #region Constructors
        /// <summary>
        /// Every other constructor chains here first, so the font size always starts at 13 before
        /// colour and style are overridden.
        /// </summary>
        public SwNodeLabel() {
            FontSize = 13;
            TextColor = Color.Blue;
        }
        public SwNodeLabel(string strText, Color color) : this() {
            TextColor = color;
            Text = strText;
        }
        /// <summary>
        /// For example, isSeparator true gives black bold text, while the default false gives blue
        /// italic.
        /// </summary>
        public SwNodeLabel(string strText, bool isSeparator = false) : this() {
            TextColor = (isSeparator ? Color.Black : Color.Blue);
            FontAttributes = (isSeparator ? FontAttributes.Bold : FontAttributes.Italic);
            Text = strText;
        }
        public SwNodeLabel(SwQtProjectGraphNodeContract node) : this() {
            TextColor = Color.Blue;
            Node = node;
            // node is dereferenced for its Name, so passing null throws a NullReferenceException.
            Text = node.Name;
            FontAttributes = FontAttributes.Italic;
        }
        #endregion

        /// <summary>
        /// base runs first for every property; NodePath gets no extra handling.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            if (propertyName == null) return;
            switch (propertyName) {
                case nameof(NodePath): break;
            }
        }
    }
}
