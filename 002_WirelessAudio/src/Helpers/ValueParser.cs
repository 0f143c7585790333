/*
 * Converts text to an int, returning 0 when the text is null, empty, not a number or outside the
 * int range.
 */
namespace WirelessAudio.Helpers
{
    public static class ValueParser
    {
        public static int StringToIntParser(string value)
        {
            int intValue;

            int.TryParse(value, out intValue);
            return intValue;
        }
    }
}
