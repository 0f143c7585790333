/*
 * Reads and writes per-user registry values under HKEY_CURRENT_USER: a stored server UUID under
 * the product key, and an autostart entry under the Run key.
 */
using System;
using Microsoft.Win32;
using WirelessAudio.Logging;
using System.Reflection;
using WirelessAudio.DMS.Moduls;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer;
using System.Security.AccessControl;

namespace WirelessAudio.DMS.Helpers
{
	public static class RegistryHelper
	{
		public const string RUN_KEY_LOCATION = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
		public const string MULTIROOM_KEY_LOCATION = @"SOFTWARE\Quavilor\Multiroom";
		public const string DMS_UUID_KEY_NAME = "DmsUuid";

	    public const string MINIMIZE_ARG = "-minimize";
		public const string HIDE_SPLASH_SCREEN_ARG = "-nosplash";
		public const string HIDE_TRAY_ICON_ARG = "-notrayicon";
        /// <summary>
        /// The quotes around the program's own path keep a path with spaces as a single token, and
        /// "-minimize" follows as its argument.
        /// </summary>
        public readonly static string DMS_APP_KEY_VALUE = @"""" + Assembly.GetExecutingAssembly().Location + @""" " + RegistryHelper.MINIMIZE_ARG;
        public const string DMS_APP_KEY_NAME = @"Wireless_Multiroom_DMS";

		public static RegistryKey GetCurrentUserKey(string keyName)
		{
            // Opens the key writable. RegistryKey.OpenSubKey returns null when the key does not
            // exist.
            return Registry.CurrentUser.OpenSubKey(keyName,true);
		}

        public static RegistryKey GetCreateCurrentUserKey(string keyName)
        {
            // Opens the key writable, or creates it if it is missing, so callers get a key to use.
            return Registry.CurrentUser.OpenSubKey(keyName, true) ?? Registry.CurrentUser.CreateSubKey(keyName);
        }



		public static void SaveDmsUuid(string uuid)
		{
            // The product key is created if absent, so saving works on first use.
            using (RegistryKey multiroomKey = RegistryHelper.GetCreateCurrentUserKey(MULTIROOM_KEY_LOCATION))
			{
				multiroomKey.SetValue(DMS_UUID_KEY_NAME, uuid);
			}
		}

		public static string GetDmsUuid()
		{
            using (RegistryKey multiroomKey = RegistryHelper.GetCreateCurrentUserKey(MULTIROOM_KEY_LOCATION))
			{
				// Returns null when no value is stored or the value is not a string. The key is
				// still created as a side effect.
				return multiroomKey.GetValue(DMS_UUID_KEY_NAME) as string;
			}
		}

		public static void SetAutoStart(bool on)
		{
			try
			{
				// If the Run key cannot be opened, nothing happens. Deleting a value that is not
				// there throws; that error and any other are caught and logged instead of reaching
				// the caller.
				using (RegistryKey runKey = GetCurrentUserKey(RUN_KEY_LOCATION))
				if (runKey != null)
				{
					if (on)
					{
						runKey.SetValue(DMS_APP_KEY_NAME, DMS_APP_KEY_VALUE);
					}
					else
					{
						runKey.DeleteValue(DMS_APP_KEY_NAME);
					}
				}
			}
			catch (System.Exception ex)
			{
				Logger.GetLogger.Error("Can't " + (on ? "set" : "delete") + " registry key ", ex);
			}
		}
	}
}
