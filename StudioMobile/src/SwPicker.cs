/*
 * Picker that shows one string property of each object and lets callers select by object.
 * PopulateItems keeps ObjectItems in the same order as the displayed Items, so an object's list
 * index equals its picker index.
 */
using System;
using System.Collections.Generic;
using StudioMobile.Helpers;
using Xamarin.Forms;

namespace StudioMobile
{
    public class SwPicker : Picker
    {
        private List<string> DisplayItems = new List<string>();
        private List<object> ObjectItems = new List<object>();

        public SwPicker() : base()
        { }

        public void PopulateItems(List<object> items, string propertyField)
        {
            ObjectItems.Clear();
            ObjectItems.AddRange(items);
            Items.Clear();

            foreach (var item in items)
                Items.Add(item.GetPropertyString(propertyField));
        }

        public void SetSelectedItem(object item, string propertyField)
        {
            // Lookup uses the object's equality. An object not in the list leaves the selection
            // unchanged.
            var index = ObjectItems.IndexOf(item);
            if (index >= 0)
                SelectedIndex = index;
        }
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Measurement is redone after the selection changes, so the control's size is
            // recomputed for the newly shown text.
            if(propertyName == SelectedIndexProperty.PropertyName)
            {
                InvalidateMeasure();
            }
        }

    }
}
