/*
 * Backs a manual network-entry step. The view writes the SSID, password and security type,
 * CanConnect is recomputed from those three values, and the connect command sends all three to the
 * speaker before moving to the completion slide. The security type is kept on the shared
 * ConnectionModel, while the SSID and password stay in private fields.
 */
using MVVM.Base;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiFourthTypeBViewModel : BaseSlideViewModel, IDisposable
    {
        private IWizardSocketCommands wizardController;
        private ICommand _commandConnect;
        private string _ssid = "";
        private string _password = "";

        public WiFiFourthTypeBViewModel(ViewModelBase connectionModel, INavigationService navigationService, ISocketService socketService)
            : base(connectionModel, navigationService)
        {
            // Resolved once from the current address; a later change to ConnectionModel.IP does
            // not redirect this instance.
            wizardController = socketService.GetWizardSocketCommands(ConnectionModel.IP);
        }

        public string SSID
        {
            set
            {
                _ssid = value;
                OnPropertyChanged("CanConnect");
            }
        }

        public string Password
        {
            set
            {
                _password = value;
                OnPropertyChanged("CanConnect");
            }
        }

        public bool CanConnect
        {
            get
            {
                // Example: SSID "Home" with an empty password gives true when the type is None and
                // false for WEP; an empty SSID always gives false.
                bool canconnect = (_ssid.Length > 0);
                canconnect &= (_password.Length > 0 || ConnectionModel.WiFiSecurityType == EWiFiSecurityType.None);

                return canconnect;
            }
        }

        public bool IsPasswordBoxEnabled
        {
            get { return (ConnectionModel.WiFiSecurityType != EWiFiSecurityType.None); }
        }

        public EWiFiSecurityType WiFiSecurityType
        {
            get { return ConnectionModel.WiFiSecurityType; }
            set
            {
                // Stored on the shared ConnectionModel, then both dependent properties are raised
                // so the password box and the connect button follow the new type.
                ConnectionModel.WiFiSecurityType = value;
                OnPropertyChanged("IsPasswordBoxEnabled");
                OnPropertyChanged("CanConnect");
            }
        }

        public Dictionary<EWiFiSecurityType, string> SecurityEnumStringDict
        {
            get
            {
                // A fresh dictionary is built on every read, and its values are the exact labels
                // passed to the speaker, so editing one changes what the connect request carries.
                return new Dictionary<EWiFiSecurityType, string>
                  {
                      { EWiFiSecurityType.None, "None" },
                      { EWiFiSecurityType.WEP, "WEP" },
                      { EWiFiSecurityType.WPA_WPA2_FT_PSK, "WPA/WPA2/FT PSK" },
                      { EWiFiSecurityType._8021xEAP, "802.1x EAP" },
                  };
            }
        }

        public ICommand CommandConnect { get { return _commandConnect ?? (_commandConnect = new Command(OnExecuteCommandConnect)); } }
        private void OnExecuteCommandConnect(object obj)
        {
            wizardController.ConnectAPManualy(_ssid, _password, SecurityEnumStringDict[ConnectionModel.WiFiSecurityType]);
            CommandNavigate.Execute(SlideTypes.WiFiSetupCompleted);
        }

        public void Dispose()
        {
        }
    }
}
