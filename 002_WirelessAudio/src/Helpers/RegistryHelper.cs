/*
 * Turns starting the application at logon on and off for the current user. It does this by writing
 * or deleting a named value under the current user's Run registry key. IsAutoRunOn reports whether
 * that value exists. A missing Run key makes both operations do nothing and report off.
 */
using System.Reflection;
using Microsoft.Win32;

namespace WirelessAudio.Helpers
{
    public static class RegistryHelper
    {
        public const string RUN_KEY_LOCATION = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        public const string NORMAL_ARG = @"-normal";
        public const string MULTIROOM_APP_KEY_NAME = @"Wireless_Multiroom";
        /// <summary>
        /// Holds the quoted path of the executing assembly, followed by the -normal argument.
        /// </summary>
        public static readonly string MULTIROOM_APP_KEY_VALUE = @"""" + Assembly.GetExecutingAssembly().Location + @""" " + NORMAL_ARG;

        public static RegistryKey GetCurrentUserKey(string keyName)
        {
            // Opens the key writable; the result is null if the subkey does not exist.
            return Registry.CurrentUser.OpenSubKey(keyName, true);
        }

        public static void SetAutoStart(bool on)
        {
            using (RegistryKey key = GetCurrentUserKey(RegistryHelper.RUN_KEY_LOCATION))
            if (key != null)
            {
                if (on)
                {
                    key.SetValue(MULTIROOM_APP_KEY_NAME,
                                                                                RegistryHelper.MULTIROOM_APP_KEY_VALUE);
                }
                else
                {
                    // The check avoids DeleteValue(string) throwing when the value is already
                    // absent. It opens the Run key a second time to do so.
                    if(IsAutoRunOn())
                    {
                        key.DeleteValue(MULTIROOM_APP_KEY_NAME);
                    }
                }
            }
        }

        public static bool IsAutoRunOn()
        {
            using (RegistryKey key = GetCurrentUserKey(RegistryHelper.RUN_KEY_LOCATION))
            if (key != null)
            {
                object obj = key.GetValue(MULTIROOM_APP_KEY_NAME);
                return obj != null;
            }
            return false;
        }
    }
}
