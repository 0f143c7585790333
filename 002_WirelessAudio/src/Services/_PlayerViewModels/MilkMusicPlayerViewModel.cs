/*
 * Holds the player state for one streaming service: track details, play status, elapsed position,
 * favorite and collection flags, and like status. It controls the speaker by sending request
 * strings. The constructor takes the communicator from the volume view model, registers reply
 * callbacks under the service name plus a suffix, then queues a radio-info request. User commands
 * queue requests on the communicator and mostly flip local flags at once, without waiting for the
 * reply. A one-second timer raises TrackPosition while PlayStatus is play and turns itself off
 * once the position reaches TrackLength.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Pandora.Views;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class MilkMusicPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        #region PrivateMembers

        /// <summary>
        /// Shared with the volume view model. Every callback registration and every outgoing
        /// request in this class goes through it.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        private IVolumeViewModel _volumeViewModel;
        private readonly string _serviceName;
        /// <summary>
        /// Ticks every 1000 ms and starts disabled. The PlayStatus setter turns it on.
        /// TrackPosition, SkipExecute and any status other than play turn it off.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer(1000) { Enabled = false };
        private string _currentArtist = string.Empty;
        private string _currentTitle = string.Empty;
        private string _currentAlbum = string.Empty;
        private string _album = string.Empty;
        private string _likeMessage;
        private ICommand _showPlayerMenuCommand;
        private ICommand _favoriteCommand;
        private ICommand _myStationsCommand;
        private ICommand _neverPlaySong;
        private ICommand _playCommand;
        private ICommand _skipCommand;
        private bool _isLikeStatusPopupOpen;
        private bool _isBookmarkPopupOpen;
        private ICommand _bookMarkCommand;
        private ICommand _whyThisTrackCommand;
        private ICommand _showNowPlaying;
        private ICommand _objectDropCommand;
        private ICommand _likeCommand;
        private ICommand _dislikeCommand;
        private bool _isPlayListVisible;

        #endregion


        public MilkMusicPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
        {
            _volumeViewModel = volumeViewModel;
            // Must be assigned before Initialize runs, because RegisterCallBack and SendRequest
            // both use it.
            _communicator = _volumeViewModel.Communicator;
            _serviceName = serviceName;

            Initialize();

            // The handler is attached after Initialize. This does no harm because the timer only
            // starts when PlayStatus is set to play.
            _timer.Elapsed += Elapsed;
        }

        private void Initialize()
        {
            // Callback keys are the service name followed by the suffix. For example, a service
            // name of "Svc" registers "SvcLikeStatus".
            RegisterCallBack("LikeStatus", new RelayCommand(LikeStatusResponseHandler));
            RegisterCallBack("TrackExplain", new RelayCommand(WhyThisTrackResponseHandler));
            RegisterCallBack("BookmarkSong", new RelayCommand(BookmarkResponseHandler));
            RegisterCallBack("SkipInfo", new STARelayCommand(IsInfoResponse));

            // Queues the first radio-info request, after the reply callbacks are in place.
            SendRequest(RequestFactoryMilk.GetRadioInfo());
        }

        private void RegisterCallBack(string key, ICommand command)
        {
            _communicator.Register(_serviceName + key, command);
        }

        /// <summary>
        /// Defaults to Normal priority with no filtering of identical requests. Requests are queued
        /// through the communicator's queue manager, not sent directly.
        /// </summary>
        private void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        private int _trackPosition;
        private bool _isGrouped;
        private bool _showMenu;
        private bool _isBusy;
        /// <summary>
        /// Starts at 1, so before any track length arrives the first tick (position 1) already
        /// reaches it and stops the timer.
        /// </summary>
        private int _trackLength = 1;


        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the increment is moved to
        /// the UI dispatcher. Enabled is checked again inside because a pause, skip or track end
        /// may have turned the timer off after the tick was queued. Without that check a late tick
        /// would still move the position.
        /// </summary>
        void Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_timer.Enabled)
                    TrackPosition++;
            }));
        }

        /// <summary>
        /// Shows the bookmark glyph popup for three seconds when the response element's result
        /// attribute is "ok". Payloads that are not an XElement, and any other result, are ignored.
        /// </summary>
        private void BookmarkResponseHandler(object e)
        {
            var root = e as XElement;

            if (root != null)
            {
                var response = root.Element("response");

                if (XmlServiceHelper.GetElementAttrValue(response, "result") == "ok")
                {
                    IsBookmarkPopupOpen = true;
                    Thread.Sleep(3000);
                    IsBookmarkPopupOpen = false;
                }
            }
        }


        /// <summary>
        /// Handles the SkipInfo reply. It clears the busy flag that SkipExecute set, and shows a
        /// message popup only when the reply carries a non-empty errmessage.
        /// </summary>
        public virtual void IsInfoResponse(object root)
        {
            IsBusy = false;

            var errmesschar = XmlServiceHelper.GetElementValue(root, "errmessage");

            if (errmesschar != string.Empty)
                PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", XmlServiceHelper.GetElementValue(root, "errmessage")), EPopUpActions.Ok);
                
        }

        /// <summary>
        /// Built from Title and Artist, whose setters raise a change for this property. For
        /// example, title "Song" and artist "Band" give "You have liked Song by Band".
        /// </summary>
        public string LikeMessage
        {
            get
            {
                return "You have liked " + Title + " by " + Artist;
            }
        }
            

        /// <summary>
        /// A likestatus of "1" sets LikeStatus to true and shows the glyph popup for three seconds.
        /// A value of "0", or any other value, sets it to null, so this handler never stores false.
        /// Separately, when the result is not "ok", the response's errmessage is shown in a popup.
        /// </summary>
        private void LikeStatusResponseHandler(object e)
        {
            var root = e as XElement;

            if (root != null)
            {
                var response = root.Element("response");

                if (XmlServiceHelper.GetElementAttrValue(response, "result") == "ok")
                {
                   
                    if (XmlServiceHelper.GetElementValue(response, "likestatus") == "0")
                        LikeStatus = null;
                    else if (XmlServiceHelper.GetElementValue(response, "likestatus") == "1")
                    {
                        LikeStatus = true;
                        
                        IsLikeStatusPopupOpen = true;
                        Thread.Sleep(3000);

                        IsLikeStatusPopupOpen = false;
                    }
                    else
                        LikeStatus = null;
                }

                if (!IsPositiveResponse(root))
                {
                    var message = XmlServiceHelper.GetElementValue(response, "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", message), EPopUpActions.Ok);
                }
            }
        }

        /// <summary>
        /// Applies a track-info element to the bindable properties; a null root changes nothing.
        /// The position is not reset here. The timer keeps counting from the current TrackPosition
        /// until it reaches the new TrackLength.
        /// </summary>
        public void GetPlayerInfo(XElement root)
        {
            if (root == null)
            {
                return;
            }
            
            Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");
            Artist = XmlServiceHelper.GetElementValue(root, "artist");
            Title = XmlServiceHelper.GetElementValue(root, "title");
            Album = XmlServiceHelper.GetElementValue(root, "album");
            TrackLength = XmlServiceHelper.GetIntValue(root, "tracklength");
            
            
            // The flag is the inverse of allowfeedback. "1" gives false, and any other value,
            // including a missing one, gives true.
            if (XmlServiceHelper.GetElementValue(root, "allowfeedback") == "1")
                IsFavorite = false;
            else
                IsFavorite = true;


            // Only an explicit "0" clears the flag. A missing or other value counts as in the
            // collection.
            if (XmlServiceHelper.GetElementValue(root, "isincollection") == "0")
                IsMyStation = false;
            else
                IsMyStation = true;

            PlayStatuses stts;

            // Enum.TryParse is case-sensitive here. "pause" parses, but "Pause" or an empty value
            // falls back to play, which also starts the position timer through the PlayStatus
            // setter.
            if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out stts))
                PlayStatus = stts;
            else
                PlayStatus = PlayStatuses.play;
        }

        private void WhyThisTrackResponseHandler(object e)
        {
            var root = e as XElement;

            if (root != null)
            {
                // If trackexplain is missing or empty, the popup shows the default resource text
                // instead.
                var response = XmlServiceHelper.GetElementValue(root, "trackexplain");
                if (string.IsNullOrEmpty(response))
                {
                    response = Common.Pandora_No_WhyThisTrack;
                }
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Pandora_WhyThisTrack, response), EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// Compares the result attribute of the root's response child with "ok".
        /// </summary>
        private bool IsPositiveResponse(XElement root)
        {
            return XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
        }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }

        }

        private void ShowPlayerMenuExecute()
        {
            ShowMenu = !ShowMenu;
        }
        /// <summary>
        /// Chooses add or remove from the current flag, then flips the flag at once without waiting
        /// for a reply. A later GetPlayerInfo overwrites it from allowfeedback.
        /// </summary>
        private void FavoriteExecute()
        {
            if (!IsFavorite)
            {
                SendRequest(RequestFactoryMilk.AddToFavorite());
            }
            else
            {
                SendRequest(RequestFactoryMilk.RemoveFromFavorite());
            }
            
            IsFavorite = !IsFavorite;
        }

        /// <summary>
        /// Same pattern as FavoriteExecute. The flag is flipped immediately and later reset from
        /// isincollection by GetPlayerInfo.
        /// </summary>
        private void MyStationsExecute()
        {
            if (!IsMyStation)
            {
                SendRequest(RequestFactoryMilk.AddToMyStation());
            }
            else
            {
                SendRequest(RequestFactoryMilk.RemoveFromStation());
            }

            IsMyStation = !IsMyStation;
        }

        private void NeverPlayExecute()
        {
            SendRequest(RequestFactoryMilk.SetLikeStatus(0));
        }

        /// <summary>
        /// From play it sends pause; from stop or pause it sends play. Any other status does
        /// nothing. Setting PlayStatus also starts or stops the position timer.
        /// </summary>
        private void PlayPauseExecute()
        {
            switch (_playStatus)
            {
                case PlayStatuses.play:
                    SendRequest(RequestsFactoryPandora.SetPlaybackControl("pause"));
                    PlayStatus = PlayStatuses.pause;
                    break;
                case PlayStatuses.stop:
                case PlayStatuses.pause:
                    SendRequest(RequestsFactoryPandora.SetPlaybackControl("play"));
                    PlayStatus = PlayStatuses.play;
                    break;
            }
        }

        /// <summary>
        /// Resets the position and marks the view busy until the SkipInfo reply clears it in
        /// IsInfoResponse. The timer stays off until PlayStatus is set to play again, for example
        /// by GetPlayerInfo.
        /// </summary>
        private void SkipExecute()
        {
            TrackPosition = 0;
            IsBusy = true;

            _timer.Enabled = false;
            SendRequest(RequestsFactoryPandora.SetSkipCurrentTrack());
        }

        #region Properties

        public ICommand ShowPlayerMenuCommand
        {
            // Each command is created on first read and cached, so every binding gets the same
            // instance.
            get { return _showPlayerMenuCommand ?? (_showPlayerMenuCommand = new RelayCommand(e => ShowPlayerMenuExecute())); }
        }

        public ICommand FavoriteCommand
        {
            get
            {
                return _favoriteCommand ?? (_favoriteCommand = new RelayCommand(e => FavoriteExecute()));
            }
        }

        public ICommand MyStationsCommand
        {
            get
            {
                return _myStationsCommand ?? (_myStationsCommand = new RelayCommand(e => MyStationsExecute()));
            }
        }

        public ICommand NeverPlaySong
        {
            get
            {
                return _neverPlaySong ?? (_neverPlaySong = new RelayCommand(e => NeverPlayExecute()));
            }
        }

        public ICommand PlayCommand
        {
            get { return _playCommand ?? (_playCommand = new RelayCommand(e => PlayPauseExecute())); }
        }

        public ICommand ForwardCommand
        {
            get
            {
                return _skipCommand ?? (_skipCommand = new RelayCommand(e => SkipExecute()));
            }
        }

        /// <summary>
        /// Popup 'Thumbs up' and 'Thumbs down' glyph
        /// </summary>
        public bool IsLikeStatusPopupOpen
        {
            get { return _isLikeStatusPopupOpen; }
            set
            {
                _isLikeStatusPopupOpen = value;
                OnPropertyChanged("IsLikeStatusPopupOpen");
            }
        }

        /// <summary>
        /// Popup Bookmark glyph
        /// </summary>
        public bool IsBookmarkPopupOpen
        {
            get { return _isBookmarkPopupOpen; }
            set
            {
                _isBookmarkPopupOpen = value;
                OnPropertyChanged("IsBookmarkPopupOpen");
            }
        }

        public ICommand BookMarkCommand
        {
            get
            {
                return _bookMarkCommand ?? (_bookMarkCommand = new RelayCommand(e =>
                {
                    ShowMenu = false;
                    SendRequest(RequestsFactoryPandora.AddSongBookmark());
                }));
            }
        }
        public ICommand WhyThisTrackCommand
        {
            get
            {
                return _whyThisTrackCommand ?? (_whyThisTrackCommand = new RelayCommand(e =>
                {
                    ShowMenu = false;
                    SendRequest(RequestsFactoryPandora.WhyThisTrack());
                }));
            }
        }

        public ICommand ShowNowPlaying
        {
            get
            {
                return _showNowPlaying ?? (_showNowPlaying = new RelayCommand(p =>
                {
                    // Each run opens a new 320x320 window. The window hosts the now-playing view
                    // with the command parameter as its DataContext.
                    var window = new Window
                        {
                            Width = 320,
                            Height = 320,
                            Content = new PandoraNowPlaynigView
                            {
                                DataContext = p
                            }

                        };
                    window.Show();
                }));
            }
        }

        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(p =>
                {
                    // Looks up an ItemSelectCommand property on the dropped object through
                    // TypeDescriptor and runs it, passing the object itself. Objects without that
                    // property are ignored.
                    var properties = TypeDescriptor.GetProperties(p);
                    var commandProperty = properties["ItemSelectCommand"];
                    if(commandProperty != null)
                    {
                        var command = commandProperty.GetValue(p) as ICommand;
                        command.Execute(p);
                    }
                }));
            }
        }

        #region Like-Dislike

        /// <summary>
        /// Sets like status
        /// </summary>
        public ICommand LikeCommand
        {
            get
            {
                return _likeCommand ?? (_likeCommand = new STARelayCommand(ExecuteLikeCommand));
            }
        }

        private void ExecuteLikeCommand(object parameter)
        {
            // Like sends 1 and dislike sends 0. NeverPlayExecute also sends 0, but builds its
            // request with the other factory.
            SendRequest(RequestsFactoryPandora.SetLikeStatus(1));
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
            SendRequest(RequestsFactoryPandora.SetLikeStatus(0));
        }

        #endregion

        public bool IsPlayListVisible
        {
            get { return _isPlayListVisible; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                // After notifying, it finds the application-level SpeakerLocator resource and asks
                // the current speaker to update its queue visibility. The resource must exist and
                // its current speaker must be a BaseSpeakerViewModel.
                SpeakerLocator speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                
                (speakerLocator.CurrentSpeaker as BaseSpeakerViewModel).ChangeQueueVisibility();
            }
        }

        private bool _isFavorite;   
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        private bool _isMyStation;
        public bool IsMyStation
        {
            get { return _isMyStation; }
            set
            {
                _isMyStation = value;
                OnPropertyChanged("IsMyStation");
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

        public bool IsPlaying { get; set; }

        private PlayStatuses _playStatus;

        /// <summary>
        /// Enabling the timer here ties the position clock to the status: only play makes it run.
        /// The setter also raises a change for TargetPlayStatus, which is derived from this value.
        /// </summary>
        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;

                _timer.Enabled = _playStatus == PlayStatuses.play;

                OnPropertyChanged("PlayStatus");
                OnPropertyChanged("TargetPlayStatus");
            }
        }
        /// <summary>
        /// The status the play button would switch to: pause while playing, play in every other
        /// state.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get { return PlayStatus == PlayStatuses.play ? PlayStatuses.pause : PlayStatuses.play; }
        }

        private string _thumbnail;
        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        private string _artist;
        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value; OnPropertyChanged("Artist"); OnPropertyChanged("LikeMessage");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value; OnPropertyChanged("Title"); OnPropertyChanged("LikeMessage");
            }
        }

        public string Album
        {
            get { return _album; }
            set { _album = value; OnPropertyChanged("Album"); }
        }

        /// <summary>
        /// The value is not clamped. Reaching or passing the length stops the timer; for example,
        /// with length 200 the tick that sets 200 turns it off. Setting a lower value does not
        /// restart the timer.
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

        public bool IsGrouped
        {
            get { return _isGrouped; }
            set
            {
                _isGrouped = value;

                OnPropertyChanged("IsGrouped");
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
                _showMenu = value; OnPropertyChanged("ShowMenu");
            }
        }

        /// <summary>
        /// Three states for the bound glyph. The like-status handler stores only true or null.
        /// </summary>
        private bool? _likeStatus = null;
        public bool? LikeStatus
        {
            get { return _likeStatus; }
            set { _likeStatus = value; OnPropertyChanged("LikeStatus"); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value; OnPropertyChanged("IsBusy");
            }
        }

        #endregion
    }
}
