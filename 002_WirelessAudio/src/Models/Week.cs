/*
 * Converts between seven weekday flags and a packed day byte. Sunday is bit 6 (64) and Saturday is
 * bit 0 (1). The hex form is "0x" followed by two uppercase digits, which the string constructor
 * reads back.
 */
using System;
using System.Collections;
using WirelessAudio.Logging;

namespace WirelessAudio.Models
{
    public class Week
    {
        public bool Sunday;
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;

        public Week(bool sun, bool mon, bool tue, bool wed, bool thu, bool fri, bool sat)
        {
            this.Sunday = sun;
            this.Monday = mon;
            this.Tuesday = tue;
            this.Wednesday = wed;
            this.Thursday = thu;
            this.Friday = fri;
            this.Saturday = sat;
        }
        public Week(string week)
        {
            try
            {
                // Parses the two characters after a two-character prefix as hex. For "0x41", it
                // reads "41" and gets 65.
                var bits = byte.Parse(week.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                // BitArray index 0 is the least significant bit. So 65 (binary 1000001) sets
                // indexes 6 and 0, which means Sunday and Saturday. Bit 7 is read but ignored.
                var bArray = new BitArray(new[] { bits });
                this.Sunday = bArray[6];
                this.Monday = bArray[5];
                this.Tuesday = bArray[4];
                this.Wednesday = bArray[3];
                this.Thursday = bArray[2];
                this.Friday = bArray[1];
                this.Saturday = bArray[0];
            }
            catch (Exception ex)
            {
                // Null, too-short or non-hex input ends up here and leaves every day false.
                Logger.GetLogger.Debug("Exception was thrown while parsing week byte from string: " + ex.StackTrace);
                this.Sunday = false;
                this.Monday = false;
                this.Tuesday = false;
                this.Wednesday = false;
                this.Thursday = false;
                this.Friday = false;
                this.Saturday = false;
            }
        }

        /// <summary>
        /// This is the reverse of the string constructor's bit mapping. Sunday plus Saturday gives
        /// 64 + 1 = 65. Bit 7 is never set, so the result is at most 127.
        /// </summary>
        public byte getWeekByte()
        {
            byte bits = 0;
            if (Sunday)
                bits += 64;
            if (Monday)
                bits += 32;
            if (Tuesday)
                bits += 16;
            if (Wednesday)
                bits += 8;
            if (Thursday)
                bits += 4;
            if (Friday)
                bits += 2;
            if (Saturday)
                bits += 1;
            return bits;
        }

        public String getWeekHexString()
        {
            // X2 pads to two digits, so 65 becomes "0x41" and 5 becomes "0x05", which is the form
            // the string constructor expects.
            return "0x" + String.Format("{0:X2}", getWeekByte());
        }
    }
}
