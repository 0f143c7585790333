/*
 * Holds a speaker's default display name and its icon, given as both an index and a path, and
 * raises a property-change notification on each set so bound views refresh. The parameterless
 * constructor leaves the name and path null and the index zero. The three-argument constructor
 * sets the fields directly, without raising notifications.
 */
namespace WirelessAudio.Helpers {
    using WirelessAudio.PrimitivesMVVM;

    public class SpeakerInfo : ViewModelBase {
        private string _defaultSpeakerName;
        private int _iconIndex;
        private string _iconPath;

        public SpeakerInfo() { }

        public SpeakerInfo(string defaultSpeakerName, int iconIndex, string iconPath) {
            _defaultSpeakerName = defaultSpeakerName;
            _iconIndex = iconIndex;
            _iconPath = iconPath;
        }

        public string DefaultSpeakerName {
            get { return _defaultSpeakerName; }
            set {
                _defaultSpeakerName = value;
                OnPropertyChanged("DefaultSpeakerName");
            }
        }

        public int IconIndex {
            get { return _iconIndex; }
            set {
                _iconIndex = value;
                OnPropertyChanged("IconIndex");
            }
        }

        public string IconPath {
            get { return _iconPath; }
            set {
                _iconPath = value;
                OnPropertyChanged("IconPath");
            }
        }
    }
}
