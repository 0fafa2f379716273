/*
 * String-to-byte helpers: UTF-16 through Encoding.Unicode, and UTF-8 through a StreamWriter round
 * trip.
 */
using System.IO;
using System.Text;

namespace EvdaVia
{
    public static class StringExtensions
    {
        public static byte[] ToByteArray(this string value)
        {
            byte[] byteArray=new byte[0];
            using (var stream = new MemoryStream())
            {
                // StreamWriter defaults to UTF-8 without a byte order mark, so "é" yields 2 bytes
                // and a null string yields an empty array.
                var streamWriter = new StreamWriter(stream);
                try
                {
                    streamWriter.Write(value);
                    // Flush must come before reading the length, or buffered characters would be
                    // missing from the stream.
                    streamWriter.Flush();
                    stream.Position = 0;

                    byteArray = new byte[stream.Length];
                    stream.Read(byteArray, 0, (int)stream.Length);
                }
                finally
                {
                    streamWriter.Dispose();
                }
            }
            return byteArray;
        }

        public static byte[] GetUnicodeBytes(this string value)
        {
            return Encoding.Unicode.GetBytes(value);
        }

        public static byte[] GetASCIIBytes(this string value)
        {
            return value.ToByteArray();
        }
    }
}
