/*
 * Bindable record of a speaker's settings and identity. Every setter stores the value and then
 * raises OnPropertyChanged with its own name. It does this even when the value is unchanged, so
 * bound views refresh on each assignment. The properties are independent: setting one never
 * updates another.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models
{
    public class SpeakerInfo : ViewModelBase
    {
        public string Name
        {
            get { return this._name; }
            // The string passed to OnPropertyChanged must match the property name exactly, or
            // bindings will not refresh. This holds for every setter here.
            set { this._name = value; OnPropertyChanged("Name"); }
        }
        private string _name;
        /// <summary>
        /// IconIndex and IconPath are separate values, so setting one does not derive or change the
        /// other.
        /// </summary>
        public int IconIndex
        {
            get { return this._iconIndex; }
            set { this._iconIndex = value; OnPropertyChanged("IconIndex"); }
        }
        private int _iconIndex;

        public string IconPath
        {
            get { return this._iconPath; }
            set { this._iconPath = value; OnPropertyChanged("IconPath"); }
        }
        private string _iconPath;

        public bool LedStatus
        {
            get { return this._ledStatus; }
            set { this._ledStatus = value; OnPropertyChanged("LedStatus"); }
        }
        private bool _ledStatus;

        public bool SoundFeedbackStatus
        {
            get { return this._soundFeedbackStatus; }
            set { this._soundFeedbackStatus = value; OnPropertyChanged("SoundFeedbackStatus"); }
        }
        private bool _soundFeedbackStatus;

        /// <summary>
        /// Stored as text exactly as given, with no parsing or comparison.
        /// </summary>
        public string SoftwareVersion
        {
            get { return this._softwareVersion; }
            set { this._softwareVersion = value; OnPropertyChanged("SoftwareVersion"); }
        }
        private string _softwareVersion;

        public bool AutoUpdateStatus
        {
            get { return this._autoUpdateStatus; }
            set { this._autoUpdateStatus = value; OnPropertyChanged("AutoUpdateStatus"); }
        }
        private bool _autoUpdateStatus;

        public bool LinkMateOutputStatus
        {
            get { return this._linkMateOutputStatus; }
            set { this._linkMateOutputStatus = value; OnPropertyChanged("LinkMateOutputStatus"); }
        }
        private bool _linkMateOutputStatus;

        public bool NetworkStandByModeStatus
        {
            get { return this._networkStandByModeStatus; }
            set { this._networkStandByModeStatus = value; OnPropertyChanged("NetworkStandByModeStatus"); }
        }
        private bool _networkStandByModeStatus;
    }
}
