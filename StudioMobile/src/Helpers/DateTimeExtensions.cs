using System;

namespace StudioMobile.Helpers
{
    public static class DateTimeExtensions
    {   
        /// <summary>
        /// Minutes are zero-padded, so 9:05 in the morning shows as "9:05 AM". The AM/PM text
        /// comes from the current culture.
        /// </summary>
        public const string DISPLAY_FORMAT = "M/d/yyyy h:mm tt";

        public static DateTime FirstDayOfWeek(this DateTime value)
        {
            DateTime dtValue = value;
            // Wednesday (3) gives diff 2 and goes back to Monday. Sunday (0) gives -1 and moves
            // forward one day.
            int diff = (int)dtValue.DayOfWeek - 1;  // Sunday should start at -1
            dtValue = dtValue.AddDays(-1 * diff);   // only need to go back the difference in days of the week
            return dtValue;
        }

        public static string ToDisplayTime(this DateTime value)
        {
            return value.ToString(DISPLAY_FORMAT);
        }
    }
}
