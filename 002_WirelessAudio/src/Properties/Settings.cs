/*
 * Holds two per-user string settings, the user-settings file name and its folder, behind one
 * shared instance. Reads and writes go through the ApplicationSettingsBase indexer by property
 * name, and the attribute defaults apply until a value is set.
 */
namespace WirelessAudio.Properties
{
    /// <summary>
    /// The program's settings: where the user-settings file is kept.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to its settings is thread-safe, and every
        /// caller shares it through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UserSettings.xml")]
        public string UserSettingsFileName
        {
            // The indexer key must match the property name exactly, or the lookup throws
            // SettingsPropertyNotFoundException.
            get { return ((string)(this["UserSettingsFileName"])); }
            set { this["UserSettingsFileName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WirelessAudio")]
        public string UserSettingsFolder
        {
            get { return ((string)(this["UserSettingsFolder"])); }
            set { this["UserSettingsFolder"] = value; }
        }
    }
}
