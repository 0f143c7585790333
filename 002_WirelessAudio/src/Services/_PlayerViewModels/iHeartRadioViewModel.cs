/*
 * Drives a radio-style player screen for one service. The constructor takes the communicator from
 * the volume view model, registers PlaybackStatus, LikeStatus and TrackExplain handlers under keys
 * prefixed with the service name, and queues a radio-info request. XML replies fill track
 * metadata, favourite and like state, and PlayStatus, mainly through the public GetPlayerInfo. A
 * one-second timer, switched on only by the PlayStatus setter when the status is play, advances
 * TrackPosition on the UI dispatcher until it reaches TrackLength. User commands change state
 * locally and enqueue requests through the communicator's queue manager; setting LikeStatus sends
 * its own request.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using MVVM.Base;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;
using STARelayCommand = WirelessAudio.PrimitivesMVVM.STARelayCommand;

namespace WirelessAudio.Services._PlayerViewModels
{
    internal class iHeartRadioViewModel : ViewModelBase, Views.UserControls.Player.ICommonPlayer
    {
        /// <summary>
        /// Shared with the volume view model; every registration and request in this class goes
        /// through it.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        private string _currentArtist = string.Empty;
        private string _currentTitle = string.Empty;
        private string _currentAlbum = string.Empty;
        private IVolumeViewModel _volumeViewModel;
        private readonly string _serviceName;
        private string _mediaId;
        private bool _isPlayListVisible;
        private bool _isFavorite;

        private ICommand _showPlayerMenuCommand;
        private ICommand _playCommand;
        private ICommand _skipCommand;
        private ICommand _favoriteCommand;
        private ICommand _equalizerCommand;
        private ICommand _showNowPlaying;
        private ICommand _objectDropCommand;

        private ICommand _likeCommand;
        private ICommand _dislikeCommand;
        private ICommand _scanCommand;

        private bool _isGrouped;
        /// <summary>
        /// Starts as "station", so while playing TargetPlayStatus offers stop rather than pause
        /// unless StreamType is changed.
        /// </summary>
        private string _stream = "station";
        private PlayStatuses _playStatus;
        private string _thumbnail;
        private string _artist;
        private string _title;
        private string _album = string.Empty;
        private int _trackPosition = 0;
        /// <summary>
        /// Starts at 1 so that, before track info arrives, the first timer tick reaches the length
        /// and stops the timer.
        /// </summary>
        private int _trackLength = 1;
        private bool _showMenu;
        /// <summary>
        /// Null means neither liked nor disliked; the LikeStatus setter sends no request for it.
        /// </summary>
        private bool? _likeStatus = null;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a worker thread, which is why Elapsed marshals its
        /// work to the dispatcher.
        /// </summary>
        private Timer _timer = new Timer(1000) { Enabled = false };
        private bool _isBusy;

        public iHeartRadioViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            this._volumeViewModel = volumeViewModel;
            this._communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;
            // Uses the same service-name prefix as RegisterCallBack, so each service's instance
            // gets its own key.
            _communicator.Register(_serviceName + "PlaybackStatus", new STARelayCommand(PlaybackStatus));
            // Initialize uses _communicator and _serviceName, so it has to run after both are
            // assigned.
            Initialize();
            _timer.Elapsed += Elapsed;
        }

        /// <summary>
        /// Setting this, even to an unchanged value, also makes the current speaker from the
        /// SpeakerLocator resource call ChangeQueueVisibility.
        /// </summary>
        public bool IsPlayListVisible
        {
            get { return _isPlayListVisible; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                var locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var device = locator.CurrentSpeaker as BaseSpeakerViewModel;
                device.ChangeQueueVisibility();
            }
        }

        private void Initialize()
        {
            RegisterCallBack("LikeStatus", new RelayCommand(LikeStatusResponseHandler));
            RegisterCallBack("TrackExplain", new RelayCommand(WhyThisTrackResponseHandler));
            // Asks the device for the current radio info once, at Normal priority.
            SendRequest(RequestsFactoryPandora.GetRadioInfo(), ActionPriority.Normal);
        }

        private void RegisterCallBack(string key, ICommand command)
        {
            _communicator.Register(_serviceName + key, command);
        }

        /// <summary>
        /// By default requests go in at Normal priority, and identical requests are not filtered
        /// out.
        /// </summary>
        private void SendRequest(string request, ActionPriority priority = ActionPriority.Normal,
                                 bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// The increment runs on the UI thread. Enabled is checked again there because a pause or
        /// skip may have turned the timer off between the tick and the dispatch, and a stale tick
        /// must not move the position.
        /// </summary>
        private void Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_timer.Enabled)
                    TrackPosition += 1;
            }));
        }

        /// <summary>
        /// Maps likestatus "0" to false, "1" to true and anything else to null. Because this goes
        /// through the LikeStatus setter, a changed true or false value also queues a SetLikeStatus
        /// request.
        /// </summary>
        private void LikeStatusResponseHandler(object e)
        {
            var element = e as XElement;

            if (element != null)
            {
                var item = element.Element("response");

                if (XmlServiceHelper.GetElementAttrValue(item, "result") == "ok")
                {
                    if (XmlServiceHelper.GetElementValue(item, "likestatus") == "0")
                        LikeStatus = false;
                    else if (XmlServiceHelper.GetElementValue(item, "likestatus") == "1")
                        LikeStatus = true;
                    else
                        LikeStatus = null;
                }

                // Reads the same result attribute again; for any result other than "ok", the
                // errmessage of the response element is shown.
                if (!IsPositiveResponse(element))
                {
                    var message = XmlServiceHelper.GetElementValue(item, "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, message));
                }
            }
        }

        /// <summary>
        /// Does nothing when root is null. The play status is posted to the dispatcher, so it may
        /// be applied after the metadata below. TrackLength is updated, but TrackPosition is not
        /// reset here.
        /// </summary>
        public void GetPlayerInfo(XElement root)
        {
            if (root == null) return;
            GetPlayStatus(root);

            Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");
            Artist = XmlServiceHelper.GetElementValue(root, "artist");
            Title = XmlServiceHelper.GetElementValue(root, "title");
            Album = XmlServiceHelper.GetElementValue(root, "album");
            TrackLength = XmlServiceHelper.GetIntValue(root, "tracklength");
            // Kept for ExecuteFavoriteCommand, which removes the preset by this id.
            _mediaId = XmlServiceHelper.GetElementValue(root, "mediaid");
            IsFavorite = IsFavoriteConverter(XmlServiceHelper.GetElementValue(root, "allowfeedback"));

            // Assigning through the setter queues a SetLikeStatus request whenever the value
            // changes to true or false.
            if (XmlServiceHelper.GetElementValue(root, "likestatus") == "1")
                LikeStatus = true;
            else if (XmlServiceHelper.GetElementValue(root, "likestatus") == "0")
                LikeStatus = false;
            else
                LikeStatus = null;
                
            // The setter returns without notifying when the value is unchanged, so this forces
            // bindings to refresh anyway.
            OnPropertyChanged("LikeStatus");

            IsBusy = false;
        }

        /// <summary>
        /// Handler for pushed playback-status messages; a parameter that is not an XElement is
        /// ignored.
        /// </summary>
        private void PlaybackStatus(object parameter)
        {
            var root = parameter as XElement;

            if (root == null)
                return;

            GetPlayStatus(root);
        }
        /// <summary>
        /// Enum.TryParse is case-sensitive here, so an unrecognised playstatus text falls back to
        /// play. The status is posted with BeginInvoke, while IsBusy is cleared right away, before
        /// the posted update runs.
        /// </summary>
        private void GetPlayStatus(XElement root)
        {
            PlayStatuses status;
           
            Application.Current.Dispatcher.BeginInvoke(new Action((() =>
                {
                    if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out status))
                        PlayStatus = status;
                    else
                        PlayStatus = PlayStatuses.play;
                })));

            IsBusy = false;
        }

        /// <summary>
        /// Shows the trackexplain text in a popup; when it is null or empty, the
        /// Common.Pandora_No_WhyThisTrack text is shown instead.
        /// </summary>
        private void WhyThisTrackResponseHandler(object e)
        {
            var element = e as XElement;

            if (element != null)
            {
                var trackExplain = XmlServiceHelper.GetElementValue(element, "trackexplain");
                if (String.IsNullOrEmpty(trackExplain))
                    trackExplain = Common.Pandora_No_WhyThisTrack;
                PopUpFactory.CreateMessagePopUp(
                    new PopUpModel(Common.Pandora_WhyThisTrack, trackExplain));
            }
        }

        /// <summary>
        /// True only when the result attribute of the response child is exactly "ok".
        /// </summary>
        private bool IsPositiveResponse(XElement root)
        {
            var response = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            return response == "ok";
        }

        private void ShowPlayerMenuExecute()
        {
            ShowMenu = !ShowMenu;
        }

        /// <summary>
        /// Sends play from pause or stop and pause from play, then sets PlayStatus at once instead
        /// of waiting for the device, and that switches the timer on or off. For any other status
        /// no request is sent, and IsBusy stays true until GetPlayStatus or GetPlayerInfo clears
        /// it.
        /// </summary>
        private void PlayPauseExecute(object parameter)
        {
            IsBusy = true;

            switch (_playStatus)
            {
                case PlayStatuses.pause:
                    {
                        SendRequest(RequestsFactoryTuneIn.SetPlaybackControl("play"));
                        PlayStatus = PlayStatuses.play;
                        break;
                    }
                case PlayStatuses.play:
                    {
                        SendRequest(RequestsFactoryTuneIn.SetPlaybackControl("pause"));
                        PlayStatus = PlayStatuses.pause;
                        break;
                    }
                case PlayStatuses.stop:
                    {
                        SendRequest(RequestsFactoryTuneIn.SetPlaybackControl("play"));
                        PlayStatus = PlayStatuses.play;
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the position and stops the timer before the skip is sent; the timer only runs
        /// again once PlayStatus is set to play.
        /// </summary>
        private void SkipExecute()
        {
            TrackPosition = 0;
            _timer.Enabled = false;
            SendRequest(RequestsFactoryPandora.SetSkipCurrentTrack());
        }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        /// <summary>
        /// Favourite means the parsed allowfeedback value equals 0; for example "0" gives true and
        /// "3" gives false.
        /// </summary>
        private bool IsFavoriteConverter(string value)
        {
            var ammount = ValueParser.StringToIntParser(value);
            return ammount == 0;
        }

        #region Commands

        public ICommand ShowPlayerMenuCommand
        {
            get { return _showPlayerMenuCommand ?? (_showPlayerMenuCommand = new RelayCommand(e => ShowPlayerMenuExecute())); }
        }
        public ICommand PlayCommand
        {
            get { return _playCommand ?? (_playCommand = new Command(PlayPauseExecute)); }
        }
        public ICommand ForwardCommand
        {
            get { return _skipCommand ?? (_skipCommand = new RelayCommand(e => SkipExecute())); }
        }
        public ICommand FavoriteCommand
        {
            get { return _favoriteCommand ?? (_favoriteCommand = new Command(ExecuteFavoriteCommand)); }
        }
        /// <summary>
        /// The flag is toggled first, and the new value picks the request: true saves a preset,
        /// false removes the preset for the last known _mediaId.
        /// </summary>
        private void ExecuteFavoriteCommand(object parameter)
        {
            IsFavorite = !IsFavorite;

            if (IsFavorite)
                SendRequest(RequestsFactoryTuneIn.SetSavePreset());
            else
                SendRequest(RequestsFactoryTuneIn.SetRemovePreset(_mediaId));
        }

        public ICommand EqualizerCommand
        {
            get
            {
                return _equalizerCommand ??
                       (_equalizerCommand = new RelayCommand(e =>
                           {
                               ShowMenu = false;
                               SendRequest(CPMRequestFactory.AddEqualizer());
                           }));
            }
        }

        /// <summary>
        /// Opens a separate 320 by 320 window whose now-playing view is bound to the command
        /// parameter.
        /// </summary>
        public ICommand ShowNowPlaying
        {
            get
            {
                return _showNowPlaying ??
                       (_showNowPlaying = new RelayCommand(p =>
                       {
                           var window = new Window() { Width = 320, Height = 320 };
                           window.Content = new Pandora.Views.PandoraNowPlaynigView() { DataContext = p };
                           window.Show();
                       }));
            }
        }

        /// <summary>
        /// Uses TypeDescriptor to find an ItemSelectCommand property on the dropped object and runs
        /// that command with the object itself as parameter. Objects without such a property are
        /// ignored.
        /// </summary>
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ??
                       (_objectDropCommand = new RelayCommand(
                           p =>
                           {
                               PropertyDescriptor prop = TypeDescriptor.GetProperties(p)["ItemSelectCommand"];
                               if (prop != null)
                               {
                                   ICommand command = prop.GetValue(p) as ICommand;
                                   command.Execute(p);
                               }
                           }));
            }
        }

        public ICommand LikeCommand
        {
            get { return _likeCommand ?? (_likeCommand = new STARelayCommand(ExecuteLikeCommand)); }
        }
        /// <summary>
        /// The request is sent by the LikeStatus setter, so liking an already liked track sends
        /// nothing.
        /// </summary>
        private void ExecuteLikeCommand(object parameter)
        {
            LikeStatus = true;
        }

        public ICommand DislikeCommand
        {
            get { return _dislikeCommand ?? (_dislikeCommand = new STARelayCommand(ExecuteDislikeCommand)); }
        }

        public ICommand ScanCommand
        {
            get { return _scanCommand ?? (_scanCommand = new RelayCommand(e => ScanExecute())); }
        }

        /// <summary>
        /// Builds the skip request by name through CPMRequestFactory, and unlike SkipExecute it
        /// does not touch the position or the timer.
        /// </summary>
        private void ScanExecute()
        {
            SendRequest(CPMRequestFactory.Get("SetSkipCurrentTrack"));
        }

        /// <summary>
        /// As with like, the setter sends SetLikeStatus(0) only if the value actually changes.
        /// </summary>
        private void ExecuteDislikeCommand(object parameter)
        {
            LikeStatus = false;
        }

        #endregion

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
        /// <summary>
        /// Plain auto-property with no change notification; nothing in this class writes it.
        /// </summary>
        public bool IsPlaying { get; set; }

        public string ServiceName
        {
            get { return _serviceName; }
        }
        /// <summary>
        /// The timer runs exactly while the status is play. TargetPlayStatus is derived from this
        /// value, so it is notified too.
        /// </summary>
        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;
                _timer.Enabled = value == PlayStatuses.play;
                OnPropertyChanged("PlayStatus");
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        /// <summary>
        /// The status a play button would switch to. Anything but play gives play; playing a
        /// "station" stream gives stop; any other stream gives pause.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get
            {
                if (PlayStatus != PlayStatuses.play)
                {
                    return PlayStatuses.play;
                }
                else if (this.StreamType == "station")
                {
                    return PlayStatuses.stop;
                }
                else
                {
                    return PlayStatuses.pause;
                }
            }
        }

        public string StreamType
        {
            get { return _stream; }
            set
            {
                _stream = value;
                OnPropertyChanged("StreamType");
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
        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
                OnPropertyChanged("Artist");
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
        public string Album
        {
            get { return _album; }
            set
            {
                _album = value;
                OnPropertyChanged("Album");
            }
        }
        /// <summary>
        /// The value is not clamped. Once it reaches the length the timer stops; for example, with
        /// a length of 180 the tick that sets 180 disables it.
        /// </summary>
        public int TrackPosition
        {
            get { return _trackPosition; }
            set
            {
                _trackPosition = value;
                if (_trackPosition >= _trackLength)
                    _timer.Enabled = false;
                OnPropertyChanged("TrackPosition");
            }
        }
        public int TrackLength
        {
            get { return _trackLength; }
            set
            {
                _trackLength = value;
                OnPropertyChanged("TrackLength");
            }
        }
        public bool ShowMenu
        {
            get { return _showMenu; }
            set
            {
                _showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }

        /// <summary>
        /// Same value: nothing happens. Null: notify only. True or false: queue SetLikeStatus with
        /// 1 or 0, then notify.
        /// </summary>
        public bool? LikeStatus
        {
            get { return _likeStatus; }
            set
            {
                if (_likeStatus == value) return;
                _likeStatus = value;

                if (!_likeStatus.HasValue)
                {
                    OnPropertyChanged("LikeStatus");
                    return;
                }

                if (value == true)
                {
                    SendRequest(RequestsFactoryPandora.SetLikeStatus(1));
                }
                else if (value == false)
                {
                    SendRequest(RequestsFactoryPandora.SetLikeStatus(0));
                }

                OnPropertyChanged("LikeStatus");
            }
        }

        /// <summary>
        /// Set by PlayPauseExecute and cleared when play status or player info is processed.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

    }
}
