/*
 * Extension methods that convert text by taking a string's bytes in one encoding and decoding them
 * in another. Code page 1200 is little-endian UTF-16.
 */
using System.Text;

namespace WirelessAudio.DMS.Helpers
{
    public static class EncodingHelper
    {
        public static string ToNormalEncoding(this string input)
        {
            // Example: "A" gives UTF-16 bytes 41 00. Decoded as UTF-8 that is "A\0", and the
            // trailing NUL is trimmed to give "A". Only one NUL is trimmed, and only when the
            // result is longer than one character.
            Encoding utf16 = Encoding.GetEncoding(1200);
            Encoding ansi = Encoding.UTF8;
            byte[] utfBytes = utf16.GetBytes(input);
            string msg = ansi.GetString(utfBytes);

            //need trim
            if (msg.Length > 1 && msg.Substring(msg.Length - 1) == "\0")
            {
                msg = msg.Substring(0, msg.Length - 1);
            }
            return msg;
        }

        public static string UTF8ToUnicode(this string input)
        {
            Encoding unicode = Encoding.GetEncoding(1200);
            Encoding utf8 = Encoding.UTF8;
            // The bytes are read in pairs as UTF-16, so "AB", bytes 41 42, becomes one character,
            // U+4241.
            byte[] utfBytes = utf8.GetBytes(input);
            return unicode.GetString(utfBytes);
        }

        public static string UTF8ToAnsi(this string input)
        {
            // Decodes the string's UTF-8 bytes with Encoding.Default, so the result depends on the
            // runtime's default encoding.
            Encoding ansi = Encoding.Default;
            Encoding utf8 = Encoding.UTF8;
            byte[] utfBytes = utf8.GetBytes(input);
            return ansi.GetString(utfBytes);
        }
    }
}
