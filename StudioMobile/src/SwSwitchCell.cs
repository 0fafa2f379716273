/*
 * Presents a labelled settings row whose value is either a two-state Switch or a three-state image
 * that cycles on tap, exposing the result as SwitchValue and raising Toggled after each user
 * change. UpdateLayout rebuilds the whole row each time, creating a fresh Switch or Image and
 * storing it in trueSwitch or triStateImage, which the SwitchValue setter then keeps in step with
 * the stored value. The tri-state pictures come from ImageDictionary, looked up by a key derived
 * from the current value and loaded as embedded resources. Constructors suppress OnPropertyChanged
 * with IsLoading while setting up, then lay out once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using StudioMobile.Helpers;

namespace StudioMobile {
    public class SwSwitchCell : SwViewCell {
        #region Variables
        public enum eSwitchType { TwoState, ThreeState }
        /// <summary>
        /// Unset is only meaningful for ThreeState; a two-state switch never reports it.
        /// </summary>
        public enum eSwitchValue { True, False, Unset }
        public static BindableProperty SwitchTypeProperty = BindableProperty.Create(nameof(SwitchType), typeof(eSwitchType), typeof(SwSwitchCell), eSwitchType.TwoState);
        /// <summary>
        /// The default Unset means a new two-state cell reads as False until a value is set.
        /// </summary>
        public static BindableProperty SwitchValueProperty = BindableProperty.Create(nameof(SwitchValue), typeof(eSwitchValue), typeof(SwSwitchCell), eSwitchValue.Unset);
        public static BindableProperty ImageDictionaryProperty = BindableProperty.Create(nameof(ImageDictionary), typeof(Dictionary<string, ImageFileCollection>), typeof(SwSwitchCell));
        public static BindableProperty ToggledProperty = BindableProperty.Create(nameof(Toggled), typeof(EventHandler), typeof(SwSwitchCell));
        public static BindableProperty SwitchIDProperty = BindableProperty.Create(nameof(SwitchID), typeof(string), typeof(SwSwitchCell), String.Empty);
        public string SwitchID {
            get { return (string)GetValue(SwitchIDProperty); }
            set { SetValue(SwitchIDProperty, value); }
        }
        public eSwitchType SwitchType {
            get { return (eSwitchType)GetValue(SwitchTypeProperty); }
            set { SetValue(SwitchTypeProperty, value); }
        }
        public eSwitchValue SwitchValue {
            get { 
                // For example, a TwoState cell storing Unset returns False, while a ThreeState
                // cell returns the stored value unchanged.
                if ((eSwitchType)GetValue(SwitchTypeProperty) == eSwitchType.ThreeState || ((eSwitchType)GetValue(SwitchTypeProperty) == eSwitchType.TwoState && (eSwitchValue)GetValue(SwitchValueProperty)!=eSwitchValue.Unset)) {
                    return (eSwitchValue)GetValue(SwitchValueProperty);
                } else 
                {
                    return eSwitchValue.False;
                }
            }
            set {
                // Unset is rejected for two-state switches and stored as False, and the visible
                // control is turned off to match.
                if ((eSwitchType)GetValue(SwitchTypeProperty) == eSwitchType.ThreeState || ((eSwitchType)GetValue(SwitchTypeProperty) == eSwitchType.TwoState && value != eSwitchValue.Unset)) {
                    SetValue(SwitchValueProperty, value);
                    // Only the control matching the current SwitchType is updated here.
                    if (SwitchType==eSwitchType.TwoState) trueSwitch.IsToggled = (value == eSwitchValue.True ? true : false);
                    else {
                        triStateImage.Source = LoadTriStateImage();
                    }
                } else 
                {
                    SetValue(SwitchValueProperty, eSwitchValue.False);
                    trueSwitch.IsToggled = false;
                }
            }
        } 
        public Dictionary<string, ImageFileCollection> ImageDictionary {
            get { return (Dictionary<string, ImageFileCollection>)GetValue(ImageDictionaryProperty); }
            set { SetValue(ImageDictionaryProperty, value); }
        }
        public EventHandler Toggled {
            get { return (EventHandler)GetValue(ToggledProperty); }
            set { SetValue(ToggledProperty, value); }
        }
        #endregion
        public SwSwitchCell() : base() {
            IsLoading = true;
            InitializeComponents();
            IsLoading = false;
            UpdateLayout();
        }
        /// <summary>
        /// Label text and size are assigned while IsLoading is true, so they take effect only
        /// through the UpdateLayout call at the end.
        /// </summary>
        public SwSwitchCell(string strLabel, SwLabel.eTextSize eLabelSize = SwLabel.eTextSize.Standard) : base() {
            IsLoading=true;
            InitializeComponents();
            LabelText = strLabel;
            LabelTextSize = eLabelSize;
            IsLoading = false;
            UpdateLayout();
        }
        protected override void UpdateLayout() {
            StackLayout layout=CreateMainLayout();
            layout.VerticalOptions=LayoutOptions.StartAndExpand;
            // Adds five units to whatever bottom padding CreateMainLayout returned, leaving the
            // other sides unchanged.
            layout.Padding=new Thickness(layout.Padding.Left,layout.Padding.Top,layout.Padding.Right,layout.Padding.Bottom+5);
            lblLabel.VerticalTextAlignment = TextAlignment.Center;
            lblLabel.VerticalOptions=LayoutOptions.Center;
            SetLabelText(LabelText);
            lblLabel.FontSize = SwLabel.ReturnFontSizeFromEnum(LabelTextSize);
            layout.Children.Add(lblLabel);
            if (SwitchType == eSwitchType.TwoState) {
                trueSwitch=new Switch(){HorizontalOptions=LayoutOptions.EndAndExpand};
                // Any exception while setting the initial state is swallowed, leaving the new
                // switch off.
                try {
                    trueSwitch.SetValue(Switch.IsToggledProperty, SwitchValue == eSwitchValue.True);
                }
                catch (Exception) { }
                // The handler goes through the SwitchValue setter so the stored value follows the
                // user's toggle before Toggled is raised.
                trueSwitch.Toggled += (s,e) => {
                    SwitchValue= e.Value == true ? eSwitchValue.True : eSwitchValue.False;
                    if (Toggled!=null) Toggled(this,new EventArgs());
                };
                layout.Children.Add(trueSwitch);
            } else {
                triStateImage=new Image(){Source=LoadTriStateImage(),HorizontalOptions=LayoutOptions.EndAndExpand};
                triStateImage.GestureRecognizers.Add(new TapGestureRecognizer {
                    Command=new Command(() => {
                        // Taps cycle True to False, False to Unset, and Unset back to True.
                        if (SwitchValue==eSwitchValue.True) SwitchValue=eSwitchValue.False;
                        else if (SwitchValue==eSwitchValue.False) SwitchValue=eSwitchValue.Unset;
                        else SwitchValue=eSwitchValue.True;
                        triStateImage.Source=LoadTriStateImage();
                        if (Toggled!=null) Toggled(this,new EventArgs());
                    })
                });
                layout.Children.Add(triStateImage);
            }
            View=layout;
        }
        /// <summary>
        /// Both fields start with unattached controls so the SwitchValue setter has an object to
        /// update even before the first UpdateLayout; each layout pass replaces them.
        /// </summary>
        private Image triStateImage = new Image();
        private Switch trueSwitch = new Switch();
        private ImageSource LoadTriStateImage() {
            // The key follows the current value; for example, Unset looks up TriState_Unset.
            string name=(SwitchValue==eSwitchValue.True ? "TriState_True" : (SwitchValue==eSwitchValue.False ? "TriState_False" : "TriState_Unset"));
            if (ImageDictionary!=null) {
                try {
                    if (ImageDictionary.ContainsKey(name)) {
                        // The resource is loaded from the assembly that defines GlobalFunctions,
                        // using the entry's LogicalName.
                        return ImageSource.FromResource(ImageDictionary[name].LogicalName,typeof(GlobalFunctions).GetTypeInfo().Assembly);
                    }
                } catch (Exception) { }
            }
            // A null dictionary, a missing key or any lookup failure yields null, so the image
            // shows nothing.
            return null;
        }
        protected override void OnPropertyChanged(string propertyName=null) {
            // During construction neither the base handler nor a rebuild runs.
            if (IsLoading) return;
            base.OnPropertyChanged(propertyName);
            // A new image dictionary or switch type rebuilds the layout so the right control and
            // tri-state image are shown; other changes do not rebuild.
            if (propertyName==nameof(ImageDictionary) || propertyName==nameof(SwitchType)) UpdateLayout();
        }
    }
}
