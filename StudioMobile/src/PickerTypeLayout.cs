using System;
namespace StudioMobile
{
    /// <summary>
    /// Type of the control to return after adding
    /// </summary>
    public enum PickerTypeLayout
    {
        /// <summary>
        /// Values follow declaration order; DropdownList is 0, the default.
        /// </summary>
        DropdownList,
        EntryTextWithList
    }
}
