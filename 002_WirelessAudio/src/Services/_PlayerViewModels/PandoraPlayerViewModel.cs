/*
 * Keeps the state of an internet radio station playing on one speaker and turns user commands into
 * requests on that speaker's queue. The constructor registers reply handlers on the communicator
 * under the service name plus a key, then asks for radio info. Replies arrive as XElement objects
 * in those handlers, which update the bound properties. GetPlayerInfo loads a track snapshot and
 * sets the like state, the ads, shared and deleted flags, and PlayStatus. PlayStatus starts or
 * stops a one-second timer that advances TrackPosition until it reaches TrackLength. The static
 * CurrentPlaying station name is checked when a station-deletion reply arrives.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services.Pandora.Views;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;
using Timer = System.Timers.Timer;



namespace WirelessAudio.Services._PlayerViewModels
{
    /// <summary>
    /// Player model for one service on one speaker; all requests and replies go through the
    /// communicator of the volume view model passed in.
    /// </summary>
    public class PandoraPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region Manage Player

        /// <summary>
        /// Taken from the volume view model in the constructor; every callback registration and
        /// every request in this class goes through it.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        /// <summary>
        /// Ticks once per second while PlayStatus is play, and each tick adds one to TrackPosition;
        /// it starts disabled, and the PlayStatus and TrackPosition setters switch it. Elapsed of a
        /// System.Timers.Timer runs on a thread-pool thread, so TrackPosition changes off the UI
        /// thread.
        /// </summary>
        private readonly Timer _timer = new Timer(1000) { Enabled = false };
        private IVolumeViewModel _volumeViewModel;
        /// <summary>
        /// Prefixed to every callback key this class registers.
        /// </summary>
        private readonly string _serviceName;
        private string _likeMessage;
        private ICommand _showPlayerMenuCommand;
        private ICommand _playCommand;
        private ICommand _skipCommand;
        private bool _isLikeStatusPopupOpen = false;
        private bool _isBookmarkPopupOpen = false;
        private ICommand _bookMarkCommand;
        private ICommand _whyThisTrackCommand;
        private ICommand _showNowPlaying;
        private ICommand _objectDropCommand;
        private ICommand _likeCommand;
        private ICommand _dislikeCommand;
        private bool _isPlayListVisible;
        private PlayStatuses _playStatus;
        private string _currentArtist = String.Empty;
        private string _currentTitle = String.Empty;
        private string _currentAlbum = String.Empty;
        /// <summary>
        /// Static, so all instances share it: it holds the station name from the last
        /// GetPlayerInfo, and OnDeleteStationStatusResponse compares it with
        /// PandoraSourceViewModel.StationName.
        /// </summary>
        public static string CurrentPlaying = String.Empty;
        private string _thumbnail;
        private string _artist;
        private string _title;
        private string _album = String.Empty;
        private int _trackPosition;
        private bool _isGrouped;
        /// <summary>
        /// Because it starts at 1, a TrackPosition of 0 is below the length and does not stop the
        /// timer before any track info arrives.
        /// </summary>
        private int _trackLength = 1;
        private bool _showMenu;
        private bool _isBusy;
        /// <summary>
        /// null means no rating, true means liked and false means disliked; setting it through
        /// LikeStatus can queue a request, but writing the field directly never does.
        /// </summary>
        private bool? _likeStatus = null;
        /// <summary>
        /// These three flags start true; GetPlayerInfo and the delete handler write the fields
        /// directly and raise the change notices themselves.
        /// </summary>
        private bool _isAdsRunning = true;
        private bool _isSharedRunning = true;
        private bool _isDeleted = true;

        /// <summary>
        /// volumeViewModel must be non-null and must carry a communicator. The playback-status
        /// handler is registered first, then Initialize registers the other handlers and queues the
        /// radio-info request; the timer stays off until PlayStatus becomes play.
        /// </summary>
        public PandoraPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            this._volumeViewModel = volumeViewModel;
            this._communicator = _volumeViewModel.Communicator;
            this._serviceName = serviceName;
            this._communicator.Register(_serviceName + "PlaybackStatus", new STARelayCommand(PlaybackStatus));
            this.Initialize();
            this._timer.Elapsed += new System.Timers.ElapsedEventHandler(Elapsed);
        }

        private void Initialize()
        {
            this.RegisterCallBack("LikeStatus", new RelayCommand(this.LikeStatusResponseHandler));
            this.RegisterCallBack("TrackExplain", new RelayCommand(this.WhyThisTrackResponseHandler));
            this.RegisterCallBack("BookmarkSong", new RelayCommand(this.BookmarkResponseHandler));
            this.RegisterCallBack("SkipInfo", new STARelayCommand(IsInfoResponse));
            this.RegisterCallBack("DeleteStationStatus", new STARelayCommand(this.OnDeleteStationStatusResponse));

            // Queued at normal priority with filterSameRequests false, the defaults of
            // SendRequest.
            this.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.GetRadioInfo());
        }

        private void RegisterCallBack(string key, ICommand command)
        {
            // Example: with service name "Radio", key "LikeStatus" is registered as
            // "RadioLikeStatus".
            this._communicator.Register(this._serviceName + key, command);
        }

        private void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            // Passes the request, priority and filter flag to the communicator's queue manager
            // unchanged.
            this._communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        private void Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Goes through the property setter, so the timer stops once the position reaches
            // TrackLength; with TrackLength 180, the tick that sets position 180 stops it.
            ++this.TrackPosition;
        }

        /// <summary>
        /// Input that is not an XElement is ignored. On an ok result, the bookmark popup opens, the
        /// calling thread sleeps for three seconds, and the popup closes. Any other result shows
        /// the reply's errmessage in a message popup.
        /// </summary>
        private void BookmarkResponseHandler(object e)
        {
            XElement response = e as XElement;
            if (response != null)
            {
                // The result attribute is read from the response child, while errmessage is read
                // from the root.
                XElement rs = response.Element("response");

                if (rs.GetElementAttrValue("result") == "ok")
                {

                    this.IsBookmarkPopupOpen = true;
                    System.Threading.Thread.Sleep(3000);
                    this.IsBookmarkPopupOpen = false;
                }
                else
                {
                    PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", response.GetElementValue("errmessage")), EPopUpActions.Ok);

                }
            }
        }

        /// <summary>
        /// Reacts only when playbacktimeout holds exactly "Are you still there?". It then shows
        /// errmessage, and confirming the popup queues play and sets PlayStatus to play, which
        /// restarts the position timer.
        /// </summary>
        private void PlaybackStatus(object parameter)
        {
            var playStatus = parameter as XElement;
            if (playStatus != null)
            {
                var playLoadResponse = playStatus.GetElementValue("playbacktimeout");

                if (playLoadResponse == "Are you still there?")
                {
                    PopUpModel m = new PopUpModel("Message", playStatus.GetElementValue("errmessage"));
                    PopUpFactory.CreateMessagePopUp(m, EPopUpActions.Ok, () =>
                    {
                        SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetPlaybackControl("play"));
                        PlayStatus = PlayStatuses.play;
                    });
                }
            }

        }

        /// <summary>
        /// Handles the reply to a skip. It clears the IsBusy set by SkipExecute whatever the
        /// result, and shows a popup only when errmessage is non-empty and errcode is exactly
        /// "1036".
        /// </summary>
        public virtual void IsInfoResponse(object root)
        {
            this.IsBusy = false;

            String m = root.GetElementValue("errmessage");
            String code = root.GetElementValue("errcode");

            if (m != String.Empty && code == "1036")
            {
                PopUpModel popUp = new PopUpModel("Message", root.GetElementValue("errmessage"));
                PopUpFactory.CreateMessagePopUp(popUp, EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// Computed on every read; the Title and Artist setters raise its change notice. Example:
        /// Title "Song" and Artist "Band" give "You have liked Song by Band".
        /// </summary>
        public string LikeMessage
        {
            get
            {
                return "You have liked " + this.Title + " by " + this.Artist;
            }
        }

        /// <summary>
        /// On an ok result, likestatus "1" sets LikeStatus to true and shows the like popup for
        /// three seconds by sleeping on the calling thread; "0" or any other value sets it to null.
        /// </summary>
        private void LikeStatusResponseHandler(object e)
        {
            XElement response = e as XElement;
            if (response != null)
            {
                XElement rs = response.Element("response");

                if (rs.GetElementAttrValue("result") == "ok")
                {
                    if (rs.GetElementValue("likestatus") == "0")
                    {
                        this.LikeStatus = null;
                    }
                    else if (rs.GetElementValue("likestatus") == "1")
                    {
                        this.LikeStatus = true;

                        this.IsLikeStatusPopupOpen = true;
                        System.Threading.Thread.Sleep(3000);
                        this.IsLikeStatusPopupOpen = false;
                    }
                    else
                    {
                        this.LikeStatus = null;
                    }
                }

                // This is a separate check from the ok branch above: any result other than ok
                // shows the reply's errmessage and resets LikeStatus to null.
                if (!this.IsPositiveResponse(response))
                {
                    String message = rs.GetElementValue("errmessage");

                    PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", message), EPopUpActions.Ok);
                    this.LikeStatus = null;
                }
            }
            // Raised in every case, even for input that is not an XElement, because the LikeStatus
            // setter raises no notice when the value is unchanged or set to null.
            this.OnPropertyChanged("LikeStatus");
        }

        /// <summary>
        /// Loads one track snapshot from the child values of root; a null root changes nothing.
        /// </summary>
        public void GetPlayerInfo(XElement root)
        {
            if (root == null)
            {
                return;
            }

            this.Thumbnail = root.GetElementValue("thumbnail");
            this.Artist = root.GetElementValue("artist");
            this.Title = root.GetElementValue("title");
            this.Album = root.GetElementValue("album");
            // A length of 0 read here turns off the ads and shared flags below.
            this.TrackLength = root.GetIntValue("tracklength");
            CurrentPlaying = root.GetElementValue("station");

            // Only "1" counts as liked. Setting true through the property can queue a like request
            // when the value changes.
            if (root.GetElementValue("songrating") == "1")
            {
                this.LikeStatus = true;
            }
            else
            {
                this.LikeStatus = null;
            }

            // A zero length clears the ads and shared flags but leaves IsDeleted as it is. A
            // non-zero length sets all three back to true, which undoes the cleared state left by
            // a station deletion.
            if (this.TrackLength == 0)
            {
                _isAdsRunning = false;
                _isSharedRunning = false;
            }
            else
            {
                _isAdsRunning = true;
                _isSharedRunning = true;
                _isDeleted = true;
            }

            // This overrides the branch above: sharing is turned off, and the like field is
            // cleared directly, bypassing the setter so no request is sent.
            if (root.GetElementValue("allowfeedback") == "0")  // Advertisement
            {
                _isSharedRunning = false;
                _likeStatus = null;
            }

            // The fields above were written directly, so the change notices are raised here by
            // hand.
            OnPropertyChanged("IsAdsRunning");
            OnPropertyChanged("IsSharedRunning");
            OnPropertyChanged("IsAdsRunning");
            OnPropertyChanged("LikeStatus");
            OnPropertyChanged("IsDeleted");

            PlayStatuses playstatus;

            // The text must match a PlayStatuses member name exactly, since this overload of
            // Enum.TryParse is case-sensitive. Any unmatched value falls back to play, which
            // starts the timer.
            if (Enum.TryParse(root.GetElementValue("playstatus"), out playstatus))
            {
                this.PlayStatus = playstatus;
            }
            else
            {
                this.PlayStatus = PlayStatuses.play;
            }
        }

        /// <summary>
        /// Shows trackexplain in a popup titled with the resource string; when the value is null or
        /// empty, the resource's no-explanation text is shown instead.
        /// </summary>
        private void WhyThisTrackResponseHandler(object e)
        {
            XElement response = e as XElement;
            if (response != null)
            {
                String text = response.GetElementValue("trackexplain");

                if (String.IsNullOrEmpty(text))
                {
                    text = Common.Pandora_No_WhyThisTrack;
                }

                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Pandora_WhyThisTrack, text), EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// Acts only on a positive reply, and only when CurrentPlaying equals
        /// PandoraSourceViewModel.StationName, so deleting another station leaves the player as it
        /// is. It clears the three flags, the artist, the title and the thumbnail; Album,
        /// TrackPosition and the timer are left unchanged.
        /// </summary>
        private void OnDeleteStationStatusResponse(object e)
        {
            XElement response = e as XElement;
            if (response != null && this.IsPositiveResponse(response) &&
                PandoraPlayerViewModel.CurrentPlaying == PandoraSourceViewModel.StationName)
            {
                _isAdsRunning = false;
                _isSharedRunning = false;
                _isDeleted = false;

                this.Artist = String.Empty;
                this.Title = String.Empty;
                this.Thumbnail = null;

                OnPropertyChanged("IsAdsRunning");
                OnPropertyChanged("IsDeleted");
                OnPropertyChanged("IsSharedRunning");
            }
        }

        #endregion

        #region User Commands

        /// <summary>
        /// Reads the result attribute of the response element under root; the test is an exact
        /// match with "ok".
        /// </summary>
        bool IsPositiveResponse(XElement root)
        {
            return root.GetElementAttrValue("response", "result") == "ok";
        }

        private void ShowPlayerMenuExecute()
        {
            ShowMenu = !ShowMenu;
        }

        /// <summary>
        /// Switches on the stored status, not on a reply. Play queues pause, while pause or stop
        /// queues play, and PlayStatus is updated at once so the timer follows before the speaker
        /// answers; any other status does nothing.
        /// </summary>
        private void PlayPauseExecute()
        {
            switch (this._playStatus)
            {
                case PlayStatuses.play:
                    SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetPlaybackControl("pause"));
                    this.PlayStatus = PlayStatuses.pause;
                    break;

                case PlayStatuses.pause:
                case PlayStatuses.stop:
                    SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetPlaybackControl("play"));
                    this.PlayStatus = PlayStatuses.play;
                    break;
            }
        }

        private void SkipExecute()
        {
            // IsBusy stays true until IsInfoResponse handles the SkipInfo reply.
            IsBusy = true;
            SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetSkipCurrentTrack());
        }


        #endregion

        #region User Commands

        public ICommand ShowPlayerMenuCommand
        {
            get
            {
                // Each command is created on the first get and cached in its field, so bindings
                // always get the same instance.
                return this._showPlayerMenuCommand ?? (this._showPlayerMenuCommand = new RelayCommand(e => this.ShowPlayerMenuExecute()));
            }
        }

        public ICommand PlayCommand
        {
            get
            {
                return this._playCommand ?? (this._playCommand = new RelayCommand(e => this.PlayPauseExecute()));
            }
        }

        public ICommand ForwardCommand
        {
            get
            {
                return this._skipCommand ?? (this._skipCommand = new RelayCommand(e => this.SkipExecute()));
            }
        }

        public bool IsLikeStatusPopupOpen
        {
            get { return this._isLikeStatusPopupOpen; }
            set
            {
                this._isLikeStatusPopupOpen = value;
                this.OnPropertyChanged("IsLikeStatusPopupOpen");
            }
        }

        public bool IsBookmarkPopupOpen
        {
            get { return this._isBookmarkPopupOpen; }
            set
            {
                this._isBookmarkPopupOpen = value;
                this.OnPropertyChanged("IsBookmarkPopupOpen");
            }
        }

        public ICommand BookMarkCommand
        {
            get
            {
                // Closes the menu before queuing the request; the result arrives in
                // BookmarkResponseHandler.
                return this._bookMarkCommand ?? (this._bookMarkCommand = new RelayCommand(e =>
                {
                    this.ShowMenu = false;

                    this.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.AddSongBookmark());

                }));
            }
        }

        public ICommand WhyThisTrackCommand
        {
            get
            {
                return this._whyThisTrackCommand ?? (this._whyThisTrackCommand = new RelayCommand(e =>
                {
                    this.ShowMenu = false;
                    // The explanation arrives in WhyThisTrackResponseHandler.
                    this.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.WhyThisTrack());
                }));
            }
        }

        public ICommand ShowNowPlaying
        {
            get
            {
                return this._showNowPlaying ?? (this._showNowPlaying = new RelayCommand(p =>
                {
                    // Each run opens a new 320 by 320 window whose view takes the command
                    // parameter as its data context; nothing here tracks or closes earlier
                    // windows.
                    Window w = new Window() { Content = new PandoraNowPlaynigView() { DataContext = p }, Width = 320, Height = 320 };
                    w.Show();
                }));
            }
        }

        public ICommand ObjectDropCommand
        {
            get
            {
                return this._objectDropCommand ?? (this._objectDropCommand = new RelayCommand(p =>
                {
                    // Looks up a property named ItemSelectCommand on the dropped object through
                    // TypeDescriptor and runs it with the object itself as parameter; objects
                    // without that property are ignored.
                    PropertyDescriptor command = TypeDescriptor.GetProperties(p).Find("ItemSelectCommand", false);
                    if (command != null)
                    {
                        (command.GetValue(p) as ICommand).Execute(p);
                    }
                }));
            }
        }

        public ICommand LikeCommand
        {
            get
            {
                return this._likeCommand ?? (this._likeCommand = new STARelayCommand(ExecuteLikeCommand));
            }
        }

        private void ExecuteLikeCommand(object parameter)
        {
            this.LikeStatus = true;
        }

        public ICommand DislikeCommand
        {
            get
            {
                return _dislikeCommand ?? (_dislikeCommand = new STARelayCommand(ExecuteDislikeCommand));
            }
        }

        private void ExecuteDislikeCommand(object parameter)
        {
            this.LikeStatus = false;
        }

        public bool IsPlayListVisible
        {
            get
            {
                return this._isPlayListVisible;
            }
            // Every set, even to the same value, raises the notice and then calls
            // ChangeQueueVisibility on the current speaker. That speaker is found through the
            // application's SpeakerLocator resource, so a running application with that resource
            // is required.
            set
            {
                this._isPlayListVisible = value;
                this.OnPropertyChanged("IsPlayListVisible");

                SpeakerLocator speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;

                BaseSpeakerViewModel speaker = speakerLocator.CurrentSpeaker as BaseSpeakerViewModel;

                speaker.ChangeQueueVisibility();
            }
        }

        #endregion

        #region ICommonPlayer

        public IVolumeViewModel VolumeViewModel
        {
            get
            {
                return this._volumeViewModel;
            }
            set
            {
                this._volumeViewModel = value;
                this.OnPropertyChanged("VolumeViewModel");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notice.
        /// </summary>
        public bool IsPlaying { get; set; }

        public string ServiceName
        {
            get { return _serviceName; }
        }

        public PlayStatuses PlayStatus
        {
            get
            {
                return this._playStatus;
            }
            set
            {
                this._playStatus = value;
                // The timer runs only in play; pause or stop halts it without resetting
                // TrackPosition.
                this._timer.Enabled = this._playStatus == PlayStatuses.play;
                this.OnPropertyChanged("PlayStatus");
                // TargetPlayStatus is derived from PlayStatus, so its notice is raised here as
                // well.
                this.OnPropertyChanged("TargetPlayStatus");
            }
        }

        /// <summary>
        /// The status that pressing play would switch to: pause while playing, and play in every
        /// other state.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get
            {
                return this.PlayStatus == PlayStatuses.play ? PlayStatuses.pause : PlayStatuses.play;
            }
        }

        public String Thumbnail
        {
            get
            {
                return this._thumbnail;
            }
            set
            {
                this._thumbnail = value;
                this.OnPropertyChanged("Thumbnail");
            }
        }

        public String Artist
        {
            get
            {
                return this._artist;
            }
            set
            {
                this._artist = value;
                this.OnPropertyChanged("Artist");
                this.OnPropertyChanged("LikeMessage");
            }
        }

        public String Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
                this.OnPropertyChanged("LikeMessage");
            }
        }

        public String Album
        {
            get
            {
                return this._album;
            }
            set
            {
                this._album = value;
                this.OnPropertyChanged("Album");
            }
        }

        public int TrackPosition
        {
            get
            {
                return this._trackPosition;
            }
            set
            {
                this._trackPosition = value;

                // Reaching or passing TrackLength stops the timer, but the position itself is not
                // clamped; with length 1, position 1 stops it.
                if (this._trackPosition >= this._trackLength)
                {
                    this._timer.Enabled = false;
                }

                this.OnPropertyChanged("TrackPosition");
            }
        }

        public bool IsGrouped
        {
            get
            {
                return this._isGrouped;
            }
            set
            {
                this._isGrouped = value;
                this.OnPropertyChanged("IsGrouped");
            }
        }

        public int TrackLength
        {
            get
            {
                return this._trackLength;
            }
            set
            {
                // Changing the length neither restarts nor stops the timer.
                this._trackLength = value;
                this.OnPropertyChanged("TrackLength");
            }
        }

        public bool ShowMenu
        {
            get
            {
                return this._showMenu;
            }
            set
            {
                this._showMenu = value;
                this.OnPropertyChanged("ShowMenu");
            }
        }

        public bool? LikeStatus
        {
            get
            {
                return this._likeStatus;
            }
            set
            {
                // An unchanged value returns with no notice. Null is stored and returns with no
                // request and no notice. True queues SetLikeStatus(1) and false queues
                // SetLikeStatus(0), each only while the ads flag is set, and then the notice is
                // raised.
                if (this._likeStatus == value)
                {
                    return;
                }

                this._likeStatus = value;

                if (!this._likeStatus.HasValue)
                {
                    return;
                }

                if (value.HasValue && value.Value)
                {
                    if (this._isAdsRunning)
                    {
                        this.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetLikeStatus(1));
                    }
                }
                else if (value.HasValue && value.Value == false)
                {
                    if (this._isAdsRunning)
                    {
                        this.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryPandora.SetLikeStatus(0));
                    }
                }

                this.OnPropertyChanged("LikeStatus");
            }
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                this._isBusy = value;
                this.OnPropertyChanged("IsBusy");
            }
        }

        public bool IsAdsRunning
        {
            get
            {
                return _isAdsRunning;
            }
            set
            {
                _isAdsRunning = value;
                OnPropertyChanged("IsAdsRunning");
            }
        }


        public bool IsSharedRunning
        {
            get
            {
                return _isSharedRunning;
            }
            set
            {
                _isSharedRunning = value;
                OnPropertyChanged("IsSharedRunning");
            }
        }

        public bool IsDeleted
        {
            get
            {
                return this._isDeleted;
            }

            set
            {
                this._isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        #endregion

    }
}
