/*
 * Hex color strings for backgrounds: five plain colors, then a pair for each status, each with a
 * lighter variant. Most status values reuse a plain color above. For example, Confirmed matches
 * LightGreen, Completed matches LightBlue and Unconfirmed matches LightYellow.
 */
using StudioMobile;

namespace StudioMobile.Helpers
{
    public class BackgroundColors
    {
        public const string LightYellow = "#FFFFE0";
        public const string LightGreen = "#90EE90";
        public const string LightBlue = "#ADD8E6";
        public const string DeepSkyBlue = "#00BFFF";
        public const string Violet = "#EE82EE";

        public const string Confirmed = "#90EE90";
        public const string ConfirmedLight = "#B3F1B3";
        public const string Completed = "#ADD8E6";
        public const string CompletedLight = "#D0ECF5";
        /// <summary>
        /// Canceled is the one status base color with no plain counterpart among the first five.
        /// </summary>
        public const string Canceled = "#F4B666";
        public const string CanceledLight = "#FCCB8C";
        public const string STRLogged = "#00BFFF";
        public const string STRLoggedLight = "#43CEFD";
        public const string WOReconciled = "#EE82EE";
        public const string WOReconciledLight = "#F89DF8";
        public const string Unconfirmed = "#FFFFE0";
        public const string UnconfirmedLight = "#FFFFF4";
    }
}
