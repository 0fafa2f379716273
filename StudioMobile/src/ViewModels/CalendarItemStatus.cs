/*
 * Numeric values are set explicitly, with a gap from 3 to 2001.
 */
namespace StudioMobile.ViewModels
{
    public enum CalendarItemStatus
    {
        Confirmed = 0,
        Completed = 1,
        Canceled = 2,
        STRLogged = 3,

        WOReconciled = 2001,
        Unconfirmed = 2002
    }
}
