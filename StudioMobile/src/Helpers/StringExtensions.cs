/*
 * String helpers for UTF-16 encoding, phone number formatting, enum parsing and separator
 * trimming. FormatPhoneNumber and UnformatPhoneNumber undo each other for 10- and 11-digit inputs.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;

namespace StudioMobile.Helpers
{
    public static class StringExtensions
    {
        public static byte[] GetBytes(this string value)
        {
            // UTF-16 little-endian, two bytes per character; ArrayExtensions.GetString reverses
            // it.
            return System.Text.Encoding.Unicode.GetBytes(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string UnformatPhoneNumber(this string value)
        {
            return value.Replace("(", string.Empty)
                        .Replace(")", string.Empty)
                        .Replace("-", string.Empty)
                        .Replace(" ", string.Empty);
        }

        /// <summary>
        /// Accepts a member name or a numeric string; any parse failure, including a null value,
        /// returns defaultInt.
        /// </summary>
        public static int ParseEnum(this string value, Type enumType, int defaultInt)
        {
            try
            {
                return Convert.ToInt32(Enum.Parse(enumType, value));
            }
            catch (Exception)
            {
                return defaultInt;
            }
        }

        public static string FormatPhoneNumber(this string value) 
        {
            string strFormatted = "";

            // "15551234567" becomes "1 (555) 123-4567" and "5551234567" becomes "(555) 123-4567";
            // any other length is returned unchanged.
            if (value.Length == 11)
            {
                strFormatted = value.Substring(0, 1) + " (" + value.Substring(1, 3) + ") " + value.Substring(4, 3) + "-" + value.Substring(7);
            }
            else if (value.Length == 10)
            {
                strFormatted = "(" + value.Substring(0, 3) + ") " + value.Substring(3, 3) + "-" + value.Substring(6);
            }
            else
            {
                strFormatted = value;
            }

            return strFormatted;
        }

        public static string GetOnlyNumbers(this string value)
        {
            string strNumOnly = "";

            foreach (Char chrValue in value)
            {
                // GetNumericValue returns -1 for characters that have no numeric value, so only
                // characters with one, such as digits, are kept.
                if (Char.GetNumericValue(chrValue) >= 0)
                {
                    strNumOnly += chrValue.ToString();
                }
            }

            return strNumOnly;
        }

        public static bool HasValidCharactersAndNumbers(this string value)
        {
            try
            {
                // True when at least one ASCII letter or digit appears anywhere in the value; a
                // null value throws inside the try and gives false.
                Match match = Regex.Match(value, @"[a-zA-Z0-9]"); 

                return match.Length > 0;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static string RemoveLeadingTrailingSeparator(this string value, string strSeparator)
        {
            // Whitespace is trimmed first, so " ,a,b, " with "," yields "a,b". At most one
            // separator is removed from each end.
            string strReturn = value.Trim();

            try
            {
                // An empty string, or one emptied by the first removal, makes Substring throw; the
                // catch then returns the value as trimmed so far.
                if (strReturn.Substring(0, 1) == strSeparator)  // Remove the first character if it is the separator
                {
                    strReturn = strReturn.Substring(1);
                }

                if (strReturn.Substring(strReturn.Length - 1, 1) == strSeparator)   // Remove the last character if it is the separator
                {
                    strReturn = strReturn.Substring(0, strReturn.Length - 1);
                }
            }
            catch (Exception)
            {
            }

            return strReturn;
        }

        public static string ConvertToShortDate(this string value)
        {
            // Strips slashes, backslashes, dashes and spaces, so a separated date becomes one
            // unbroken run of its parts.
            return value.Replace("/", string.Empty)
                        .Replace(@"\", string.Empty)
                        .Replace("-", string.Empty)
                        .Replace(" ", string.Empty);
        }
    }
}
