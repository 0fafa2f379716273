using StudioMobile.Models;

namespace StudioMobile.Helpers
{
    /// <summary>
    /// Selectors for Customer, Site, and Job related address information
    /// </summary>
    public enum SwQtTzEnumAddressSelectors
    {
        /// <summary>
        /// Unknown is 0, so an unset selector reads as Unknown.
        /// </summary>
        Unknown = 0,
        Site = 1,
        WoCustomer = 2,
        Job = 3,
        Customer = 4,
        Manual = 5
    }

}
