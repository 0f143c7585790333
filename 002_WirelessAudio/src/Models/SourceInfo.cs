/*
 * Describes one selectable audio source: its address, name, images, texts, connection type and
 * display order. Only IsChecked and DeviceConnected raise change events, and they do so on every
 * assignment. The rest are plain auto-properties, so bound views do not see changes to them after
 * the binding has read them.
 */
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models.Enums;


namespace WirelessAudio.Models
{
    public class SourceInfo : ViewModelBase
    {
        private bool _isChecked;
        private bool _deviceConnected;

        public string SourceIp { get; set; }

        public string SourceMac { get; set; }

        public string SourceName { get; set; }

        public string SourceMultiChInfo { get; set; }

        public string Image { get; set; }

        public string OSImage { get; set; }

        public string ImageSelected { get; set; }

        public string Header { get; set; }

        public string Description { get; set; }

        public ConnectionType SourceType { get; set; }

        public bool IsChecked {
            get {
                return _isChecked;
            }
            set {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool DeviceConnected {
            get { return _deviceConnected; }
            set
            {
                _deviceConnected = value;
                OnPropertyChanged("DeviceConnected");
            }
        }
        public int Order { get; set; }
    }
}
