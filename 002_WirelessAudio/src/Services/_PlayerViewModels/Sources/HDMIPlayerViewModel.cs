/*
 * Presents an HDMI input as a player source for the speaker view. GetPlayerInfo reads the
 * speaker's status XML and sets the device name, a connected flag and a play or pause status. Each
 * of these goes through a property that raises a change notification for bindings. Nothing here
 * sends commands to the speaker: PlayCommand returns null and TargetPlayStatus is fixed at pause.
 * Title, Artist and TrackPosition are plain auto-properties that raise no notification.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;

namespace WirelessAudio.Services._PlayerViewModels.Sources
{
    public class HDMIPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region Private Members

        private readonly ISpeakerCommunicator _communicator;
        private string _deviceName = string.Empty;
        private bool _deviceConnected;
        private IVolumeViewModel _volumeViewModel;
        private PlayStatuses _playStatus;
        private bool _isActive;
        private bool _isBusy;
        /// <summary>
        /// Set only by the constructor; both ServiceName and Name return it.
        /// </summary>
        private readonly string _serviceName = string.Empty;
        private bool _isGrouped = false;
        private bool _isPlayListVisible = true;

        #endregion Private Members

        #region Properties

        public bool DeviceConnected
        {
            get { return _deviceConnected; }
            set
            {
                _deviceConnected = value;
                OnPropertyChanged("DeviceConnected");
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        public bool IsPlayListVisible
        {
            // The getter always returns false whatever the setter stored, so a bound playlist is
            // always reported hidden for this source.
            get { return false; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");

                // FindResource throws if no resource is keyed SpeakerLocator; a resource of
                // another type makes the as cast give null.
                var speakerLocator = System.Windows.Application.Current.FindResource("SpeakerLocator") as Helpers.SpeakerLocator;

                // The current speaker must be a BaseSpeakerViewModel, or the cast gives null and
                // the next line throws; it is told to update its queue visibility after the
                // notification above.
                var player = speakerLocator.CurrentSpeaker as WirelessAudio.Devices.BaseSpeakerViewModel;
                player.ChangeQueueVisibility();
            }
        }

        public IVolumeViewModel VolumeViewModel
        {
            get { return _volumeViewModel; }
            set
            {
                _volumeViewModel = value;
                OnPropertyChanged("VolumeViewModel");
            }
        }

        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;
                OnPropertyChanged("PlayStatus");
            }
        }

        public string ServiceName { get { return _serviceName; } }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string OtherImageSource {
            get { return "/Resources/Images/SpeakerSources/img_hdmi_01.png"; }
        }

        #endregion Properties

        #region ctor

        /// <summary>
        /// The volume view model must not be null, because its Communicator is read here; the same
        /// communicator object is kept rather than a new one created.
        /// </summary>
        public HDMIPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;
        }

        #endregion ctor

        #region ICommonPlayer

        /// <summary>
        /// Null data changes nothing and keeps the previous values. Otherwise every call replaces
        /// DeviceName with what the status XML holds.
        /// </summary>
        public void GetPlayerInfo(XElement data)
        {
            if(data != null)
            {
                DeviceName = XmlServiceHelper.GetElementValue(data, "devicename");
                // Connection follows the name alone: any non-empty name marks the device
                // connected, while an empty or null name marks it disconnected.
                if(string.IsNullOrEmpty(DeviceName))
                    DeviceConnected = false;
                else
                    DeviceConnected = true;

                // Only the exact lowercase text "on" maps to play; "off", any other text or an
                // empty value all map to pause.
                PlayStatus = XmlServiceHelper.GetElementValue(data, "connection") == "on" ? PlayStatuses.play : PlayStatuses.pause;
            }
        }

        /// <summary>
        /// Returns the service name passed to the constructor, not a resource string.
        /// </summary>
        public string Name
        {
            get
            {
                return _serviceName;
            }
        }

        public string Text
        {
            get
            {
                return Resources.Common.ConnectionSource_Ready;
            }
        }

        public System.Windows.Input.ICommand PlayCommand
        {
            get
            {
                // With no command, a bound play button has nothing to run for this source.
                return null;
            }
        }

        public string Title { get; set; }

        public string Artist { get; set; }

        public bool IsGrouped
        {
            get{ return _isGrouped; }
            set
            {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
            }
        }

        public int TrackPosition
        {
            get;
            set;
        }

        public PlayStatuses TargetPlayStatus
        {
            get
            {
                // Always pause, whatever PlayStatus holds.
                return PlayStatuses.pause;
            }
        }

        #endregion ICommonPlayer
    }
}
