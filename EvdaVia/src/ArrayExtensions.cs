/*
 * Decodes a byte array into a string, using UTF-16 little-endian (Encoding.Unicode) when no
 * encoding is given.
 */
using System.Text;

namespace EvdaVia
{
    public static class ArrayExtensions
    {
        public static string GetString(this byte[] value, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.Unicode;

            return encoding.GetString(value, 0, value.Length);
        }
    }
}
