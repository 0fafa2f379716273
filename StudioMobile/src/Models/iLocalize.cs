/*
 * Contract that returns the current CultureInfo.
 */
using System.Globalization;

namespace StudioMobile.Models
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
