/*
 * Shows one project graph node as a tappable list cell: the node's name as a single text line, a
 * plus-sign image when the node has children, and a trailing action icon whose tap raises
 * ActionButtonClicked. Every constructor raises IsLoading, assigns its arguments, builds the
 * components and then runs UpdateLayout before lowering IsLoading, so assignments made during
 * construction do not trigger rebuilds through OnPropertyChanged. Afterwards only replacing Node
 * rebuilds the layout, and the base cell's UpdateLayout does the final arrangement from the values
 * set here.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using EvdaVia;
using EvdaVia.MobileWebService;
using StudioMobile.Helpers;

namespace StudioMobile {
    public class SwNodeImageTextCell : SwNodeDoubleImageTextCell {
        #region Variables
        /// <summary>
        /// NodePath defaults to an empty string and is only stored; nothing in this class reads it,
        /// and OnPropertyChanged takes no action on it.
        /// </summary>
        public static BindableProperty NodePathProperty = BindableProperty.Create(nameof(NodePath), typeof(string), typeof(SwNodeImageTextCell), string.Empty);
        public static BindableProperty NodeProperty = BindableProperty.Create(nameof(Node), typeof(SwQtProjectGraphNodeContract), typeof(SwNodeImageTextCell));
        public string NodePath { get { return (string)GetValue(NodePathProperty); } set { SetValue(NodePathProperty, value); } }
        public SwQtProjectGraphNodeContract Node { get { return (SwQtProjectGraphNodeContract)GetValue(NodeProperty); } set { SetValue(NodeProperty, value); } }
        public static BindableProperty ActionButtonClickedProperty = BindableProperty.Create(nameof(ActionButtonClicked), typeof(EventHandler), typeof(SwNodeImageTextCell));
        /// <summary>
        /// The default Menu selects the ButtonMenu icon and any other value selects ButtonSelect;
        /// changing it later does not rebuild the layout by itself.
        /// </summary>
        public static BindableProperty ActionButtonTypeProperty = BindableProperty.Create(nameof(ActionButtonType), typeof(ActionButtonTypes), typeof(SwNodeImageTextCell), ActionButtonTypes.Menu);
        public ActionButtonTypes ActionButtonType { get { return (ActionButtonTypes)GetValue(ActionButtonTypeProperty); } set { SetValue(ActionButtonTypeProperty, value); } }
        public EventHandler ActionButtonClicked { get { return (EventHandler)GetValue(ActionButtonClickedProperty); } set { SetValue(ActionButtonClickedProperty, value); } }
        #endregion

        #region Constructors
        public SwNodeImageTextCell() : base() {
            IsLoading = true;
            InitializeComponents();
            ContinueInitialization();
        }
        public SwNodeImageTextCell(SwQtProjectGraphNodeContract node) : base() {
            IsLoading = true;
            Node = node;
            InitializeComponents();
            ContinueInitialization();
        }
        public SwNodeImageTextCell(SwQtProjectGraphNodeContract node, ImageSource imgSrc) : base() {
            IsLoading = true;
            Node = node;
            CellImageSource = imgSrc;
            InitializeComponents();
            ContinueInitialization();
        }
        /// <summary>
        /// hasChildren is assigned before layout, but UpdateLayout sets HasChildNodes to true
        /// whenever Node has at least one child, overriding a false argument in that case.
        /// </summary>
        public SwNodeImageTextCell(SwQtProjectGraphNodeContract node, ImageSource imgSrc, bool hasChildren) : base() {
            IsLoading = true;
            Node = node;
            CellImageSource = imgSrc;
            HasChildNodes = hasChildren;
            InitializeComponents();
            ContinueInitialization();
        }
        #endregion

        #region Initialization
        protected override void InitializeComponents() {
            base.InitializeComponents();
            // The command raises ItemTapped with this cell as sender only when a handler is
            // attached, so a cell without subscribers ignores taps.
            _tapCommand = new Command(() => { if (ItemTapped != null) ItemTapped(this, new EventArgs()); });
        }
        private void ContinueInitialization() {
            UpdateLayout();
            IsLoading = false;
        }
        #endregion

        #region Update/Refresh
        /// <summary>
        /// With a null Node the text and node image keep their current values and only the action
        /// icon is rebuilt.
        /// </summary>
        protected override void UpdateLayout() {
            if (Node != null) {
                TextLine1 = Node.Name;
                TextLines = 1;
                if (Node.Children.Count > 0) {
                    HasChildNodes = true;
                    NodesCellImageSource = GlobalFunctions.LoadImage("PlusSign");
                } else {
                    NodesCellImageSource = null;
                }
            }
            var btnIcon = new Image() { Source = (ActionButtonType == Helpers.ActionButtonTypes.Menu ? GlobalFunctions.LoadImage("ButtonMenu") : GlobalFunctions.LoadImage("ButtonSelect")) };
            btnIcon.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages());
            btnIcon.GestureRecognizers.Add(new TapGestureRecognizer {
                Command = new Command(() => {
                    if (ActionButtonClicked != null) ActionButtonClicked(this, new EventArgs());
                })
            });
            // A fresh list holding just the icon is assigned on every call, so earlier icons are
            // not carried into the next layout.
            postAdditions = new List<View>();
            postAdditions.Add(btnIcon);
            Height = 45;
            base.UpdateLayout();
        }
        protected override void OnPropertyChanged(string propertyName = null) {
            // While IsLoading is true the constructor is still assigning values, and
            // ContinueInitialization performs the single layout pass afterwards.
            if (IsLoading) return;
            if (propertyName == null) return;
            switch (propertyName) {
                case nameof(NodePath): break;
                case nameof(Node): UpdateLayout(); break;
            }
        }
        #endregion
    }
}
