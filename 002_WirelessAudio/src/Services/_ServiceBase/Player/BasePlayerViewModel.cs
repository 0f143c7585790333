/*
 * Holds the shared now-playing state for a streaming service's player screen and keeps it in step
 * with a speaker. Requests go out through the speaker communicator's request queue. Replies come
 * back through callbacks registered under the service name plus a method key, and GetPlayerInfo
 * copies a status reply into the bindable properties. A one-second timer advances TrackPosition
 * while PlayStatus is play and stops at TrackLength, so progress moves between speaker updates. A
 * second timer clears a flag two minutes after a buffer-error toast, limiting how often that toast
 * appears. Most commands send a request and set IsBusy, which reply handlers clear.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;

namespace WirelessAudio.Services._ServiceBase.Player
{
    public class BasePlayerViewModel : ViewModelBase, ICommonPlayer
    {
        /// <summary>
        /// Taken from the volume view model in the constructor, so both view models talk to the
        /// same speaker communicator.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;

        #region Properties

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why Elapsed
        /// marshals onto the UI dispatcher before touching TrackPosition.
        /// </summary>
        private readonly Timer _timer = new Timer(1000);

        private IVolumeViewModel _volumeViewModel;

        /// <summary>
        /// Times the window during which repeated buffer errors show no further toast; the
        /// constructor sets its interval to 120000 ms (two minutes).
        /// </summary>
        private Timer ErrorTimer = new Timer();
        private string _serviceName;

        /// <summary>
        /// Handlers and keyed callbacks are registered, and the playlist view model is created,
        /// before the initial queue-list request is enqueued. ErrorTimer is enabled here as well,
        /// so its first tick two minutes later only clears an already-false flag and stops the
        /// timer.
        /// </summary>
        public BasePlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            _communicator = volumeViewModel.Communicator;
            _serviceName = serviceName;
            _communicator.ServiceShuffle += ServiceShuffleResponse;
            _communicator.SpeakerResponseEventProvider.OnErrorEventResponse += OnErrorEventResponse;
            // With _serviceName "Demo", for example, this registers "DemoRadioPlayList"; see
            // RegisterCallBack for the prefixing rule.
            RegisterCallBack("RadioPlayList", new STARelayCommand(PlayListResponse));
            RegisterCallBack("PlaybackStatus", new STARelayCommand(PlaybackStatusResponse));
            RegisterCallBack("ErrorEvent", new STARelayCommand(OnErrorEventResponse));
            RegisterCallBack("SkipInfo", new STARelayCommand(IsInfoResponse));
            RegisterCallBack("LikeStatus", new STARelayCommand(LikeStatusResponse));
            
            _timer.Elapsed += Elapsed;
            _playlist = new BasePlaylistViewModel(_serviceName, _communicator);

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetCurrentQueuelist(),
                                                              ActionPriority.Normal);
            ErrorTimer.Elapsed += errorreset;
            ErrorTimer.Interval = 120000;
            ErrorTimer.Enabled = true;
         }
        /// <summary>
        /// True while a buffer-error toast has been shown and ErrorTimer has not yet fired.
        /// </summary>
        private bool _bNetworktimeout=false;
        /// <summary>
        /// Stops the timer so it fires once per Start, then reopens the toast window.
        /// </summary>
        private void errorreset(object source, ElapsedEventArgs e)
        {
            ErrorTimer.Stop();
            _bNetworktimeout = false;
        }


        /// <summary>
        /// Runs synchronously on the UI thread and acts only when the main window's data context is
        /// a MainApplicationViewModel with ScreenRender set. For result "ng" with errCode
        /// MEDIA_BUFFER_ERROR, playback is marked stopped and the position reset either way. The
        /// toast and ErrorTimer start only when _bNetworktimeout is false. Example: errors at
        /// minute 0 and minute 1 show one toast; an error at minute 3, after errorreset ran at
        /// minute 2, shows another.
        /// </summary>
        private void OnErrorEventResponse(XElement root)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                var mainvm = Application.Current.MainWindow.DataContext as MainApplicationViewModel;
                if (mainvm != null && mainvm.ScreenRender)
                {
                    string code = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
                    if (code.ToLower().Equals("ng"))
                    {
                        // Assumes a response/errCode element exists whenever the result is "ng".
                        string errorRes = root.Element("response").Element("errCode").Value;
                        if (errorRes.ToUpper().Equals("MEDIA_BUFFER_ERROR") && !_bNetworktimeout)
                        {
                            PlayStatus = PlayStatuses.stop;
                            TrackPosition = 0;
                            PopUpFactory.ToastMessage(Common.MEDIA_BUFFER_ERROR, 6000, 440, 160);
                            _bNetworktimeout = true;
                            ErrorTimer.Start();
                        }
                        else if (errorRes.ToUpper().Equals("MEDIA_BUFFER_ERROR"))
                        {
                            PlayStatus = PlayStatuses.stop;
                            TrackPosition = 0;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Prefixes the key with _serviceName so replies are routed per service: service "Demo"
        /// with key "LikeStatus" registers "DemoLikeStatus". Only the key "UserPlaylists" for the
        /// two service names tested here is registered bare.
        /// </summary>
        protected void RegisterCallBack(string key, ICommand command)
        {
            if(key=="UserPlaylists" && (_serviceName=="7digital" || _serviceName=="Anghami"))
            {
                _communicator.Register(key, command);
            }
            else
            _communicator.Register(_serviceName + key, command);
        }

        /// <summary>
        /// All outgoing requests pass through here; filterSameRequests is handed to the queue
        /// manager unchanged.
        /// </summary>
        protected void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// Adds one second per tick; the TrackPosition setter disables the timer once the position
        /// reaches TrackLength.
        /// </summary>
        private void Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                TrackPosition += 1;
            }));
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

        private bool _isGrouped;

        public bool IsGrouped
        {
            get { return _isGrouped; }
            set
            {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
            }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set
            {
                _serviceName = value;
                OnPropertyChanged("ServiceName");
            }
        }

        private void ServiceShuffleResponse(int isShuffle) { }

        /// <summary>
        /// ServiceIcon has no setter and raises no change notification, so later writes to this
        /// field are not pushed to bindings.
        /// </summary>
        protected string _serviceIcon;

        public string ServiceIcon
        {
            get { return _serviceIcon; }
        }


        private BasePlaylistViewModel _playlist;

        public BasePlaylistViewModel Playlist
        {
            get { return _playlist; }
        }

        private bool _likeStatus;

        /// <summary>
        /// The setter sends SetLikeStatus "1" or "0" before notifying. Reply handlers write
        /// _likeStatus directly so they don't send a request back.
        /// </summary>
        public bool LikeStatus
        {
            get { return _likeStatus; }
            set
            {
                _likeStatus = value;
                SendRequest(CPMRequestFactory.Get("SetLikeStatus", value ? "1" : "0"));
                OnPropertyChanged("LikeStatus");
            }
        }

        /// <summary>
        /// Replies are ignored while StreamType is "station". Otherwise the playlist view model
        /// parses the reply, and the queue is shown when the method is RadioPlayList and the
        /// response category is Playlist.
        /// </summary>
        private void PlayListResponse(object param)
        {
            Action operation = () =>
                {
                    var root = param as XElement;
                    if (root != null && StreamType != "station")
                    {
                        _playlist.ProcessListResponce(root);
                        string method = XmlServiceHelper.GetElementValue(root, "method");
                        // Expects a response/category element in every non-station reply.
                        string category = root.Element("response").Element("category").Value;
                        if (method.Equals("RadioPlayList") && category.Equals("Playlist"))
                        {
                            IsPlayListVisible = true;
                        }
                    }

                };

            DispatcherWrapper.STASyncInvoke(operation);
        }
        
        private bool _isPlaylistOpened;

        public bool IsPlayListOpened
        {
            get { return _isPlaylistOpened; }
            set
            {
                _isPlaylistOpened = value;
                OnPropertyChanged("IsPlayListOpened");
            }
        }

        private string _thumbnail = string.Empty;

        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        private string _title = "No Music";

        public string Title
        {
            get { return _title; }
            set
            {
                // An empty value shows the placeholder "No Music"; any other value, null included,
                // is stored as given.
                _title = value == string.Empty ? "No Music" : value;
                OnPropertyChanged("Title");
            }
        }

        private string _artist = string.Empty;

        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        private string _album = string.Empty;

        public string Album
        {
            get { return _album; }
            set
            {
                _album = value;
                OnPropertyChanged("Album");
            }
        }

        protected string _stream = "track";

        /// <summary>
        /// The setter shows the queue only for "track"; any other value, such as "station", hides
        /// it. GetPlayerInfo writes _stream directly, so it leaves IsPlayListVisible as it was.
        /// </summary>
        public virtual string StreamType
        {
            get { return _stream; }
            set
            {
                _stream = value;
                if (_stream == "track")
                {
                    IsPlayListVisible = true;
                }
                else
                {
                    IsPlayListVisible = false;
                }
                OnPropertyChanged("StreamType");
            }
        }

        private bool _isPlayListVisible = true;

        /// <summary>
        /// Besides notifying, the setter asks the current speaker view model, found through the
        /// application resource "SpeakerLocator", to recompute its queue visibility. A current
        /// speaker that isn't a BaseSpeakerViewModel is skipped.
        /// </summary>
        public bool IsPlayListVisible
        {
            get { return _isPlayListVisible; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                SpeakerLocator sLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var spkVM = sLocator.CurrentSpeaker as BaseSpeakerViewModel;
                if (spkVM != null)
                {
                    spkVM.ChangeQueueVisibility();
                }
            }
        }

        private PlayStatuses _playStatus;

        /// <summary>
        /// The position timer runs only while the status is play. TargetPlayStatus is notified too
        /// because it is derived from this value.
        /// </summary>
        public PlayStatuses PlayStatus
        {
            get
            {
                return _playStatus;
            }
            set
            {
                _playStatus = value;
                _timer.Enabled = _playStatus == PlayStatuses.play ? true : false;
                OnPropertyChanged("PlayStatus");
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        /// <summary>
        /// The status a play button would ask for next: play when not playing, stop while playing a
        /// station, and pause while playing anything else.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get
            {
                if(this.PlayStatus != PlayStatuses.play)
                    return PlayStatuses.play;
                if(this.StreamType == "station")
                    return PlayStatuses.stop;

                return PlayStatuses.pause;
            }
        }


        private bool _shuffleMode;

        public bool ShuffleMode
        {
            get { return _shuffleMode; }
            set
            {
                _shuffleMode = value;
                // The shuffle flag goes out as the int 1 or 0, whereas SetLikeStatus gets the
                // string "1" or "0".
                SendRequest(CPMRequestFactory.Get("SetToggleShuffle", _shuffleMode ? 1 : 0));
                OnPropertyChanged("ShuffleMode");
            }
        }

        private int _repeateMode;

        /// <summary>
        /// Setting this only notifies; SetRepeatMode is the path that sends a request.
        /// </summary>
        public int RepeatMode
        {
            get { return _repeateMode; }
            set
            {
                _repeateMode = value;
                OnPropertyChanged("RepeatMode");
            }
        }

        private bool _isPreviousAllowed;

        public bool IsPreviousAllowed
        {
            get { return _isPreviousAllowed; }
            set
            {
                _isPreviousAllowed = value;
                OnPropertyChanged("IsPreviousAllowed");
            }
        }

        private int _trackLength;

        /// <summary>
        /// A changed length means a new track, so the position is reset to 0 first; writing the
        /// same length keeps the position. The reset runs while _trackLength still holds the old
        /// length.
        /// </summary>
        public int TrackLength
        {
            get
            {
                return _trackLength;
            }
            set
            {
                if (_trackLength != value)
                {
                    TrackPosition = 0;
                }

                _trackLength = value;
                OnPropertyChanged("TrackLength");
            }
        }

        private int _trackPosition;

        /// <summary>
        /// Any write at or beyond TrackLength disables the timer, including 0 while the length is
        /// 0; only the PlayStatus setter turns it back on. Example: with length 180, the 180th tick
        /// stops the timer.
        /// </summary>
        public int TrackPosition
        {
            get { return _trackPosition; }
            set
            {
                _trackPosition = value;

                if (_trackPosition >= _trackLength)
                {
                    _timer.Enabled = false;
                }

                OnPropertyChanged("TrackPosition");
            }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        #endregion Properties

        #region Commands

        private ICommand _likeStatusCommand;

        public ICommand LikeStatusCommand
        {
            get
            {
                return _likeStatusCommand
                       ?? (_likeStatusCommand = new RelayCommand(ExecuteLikeStatusCommand));
            }
        }

        #region ExecuteLikeStatusCommand

        /// <summary>
        /// Same effect as LikeStatus = !LikeStatus: the field is flipped, the request sent, and the
        /// change notified.
        /// </summary>
        private void ExecuteLikeStatusCommand(object obj)
        {
            _likeStatus = !_likeStatus;
            SendRequest(CPMRequestFactory.Get("SetLikeStatus", _likeStatus ? "1" : "0"));
            OnPropertyChanged("LikeStatus");
        }

        #endregion ExecuteLikeStatusCommand

        private ICommand _rewindCommand;

        public ICommand RewindCommand
        {
            get
            {
                // CanExecute follows IsPreviousAllowed, which GetPlayerInfo updates before calling
                // CommandManager.InvalidateRequerySuggested.
                return _rewindCommand ?? (_rewindCommand = new RelayCommand(ExecuteRewindCommand, e => IsPreviousAllowed));
            }
        }

        #region ExecuteRewindCommand

        /// <summary>
        /// Stops the local position timer and marks the view busy; a later status or info reply
        /// clears IsBusy.
        /// </summary>
        private void ExecuteRewindCommand(object parameter)
        {
            _timer.Enabled = false;
            IsBusy = true;
            SendRequest(CPMRequestFactory.Get("SetPreviousTrack", null));
        }

        #endregion ExecuteRewindCommand

        private ICommand _forwardCommand;

        public ICommand ForwardCommand
        {
            get
            {
                return _forwardCommand ?? (_forwardCommand = new RelayCommand(ExecuteForwardCommand, e => true));
            }
        }

        #region ExecuteForwardCommand

        private void ExecuteForwardCommand(object parameter)
        {
            _timer.Enabled = false;
            IsBusy = true;
            SendRequest(CPMRequestFactory.Get("SetSkipCurrentTrack", null));
        }

        #endregion ExecuteForwardCommand

        private ICommand _playCommand;

        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ?? (_playCommand = new RelayCommand(PlayPause, e => true));
            }
        }

        private ICommand _setRepeatModeCommand;

        public ICommand SetRepeatModeCommand
        {
            get
            {
                return _setRepeatModeCommand ?? (_setRepeatModeCommand = new RelayCommand(SetRepeatMode, e => true));
            }
        }

        private ICommand _setShuffleModeCommand;

        public ICommand SetShuffleModeCommand
        {
            get
            {
                // Toggles through the ShuffleMode setter, which sends the request.
                return _setShuffleModeCommand ?? (_setShuffleModeCommand = new RelayCommand(p =>
                {
                    ShuffleMode = !ShuffleMode;
                }));
            }
        }



        private ICommand _getCpPlayListCommand;

        public ICommand GetCpPlayListCommand
        {
            get
            {
                return _getCpPlayListCommand
                       ?? (_getCpPlayListCommand = new RelayCommand(ExecuteGetCpPlayListCommand));
            }
        }

        #region ExecuteGetCpPlayListCommand

        /// <summary>
        /// Opens the playlist panel and has the playlist view model load its list.
        /// </summary>
        private void ExecuteGetCpPlayListCommand(object parameter)
        {
            IsPlayListOpened = true;
            Playlist.LoadPlaylistList();
        }

        #endregion ExecuteGetCpPlayListCommand

        private ICommand _clearWholeList;

        public ICommand ClearWholeListCommand
        {
            get
            {
                return _clearWholeList ?? (_clearWholeList = new RelayCommand(ExecuteClearWholeListCommand));
            }
        }

        #region ExecuteClearWholeListCommand

        /// <summary>
        /// Delegates entirely to Playlist.Activate.
        /// </summary>
        private void ExecuteClearWholeListCommand(object parameter)
        {
            Playlist.Activate();
        }

        #endregion ExecuteClearWholeListCommand

        private ICommand _objectDropCommand;

        public ICommand ObjectDropCommand
        {
            get
            {
                // Reads an ItemSelectCommand property from the dropped object through
                // TypeDescriptor and executes that command with the object itself as the
                // parameter. Objects without such a property are ignored and IsBusy stays
                // unchanged.
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(p =>
                {
                    var type = System.ComponentModel.TypeDescriptor.GetProperties(p);
                    var itemSelectCommand = type["ItemSelectCommand"];
                    if (itemSelectCommand != null)
                    {
                        IsBusy = true;
                        (itemSelectCommand.GetValue(p) as ICommand).Execute(p);
                    }
                }));
            }
        }

        #region PlayCommand

        /// <summary>
        /// Sends the request and sets PlayStatus at once, so the position timer starts or stops
        /// without waiting for the speaker. A status not listed in the switch sends nothing but
        /// still sets IsBusy.
        /// </summary>
        private void PlayPause(object parameter)
        {
            switch (_playStatus)
            {
                case PlayStatuses.play:
                    SendRequest(CPMRequestFactory.Get("SetPlaybackControl", "pause"));
                    PlayStatus = PlayStatuses.pause;
                    break;

                case PlayStatuses.stop:
                case PlayStatuses.pause:
                    SendRequest(CPMRequestFactory.Get("SetPlaybackControl", "play"));
                    PlayStatus = PlayStatuses.play;
                    break;
            }

            IsBusy = true;
        }

        #endregion PlayCommand

        #region SetRepeatModeCommand

        private void SetRepeatMode(object parameter)
        {
            // Cycles 0 to 1, 1 to 2 and 2 back to 0. The field is written directly and notified by
            // hand, as the setter sends nothing.
            _repeateMode = _repeateMode == 2 ? 0 : _repeateMode + 1;
            SendRequest(CPMRequestFactory.Get("SetRepeatMode", _repeateMode));
            OnPropertyChanged("RepeatMode");
        }

        #endregion SetRepeatModeCommand

        #endregion Commands

        #region ResponseHandlers

        /// <summary>
        /// A result other than "ok", or a playstatus that Enum.TryParse rejects, resets to stopped
        /// with zero length and position. A parsed status updates PlayStatus only. IsBusy is
        /// cleared for any non-null reply. Enum.TryParse is case-sensitive here and also accepts
        /// numeric strings.
        /// </summary>
        public virtual void PlaybackStatusResponse(object root)
        {
            if (root == null)
            {
                return;
            }
            string code = XmlServiceHelper.GetElementAttrValue((XElement)root, "response", "result");
            if (code.ToLower().Equals("ok"))
            {
                PlayStatuses playStatusesResult;
                if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out playStatusesResult))
                {
                    PlayStatus = playStatusesResult;
                }
                else
                {
                    PlayStatus = PlayStatuses.stop;
                    TrackLength = 0;
                    TrackPosition = 0;
                }

            }
            else
            {
                PlayStatus = PlayStatuses.stop;
                TrackLength = 0;
                TrackPosition = 0;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Only shows the buffer-error toast; it neither changes playback nor consults the
        /// two-minute suppression flag.
        /// </summary>
        private void OnErrorEventResponse(object parameter)
        {
            var root = parameter as XElement;
            if (root == null)
            {
                return;
            }
            string code = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (code.ToLower().Equals("ng"))
            {
                string errorRes = root.Element("response").Element("errCode").Value;
                if (errorRes.ToUpper().Equals("MEDIA_BUFFER_ERROR"))
                {

                    PopUpFactory.ToastMessage(Common.MEDIA_BUFFER_ERROR, 6000, 440, 160);
                }
            }
        }

        /// <summary>
        /// Clears IsBusy first, then shows a notice popup only when the reply carries a non-empty
        /// errmessage.
        /// </summary>
        public virtual void IsInfoResponse(object root)
        {
            IsBusy = false;
            if (XmlServiceHelper.GetElementValue(root, "errmessage") != string.Empty)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE
                    , XmlServiceHelper.GetElementValue(root, "errmessage")), EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// Takes the speaker's value as final: "1" means liked, and any other value means not
        /// liked. A confirmation popup is shown in both cases.
        /// </summary>
        private void LikeStatusResponse(object e)
        {
            XElement root = e as XElement;
            if (root == null)
            {
                return;
            }
            _likeStatus = XmlServiceHelper.GetElementValue(root, "likestatus") == "1";
            if (_likeStatus)
            {
                PopUpFactory.CreateMessagePopUp(
                    new PopUpModel("SUCCESS", "Added to Liked.\n\n"),
                    EPopUpActions.Ok);
            }
            else
            {
                PopUpFactory.CreateMessagePopUp(
                    new PopUpModel("SUCCESS", "Removed from Liked.\n\n"),
                    EPopUpActions.Ok);
            }
            OnPropertyChanged("LikeStatus");
        }

        #region Get player infor from ALL icul

        /// <summary>
        /// Copies a full player-status reply into the properties. TrackLength is set before
        /// PlayStatus: a changed length resets the position, which can disable the timer, and
        /// setting PlayStatus afterwards re-enables it when playing. Shuffle, like, repeat and
        /// previous-allowed are written to fields and notified by hand, so no requests are sent
        /// back. An unparseable playstatus counts as play.
        /// </summary>
        public virtual void GetPlayerInfo(XElement root)
        {
            if (root == null)
            {
                return;
            }

            TrackLength = XmlServiceHelper.GetIntValue(root, "tracklength");
            _stream = XmlServiceHelper.GetElementValue(root, "streamtype");
            // Example: tracklength 200 with an empty streamtype becomes "track"; tracklength 3 or
            // less leaves it empty.
            if (_stream == string.Empty && TrackLength > 3)
            {
                _stream = "track";
            }
            OnPropertyChanged("StreamType");
            PlayStatuses statuses;
            if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out statuses))
            {
                PlayStatus = statuses;
            }
            else
            {
                PlayStatus = PlayStatuses.play;
            }
            OnPropertyChanged("PlayStatus");
            Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");
            Title = XmlServiceHelper.GetElementValue(root, "title");
            Artist = XmlServiceHelper.GetElementValue(root, "artist");
            Album = XmlServiceHelper.GetElementValue(root, "album");
            _shuffleMode = XmlServiceHelper.GetElementValue(root, "shufflemode") == "1";
            OnPropertyChanged("ShuffleMode");
            _likeStatus = XmlServiceHelper.GetElementValue(root, "likestatus") == "1";
            OnPropertyChanged("LikeStatus");
            _repeateMode = XmlServiceHelper.GetIntValue(root, "repeatmode");
            OnPropertyChanged("RepeatMode");
            // Any value other than "0" counts as allowed.
            _isPreviousAllowed = XmlServiceHelper.GetElementValue(root, "previousallowed") != "0";
            OnPropertyChanged("IsPreviousAllowed");
            Playlist.SetCurrent(XmlServiceHelper.GetElementValue(root, "mediaid"));
            // Makes command bindings re-query CanExecute, which picks up the new
            // IsPreviousAllowed.
            CommandManager.InvalidateRequerySuggested();
            IsBusy = false;
        }

        #region 7Digital Things.....

        /// <summary>
        /// These command slots have no default and stay null until something assigns them.
        /// </summary>
        public virtual ICommand AddToPlayListCommand { get; set; }
        public ICommand AddToPlayListCompletedCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CreatePlayListCommand { get; set; }

        /// <summary>
        /// Starts as a new empty instance rather than null.
        /// </summary>
        private _7DigitalPlaylist _newPlaylistItem = new _7DigitalPlaylist();

        public _7DigitalPlaylist NewPlaylistItem
        {
            get { return _newPlaylistItem; }
            set
            {
                _newPlaylistItem = value;
                OnPropertyChanged("NewPlaylistItem");
            }
        }

        private AnghamiPlaylist _newAnghamiPlaylistItem = new AnghamiPlaylist();

        public AnghamiPlaylist NewAnghamiPlaylistItem
        {
            get { return _newAnghamiPlaylistItem; }
            set
            {
                _newAnghamiPlaylistItem = value;
                OnPropertyChanged("NewAnghamiPlaylistItem");
            }
        }

        #endregion 7Digital Things.....

        #endregion Get player infor from ALL icul

        #endregion ResponseHandlers
    }
}
