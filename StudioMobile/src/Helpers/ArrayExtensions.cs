/*
 * Decodes a byte array as UTF-16 text, the inverse of the string GetBytes extension.
 */
using System;
using System.Text;

namespace StudioMobile.Helpers
{
    public static class ArrayExtensions
    {
        // Converts a byte[] into String
        public static string GetString(this byte[] value)
        {
            return Encoding.Unicode.GetString(value, 0, value.Length);
        }
    }
}
