/*
 * Presents a disc-player input as a player source. GetPlayerInfo reads the speaker's status XML,
 * takes the device name from the audiosourcename element and derives the connected flag from it.
 * It then maps the connection element to play or pause. Every bound property it sets raises a
 * change notification. No commands are sent: PlayCommand is null and TargetPlayStatus is fixed at
 * pause. Name and both image properties are fixed values, and the constructor's service name is
 * exposed only through ServiceName.
 */
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;

namespace WirelessAudio.Services._PlayerViewModels.Sources
{
    public class BDPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region Private Members

        private readonly ISpeakerCommunicator _communicator;
        private bool _deviceConnected;
        private IVolumeViewModel _volumeViewModel;
        private PlayStatuses _playStatus;
        private bool _isActive;
        private bool _isBusy;
        /// <summary>
        /// Assigned once in the constructor and read only by ServiceName; Name returns a resource
        /// string instead.
        /// </summary>
        private readonly string _serviceName = string.Empty;
        private bool _isGrouped = false;
        private bool _isPlayListVisible = true;
        private string _deviceName = string.Empty;

        #endregion Private Members

        #region Properties

        public bool IsPlayListVisible
        {
            // The getter always returns false regardless of the stored value.
            get { return false; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");

                // FindResource throws if no resource is keyed SpeakerLocator; a resource of
                // another type makes the as cast give null.
                var speakerLocator = System.Windows.Application.Current.FindResource("SpeakerLocator") as Helpers.SpeakerLocator;

                // CurrentSpeaker must be a BaseSpeakerViewModel, or the next line throws on null;
                // it is asked to update its queue visibility after the notification above.
                var player = speakerLocator.CurrentSpeaker as WirelessAudio.Devices.BaseSpeakerViewModel;
                player.ChangeQueueVisibility();
            }
        }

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

        public IVolumeViewModel VolumeViewModel {
            get{ return _volumeViewModel; }
            set
            {
                _volumeViewModel = value;
                OnPropertyChanged("VolumeViewModel");
            }
        }

        public PlayStatuses PlayStatus
        {
            get{ return _playStatus; }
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
            get { return "/Resources/Images/SpeakerSources/img_bdplayer_01.png"; }
        }

        #endregion Properties

        #region ctor

        /// <summary>
        /// The volume view model must not be null, since its Communicator is read immediately.
        /// </summary>
        public BDPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;
        }

        #endregion ctor

        #region ICommonPlayer 

        /// <summary>
        /// Null data leaves every property as it was.
        /// </summary>
        public void GetPlayerInfo(XElement data)
        {
            if(data != null)
            {
                // Unlike the HDMI source, the name comes from the audiosourcename element.
                DeviceName = XmlServiceHelper.GetElementValue(data, "audiosourcename");
                // Any non-empty name marks the device connected; an empty or null name marks it
                // disconnected.
                if(string.IsNullOrEmpty(DeviceName))
                    DeviceConnected = false;
                else
                    DeviceConnected = true;

                // Only the exact lowercase text "on" maps to play; anything else, including an
                // empty value, maps to pause.
                PlayStatus = XmlServiceHelper.GetElementValue(data, "connection") == "on" ? PlayStatuses.play : PlayStatuses.pause;
            }
        }

        public string Name
        {
            get
            {
                // A fixed resource string, so every disc-player source shows the same name
                // whatever service name it was given.
                return Resources.Common.ConnectionSource_BDPlayer;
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
                // A bound play button gets no command for this source.
                return null;
            }
        }

        public string Title { get; set; }

        public string Artist { get; set; }

        /// <summary>
        /// Plain auto-property: setting it raises no change notification.
        /// </summary>
        public int TrackPosition { get; set; }

        public bool IsGrouped
        {
            get{ return _isGrouped; }
            set
            {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
            }
        }

        public PlayStatuses TargetPlayStatus
        {
            get
            {
                // Always pause, independent of PlayStatus.
                return PlayStatuses.pause;
            }
        }

        public string ImageSource
        {
            get
            {
                // The same image path as OtherImageSource.
                return "/Resources/Images/SpeakerSources/img_bdplayer_01.png";
            }
        }

        #endregion ICommonPlayer 
    }
}
