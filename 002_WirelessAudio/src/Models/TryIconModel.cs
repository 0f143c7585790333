/*
 * Holds one lazily created instance that mirrors the stored auto-start flag for binding. The
 * constructor reads the flag from the shared ApplicationInfo between SuppressSave and ResumeSave.
 * Assigning the flag through the property also passes it to the registry helper and writes it back
 * into ApplicationInfo, then raises a change notification.
 */
using WirelessAudio.Helpers;
using MVVM.Base;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.Pandora;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer;

using WirelessAudio.Services.iHeartRadio;

namespace WirelessAudio.Models
{
    /// <summary>
    /// Модель для предоставления доступа к отображению данных.
    /// </summary>
    public class TryIconModel : BaseModel
    {
        private static TryIconModel _instance;

        private ApplicationInfo appInfo;

        private TryIconModel()
        {
            appInfo = ApplicationInfo.Instance;
            appInfo.SuppressSave();
            // Going through the setter rather than the field makes the registry entry match the
            // stored value at startup.
            AutoStart = appInfo.AutoStart;
            appInfo.ResumeSave();
        }

        private bool autoStart;
        public bool AutoStart
        {   
            get { return autoStart; }
            set
            {
                autoStart = value;
                RegistryHelper.SetAutoStart(autoStart);
                appInfo.AutoStart = autoStart;
                NotifyPropertyChanged("AutoStart");
            }
        }

        public static TryIconModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TryIconModel();
                return _instance;
            }
        }

        /// <summary>
        /// Calls only SuppressSave, so ApplicationInfo is left with saving suppressed after this
        /// call.
        /// </summary>
        public void Dispose()
        {
            appInfo.SuppressSave();
        }
    }
}
