namespace WirelessAudio.Helpers
{
    /// <summary>
    /// This class helps to detect default locale for current app domain
    /// </summary>
    public static class LocaleHelper
    {
        /// <summary>
        /// Returns default culture scheme which should be used to convert all
        /// </summary>
        public static string DetectLocale()
        {
            return "en-US";
        }
    }
}
