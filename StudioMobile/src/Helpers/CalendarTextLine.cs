/*
 * Pairs one line of calendar text with its font settings and a user-line flag, which is false
 * unless the constructor is told otherwise.
 */
using StudioMobile;

namespace StudioMobile.Helpers
{
    public class CalendarTextLine
    {
        public bool IsUserLine { get; set; }

        public string Text { get; set; }
        public LineProperties LineProperties { get; set; }

        public CalendarTextLine (string text, LineProperties props, bool isUser = false)
        {
            Text = text;
            LineProperties = props;
            IsUserLine = isUser;
        }
    }
}
