/*
 * Drives a USB source on the speaker. Commands queue request strings built by RequestsFactoryUic
 * on the shared communicator, and the speaker's replies come back as events whose handlers update
 * the bound properties. The constructor subscribes those handlers and asks for the current repeat
 * mode, so RepeatMode is filled from the reply rather than set locally. Play and pause change
 * PlayStatus at once and mark the view busy; the next playback-status event replaces PlayStatus
 * with the speaker's value and clears IsBusy. GetPlayerInfo fills connection state, title and
 * artist from the status XML.
 */
using System;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;
using Command = MVVM.Base.Command;

namespace WirelessAudio.Services._PlayerViewModels.Sources
{
    public class UsbPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region Private Members

        private readonly ISpeakerCommunicator _communicator;
        private IVolumeViewModel _volumeViewModel;
        private readonly string _serviceName;
        private string _deviceName = string.Empty;
        private bool _deviceConnected;
        private bool _isGrouped = false;
        private bool _isActive;
        private PlayStatuses _playStatus;

        private string _thumbnail;
        private string _artist;
        private string _title = string.Empty;
        private int _trackPosition;

        /// <summary>
        /// Holds 0 off, 1 random, 2 one, 3 all; OnUsbRepeatMode and ParseRepeateMode use the same
        /// numbering in opposite directions.
        /// </summary>
        private int _repeateMode;
        private bool _shuffleMode;
        private bool _isBusy;
        private ICommand _setRepeatModeCommand;
        private ICommand _setShuffleModeCommand;
        private ICommand _playCommand;
        private ICommand _playPreviousSong;
        private ICommand _playNextSong;
        private bool _isPlayListVisible = true;

        #endregion Private Members

        #region ctor

        /// <summary>
        /// The volume view model must not be null, since its Communicator is read at once and used
        /// to subscribe the four handlers below.
        /// </summary>
        public UsbPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;

            _communicator.SpeakerResponseEventProvider.OnUsbPlaybackStatus += UsbPlaybackStatus;
            _communicator.SpeakerResponseEventProvider.OnUsbTrickMode += UsbTrickMode;
            _communicator.SpeakerResponseEventProvider.OnUsbRepeatMode += OnUsbRepeatMode;
            _communicator.SpeakerResponseEventProvider.OnLastMusicEventResponse += LastMusicEvent;
            // Queues a repeat-mode query during construction; the speaker's reply reaches
            // OnUsbRepeatMode, which sets RepeatMode.
            SendRequestUic(RequestsFactoryUic.GetUsbRepeatMode());
        }

        /// <summary>
        /// Every request from this class goes through here onto the communicator's queue. Priority
        /// defaults to Normal and filterSameRequests to false, and no call here overrides either.
        /// </summary>
        private void SendRequestUic(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        #endregion ctor

        #region Properties

        public bool IsPlayListVisible
        {
            // The getter always returns false regardless of the stored value.
            get { return false; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");

                // FindResource throws if no resource is keyed SpeakerLocator. The current speaker
                // must be a BaseSpeakerViewModel, or a cast gives null and ChangeQueueVisibility
                // throws.
                var speakerLocator = System.Windows.Application.Current.FindResource("SpeakerLocator") as Helpers.SpeakerLocator;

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

        public bool IsGrouped
        {
            get { return _isGrouped; }
            set
            {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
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

        public string ServiceName
        {
            get { return _serviceName; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;
                OnPropertyChanged("PlayStatus");
                // TargetPlayStatus is computed from PlayStatus, so it is announced with every
                // PlayStatus change and a bound play/pause button updates.
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        public PlayStatuses TargetPlayStatus
        {
            get
            {
                // Gives the opposite action: play for pause, stop or any other non-play status,
                // and pause only while playing.
                if (PlayStatus != PlayStatuses.play )
                    return PlayStatuses.play;

                return PlayStatuses.pause;
            }
        }

        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public int TrackPosition
        {
            get { return _trackPosition; }
            set
            {
                _trackPosition = value;
                OnPropertyChanged("TrackPosition");
            }
        }

        public int RepeatMode
        {
            get { return _repeateMode; }
            set
            {
                _repeateMode = value;
                OnPropertyChanged("RepeatMode");
            }
        }

        public bool ShuffleMode
        {
            get { return _shuffleMode; }
            set
            {
                _shuffleMode = value;
                OnPropertyChanged("ShuffleMode");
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
            get { return "/Resources/Images/SpeakerSources/img_usb_01.png"; }
        }

        public string Name
        {
            get { return _serviceName; }
        }

        public string Text
        {
            get { return Resources.Common.ConnectionSource_Ready; }
        }

        #endregion Properties

        #region ICommands

        public ICommand SetRepeatModeCommand
        {
            // Created on first read and reused afterwards, so bindings always receive one command
            // instance.
            get { return _setRepeatModeCommand ?? (_setRepeatModeCommand = new STARelayCommand(ExecuteSetRepeatModeCommand)); }
        }

        private void ExecuteSetRepeatModeCommand(object parameter)
        {
            // Steps to the next mode and wraps: 0 gives 1, 1 gives 2, 2 gives 3, and 3 or more
            // gives 0. For example, RepeatMode 1 (random) becomes 2 and is sent as "one".
            int repeteTemp = RepeatMode;

            if (repeteTemp >= 3)
                repeteTemp = 0;
            else
                repeteTemp++;

            // RepeatMode is not changed here; it changes only when the speaker's reply reaches
            // OnUsbRepeatMode.
            SendRequestUic(RequestsFactoryUic.SetUsbRepeatMode(ParseRepeateMode(repeteTemp).ToString()));
        }

        public ICommand SetShuffleModeCommand
        {
            get { return _setShuffleModeCommand ?? (_setShuffleModeCommand = new STARelayCommand(ExecuteSetShuffleModeCommand)); }
        }

        private void ExecuteSetShuffleModeCommand(object parameter)
        {
            // ShuffleMode follows the speaker's repeat mode (OnUsbRepeatMode). Turning shuffle on
            // sends "random" through the repeat-mode request, and turning it off sends "off".
            bool shuffleTemp = !ShuffleMode;
            SendRequestUic(RequestsFactoryUic.SetUsbRepeatMode(ParseShuffleMode(shuffleTemp)));
        }

        #endregion ICommands

        #region ICommonPlayer

        public ICommand PlayCommand
        {
            get
            {
                // Created once on first read and reused.
                return _playCommand ?? (_playCommand = new Command(PlayExecuteCommand));
            }
        }

        private void PlayExecuteCommand(object parameter)
        {
            // Stays true until GetPlayStatus handles the next playback-status event.
            IsBusy = true;
            // The request is queued first and PlayStatus is set at once, so the button flips
            // before the speaker confirms; a later status event replaces it. Any status other than
            // play, stop or pause sends nothing but still leaves IsBusy true.
            switch (_playStatus)
            {
                case PlayStatuses.play:
                    SendRequestUic(RequestsFactoryUic.SetUsbPlaybackControl("pause"));
                    PlayStatus = PlayStatuses.pause;
                    break;
                case PlayStatuses.stop:
                case PlayStatuses.pause:
                    SendRequestUic(RequestsFactoryUic.SetUsbPlaybackControl("play"));
                    PlayStatus = PlayStatuses.play;
                    break;
            }
        }

        public ICommand RewindCommand
        {
            get
            {
                return _playPreviousSong ??
                (_playPreviousSong = new STARelayCommand(ExecutePlayPreviousSong));
            }
        }

        private void ExecutePlayPreviousSong(object parameter)
        {
            // Only queues the "previous" request; no local property changes here.
            SendRequestUic(RequestsFactoryUic.SetUsbTrickMode("previous"));
        }

        public ICommand ForwardCommand
        {
            get
            {
                return _playNextSong ??
                (_playNextSong = new STARelayCommand(ExecutePlayNextSong));
            }
        }

        private void ExecutePlayNextSong(object parameter)
        {
            // Only queues the "next" request; no local property changes here.
            SendRequestUic(RequestsFactoryUic.SetUsbTrickMode("next"));
        }

        private void UsbTrickMode(XElement parameter)
        {

        }

        /// <summary>
        /// Maps the speaker's repeat text back to a number, the inverse of ParseRepeateMode; for
        /// example, "one" becomes 2. A null element is ignored. The match against enum names is
        /// case-sensitive, and unrecognised text leaves RepeatMode unchanged.
        /// </summary>
        private void OnUsbRepeatMode(XElement parameter)
        {
            XElement root = parameter;

            if (root == null)
                return;

            string repeateMode = XmlServiceHelper.GetElementValue(root, "repeat");

            if (repeateMode == Models.Enums.RepeateMode.off.ToString())
                RepeatMode = 0;
            else if (repeateMode == Models.Enums.RepeateMode.random.ToString())
                RepeatMode = 1;
            else if (repeateMode == Models.Enums.RepeateMode.one.ToString())
                RepeatMode = 2;
            else if (repeateMode == Models.Enums.RepeateMode.all.ToString())
                RepeatMode = 3;
            ShuffleMode = RepeatMode == 1;

        }

        /// <summary>
        /// Null data changes nothing. Otherwise IsActive and DeviceConnected are both true only
        /// when connection is exactly "on", and Artist is replaced on every call.
        /// </summary>
        public void GetPlayerInfo(XElement data)
        {
            if (data != null)
            {
                string deviceConnection = XmlServiceHelper.GetElementValue(data, "connection");
                IsActive = DeviceConnected = (deviceConnection == "on");
                Artist = XmlServiceHelper.GetElementValue(data, "artist");

                // Title depends on the connection value. "off" shows the not-connected text and
                // "nofile" the no-file text. "on" shows the track title, or the Connected text
                // when the title is empty. An empty value shows the track title only when one
                // exists. Any other value, or an empty value without a title, keeps the previous
                // Title.
                if (deviceConnection == "off")
                {
                    Title = Resources.Common.COM_SID_NOT_CONNECTED_KR_NOT;
                }
                else if (deviceConnection == "nofile")
                {
                    Title = Resources.Common.HTS_SID_NO_FILE;
                }
                else if (deviceConnection == "on")
                {
                    string musicTitle = XmlServiceHelper.GetElementValue(data, "title");

                    if (!string.IsNullOrEmpty(musicTitle))
                        Title = musicTitle;
                    else
                        Title = Resources.Common.Connected;
                }
                else if (deviceConnection == "")
                {
                    string musicTitle = XmlServiceHelper.GetElementValue(data, "title");

                    if (!string.IsNullOrEmpty(musicTitle))
                        Title = musicTitle;
                }
            }
            return;
        }

        private void UsbPlaybackStatus(XElement parameter)
        {
            // Null events are dropped; everything else is parsed by GetPlayStatus.
            if (parameter == null)
                return;

            GetPlayStatus(parameter);
        }

        private void LastMusicEvent(object parameter)
        {
            // The event passes an object, so anything that is not an XElement is ignored.
            XElement root = parameter as XElement;

            if (root == null)
                return;

            // Marks playback stopped, which also makes TargetPlayStatus report play.
            PlayStatus = PlayStatuses.stop;
        }

        private void GetPlayStatus(XElement root)
        {
            PlayStatuses playStatus = PlayStatuses.play;

            // The playstatus text must match an enum name in exact case, because TryParse is
            // called without ignoreCase; for example, "pause" gives pause. Text that does not
            // parse falls back to play.
            if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out playStatus))
                PlayStatus = playStatus;
            else
                PlayStatus = PlayStatuses.play;

            // Clears the busy flag on every status event, including events not caused by a click
            // here.
            IsBusy = false;
        }

        /// <summary>
        /// false gives "off" and true gives "random", the same strings that OnUsbRepeatMode reads
        /// back as 0 and 1.
        /// </summary>
        private string ParseShuffleMode(bool value)
        {
            if (value == false)
                return Models.Enums.RepeateMode.off.ToString();

            return Models.Enums.RepeateMode.random.ToString();
        }

        private Models.Enums.RepeateMode ParseRepeateMode(int value)
        {
            switch (value)
            {
                // Every value outside 1 to 3, including 0 and negatives, maps to off; for example,
                // 4 gives off.
                default:
                    return Models.Enums.RepeateMode.off;

                case 1:
                    return Models.Enums.RepeateMode.random;

                case 2:
                    return Models.Enums.RepeateMode.one;

                case 3:
                    return Models.Enums.RepeateMode.all;
            }
        }

        #endregion ICommonPlayer 
    }
}
