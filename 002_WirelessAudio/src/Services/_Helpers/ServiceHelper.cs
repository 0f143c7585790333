/*
 * Static text helpers for the service layer: a letter to sort titles under, a repair for text
 * whose UTF-8 bytes were read in the system's default code page, and a play-time label.
 */
#region Using Directives

using System;
using System.Text;

#endregion

namespace WirelessAudio.Services._Helpers {
    internal static class ServiceHelper {
        #region Public Methods (3)

        public static string GetLeadCharFromWord(string word) {
            string[] prefixes = { "\"", "THE ", "A " };
            word = word.ToUpper();

            for (int i = 0; i < prefixes.Length; i++) {
                // Every occurrence is removed, not just a leading one, and the quote goes first:
                // "\"The Wall\"" becomes THE WALL and then WALL, giving W. If nothing is left, as
                // with "A ", an empty string is returned.
                word = word.Replace(prefixes[i], string.Empty);
            }

            return word.Length == 0 ? string.Empty : word[0].ToString();
        }

        public static string GetUnicodeString(string source) {
            // On a Windows-1252 system, "Ã©" gives bytes C3 A9, which read as UTF-8 are "é".
            byte[] sourceBytes = Encoding.Default.GetBytes(source);
            byte[] targetBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, sourceBytes);
            return Encoding.Unicode.GetString(targetBytes);
        }

        public static string MillisecondsToPlaytime(this ulong milliseconds) {
            TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);

            // Hours is the hours part of a day, so days are dropped: 3,725,000 ms gives 01:02:05,
            // 125,000 ms gives 02:05, and 25 hours shows as 01:00:00.
            if (time.Hours != 0) {
                return String.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
            }

            return String.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }

        #endregion Public Methods

    }
}
