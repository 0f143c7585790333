/*
 * Presents the DIN input as a player for the speaker UI through the ICommonPlayer members.
 * GetPlayerInfo sets, in this order, DeviceName from the speaker's status XML, DeviceConnected
 * from whether that name is non-empty, and PlayStatus from the connection element. Each backed
 * setter stores its value and raises a notification named after the property, even when the value
 * is unchanged. The command, target status, images and texts are fixed, and the track fields are
 * auto-properties without notification.
 */
namespace WirelessAudio.Services._PlayerViewModels.Sources
{
    using System.Windows;
    using System.Windows.Input;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.Devices;
    using WirelessAudio.Helpers;
    using WirelessAudio.Models.Enums;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services._Helpers;
    using WirelessAudio.ViewModels;
    using WirelessAudio.Views.UserControls.Player;
    using Resources = Resources.Common;

    public class DINPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region Private Fields
        private readonly ISpeakerCommunicator _communicator;

        private IVolumeViewModel _volumeViewModel;
        private PlayStatuses _playStatus;
        private bool _isActive;
        private bool _isBusy;
        private bool _isGrouped;
        private bool _deviceConnected;
        private bool _isPlayListVisible = true;
        private string _deviceName = string.Empty;
        private readonly string _serviceName = string.Empty;
        #endregion

        public DINPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            // volumeViewModel has to be non-null, because its communicator is read here.
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;
        }

        public void GetPlayerInfo(System.Xml.Linq.XElement data)
        {
            // A null element leaves the previous state untouched.
            if (data != null)
            {
                DeviceName = XmlServiceHelper.GetElementValue(data, "devicename");
                // Uses the name just read back from the property: null or empty gives false, and
                // any other text gives true.
                DeviceConnected = !string.IsNullOrEmpty(DeviceName);
                // Independent of the name: connection "on" gives play, and anything else gives
                // pause.
                PlayStatus = XmlServiceHelper.GetElementValue(data, "connection") == "on" ? PlayStatuses.play : PlayStatuses.pause;
            }
        }

        #region Public Properties

        public bool IsPlayListVisible
        {
            get
            {
                // Always false, regardless of the value the setter stores.
                return false;
            }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                // The setter forwards the change to the current speaker taken from the
                // application's "SpeakerLocator" resource. The resource must be present, and its
                // current speaker must be a BaseSpeakerViewModel.
                var loc = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var speaker = loc.CurrentSpeaker as BaseSpeakerViewModel;
                speaker.ChangeQueueVisibility();
            }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        public IVolumeViewModel VolumeViewModel
        {
            get
            {
                return _volumeViewModel;
            }
            // A new volume view model set here does not change the communicator kept from
            // construction.
            set
            {
                _volumeViewModel = value;
                OnPropertyChanged("VolumeViewModel");
            }
        }

        public PlayStatuses PlayStatus
        {
            get
            {
                return _playStatus;
            }
            set
            {
                _playStatus = value;
                OnPropertyChanged("PlayStatus");
            }
        }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
        }

        /// <summary>
        /// IsActive, IsBusy and IsGrouped are only ever set by code outside this class.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string OtherImageSource
        {
            get { return "/Resources/Images/SpeakerSources/img_din_01.png"; }
        }

        public string Name
        {
            get { return Resources.ConnectionSource_DIN; }
        }

        public string Text
        {
            // Name and Text come from fixed resource strings and do not reflect DeviceConnected.
            get { return Resources.ConnectionSource_Ready; }
        }

        public ICommand PlayCommand
        {
            get
            {
                return null;
            }
        }

        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Title, Artist and TrackPosition are never filled from the status XML.
        /// </summary>
        public string Artist { get; set; }

        public int TrackPosition
        {
            get;
            set;
        }

        public bool IsGrouped
        {
            get
            {
                return _isGrouped;
            }
            set
            {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
            }
        }

        public bool DeviceConnected
        {
            get
            {
                return _deviceConnected;
            }
            set
            {
                _deviceConnected = value;
                OnPropertyChanged("DeviceConnected");
            }
        }

        public PlayStatuses TargetPlayStatus
        {
            // Pause in every case, independent of PlayStatus.
            get { return PlayStatuses.pause; }
        }
        #endregion
    }
}
