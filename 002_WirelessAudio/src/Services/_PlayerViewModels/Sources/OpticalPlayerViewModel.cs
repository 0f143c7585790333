/*
 * Presents the optical input as a player source for the view: a view model that exposes fixed
 * labels and an image path, plus a device name and play status read from XML. The volume view
 * model passed to the constructor supplies the speaker communicator, and the service name is fixed
 * at construction. GetPlayerInfo turns an XML element into state: it sets DeviceName, derives
 * DeviceConnected from it, and maps the connection element to PlayStatus. Most setters raise a
 * property-change notification so bound controls refresh.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.ViewModels;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Models.Enums;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using System.Windows.Input;

namespace WirelessAudio.Services._PlayerViewModels.Sources
{
    public class OpticalPlayerViewModel : ViewModelBase, Views.UserControls.Player.ICommonPlayer
    {
        /// <summary>
        /// Captured once from the volume view model in the constructor.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        private string _deviceName = string.Empty;
        private readonly string _serviceName = string.Empty;
        private bool _deviceConnected;
        private bool _isPlayListVisible;
        private IVolumeViewModel _volumeViewModel;
        private PlayStatuses _playStatus;
        private bool _isActive;
        private bool _isBusy;
        private bool _isGrouped;

        public OpticalPlayerViewModel(
            IVolumeViewModel volumeViewModel,
            string serviceName
        )
        {
            _volumeViewModel = volumeViewModel;
            // Read only here, so assigning a new VolumeViewModel later leaves _communicator
            // pointing at the first one's communicator.
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;
        }

        /// <summary>
        /// A null element changes nothing, so the earlier name, connection and status stay as they
        /// were.
        /// </summary>
        public void GetPlayerInfo(XElement data)
        {
            if (data != null)
            {
                DeviceName = XmlServiceHelper.GetElementValue(data, "devicename");
                // A null or empty device name counts as disconnected; for example "" gives
                // DeviceConnected false, and any non-empty name gives true.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceConnected = false;
                }
                else
                {
                    DeviceConnected = true;
                }
  
                // Only the exact text "on" maps to play; any other value, including "On" or a
                // missing element, gives pause.
                PlayStatus = (XmlServiceHelper.GetElementValue(data, "connection") == "on") ? PlayStatuses.play : PlayStatuses.pause; 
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

        public bool IsPlayListVisible
        {
            get
            {
                return _isPlayListVisible;
            }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                // After notifying bindings, the setter also asks the application's current speaker
                // to change its queue visibility. It needs a SpeakerLocator resource under that
                // key and a current speaker of type BaseSpeakerViewModel, because both casts use
                // as and the call on the next lines would otherwise run on null.
                var locator = System.Windows.Application.Current.FindResource("SpeakerLocator") as WirelessAudio.Helpers.SpeakerLocator;
                WirelessAudio.Devices.BaseSpeakerViewModel speaker = locator.CurrentSpeaker as WirelessAudio.Devices.BaseSpeakerViewModel;
                speaker.ChangeQueueVisibility();
            }

        }

        #region Player Implementation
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
        #endregion ICommon Player Implementation

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
        }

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

        /// <summary>
        /// Fixed image path for the optical source, independent of any device state.
        /// </summary>
        public string OtherImageSource
        {
            get
            {
                return "/Resources/Images/SpeakerSources/img_optical_01.png";
            }
        }


        public string Name
        {
            get
            {
                return Resources.Common.ConnectionSource_Optical;
            }
        }

        public string Text
        {
            get
            {
                return Resources.Common.ConnectionSource_Ready;
            }

        }

        /// <summary>
        /// No play action is offered for this source; the getter always returns null.
        /// </summary>
        public System.Windows.Input.ICommand PlayCommand
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Title, Artist and TrackPosition are plain auto-properties that raise no change
        /// notification, so bindings do not see later assignments.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        public string Artist
        {
            get;
            set;
        }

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

        /// <summary>
        /// Always pause, whatever PlayStatus currently holds.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get
            {
                return PlayStatuses.pause;
            }
        }
    }
}
