/*
 * Holds the choices and results that the setup wizard's slides share: speaker type, connection
 * type, Wi-Fi security type, current wizard section, whether a hub is available, the known MAC
 * list and an IP text. Each bindable setter stores the value and then raises a change notification
 * by name, so views bound to this model refresh whenever a slide updates it.
 */
using System.Collections.Generic;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards
{
    public class ConnectionModel : ViewModelBase
    {
        private ESpeakerType _speakerType;

        private EConnectionType _connectionType;

        private bool _isHubAvailable;

        private EWiFiSecurityType _WiFiSecurityType;

        private EWizardSections _WizardSections;

        private string _ip;

        public ESpeakerType SpeakerType
        {
            get
            {
                return _speakerType;
            }
            set
            {
                _speakerType = value;
                // The notification is raised on every set, even when the value is unchanged. The
                // name string must match the property name, or bound views will not refresh.
                OnPropertyChanged("SpeakerType");
            }
        }
        
        public EConnectionType ConnectionType
        {
            get
            {
                return _connectionType;
            }
            set
            {
                _connectionType = value;
                OnPropertyChanged("ConnectionType");
            }
        }
        public bool IsHubAvailable
        {
            get
            {
                return _isHubAvailable;
            }
            set
            {
                _isHubAvailable = value;
                OnPropertyChanged("IsHubAvailable");
            }
        }
        public EWiFiSecurityType WiFiSecurityType
        {
            get
            {
                return _WiFiSecurityType;
            }
            set
            {
                _WiFiSecurityType = value;
                OnPropertyChanged("WiFiSecurityType");
            }
        }
        public EWizardSections WizardSections
        {
            get
            {
                return _WizardSections;
            }
            set
            {
                _WizardSections = value;
                OnPropertyChanged("WizardSections");
            }
        }

        // The MACs of the speakers and hubs listed when the wizard opened (WizardLauncher.Show).
        public List<string> KnownMacs { get; set; }

        public string IP
        {
            get
            {
                // On the first read while the field is null, this stores the placeholder text and
                // returns it without raising a change notification. Assigning null later makes the
                // next read fall back to the same text.
                return _ip ?? (_ip = "not available");
            }
            set
            {
                _ip = value;
                OnPropertyChanged("IP");
            }
        }
    }
}
