/*
 * Drives the player panel for PC-hosted music on a speaker. It subscribes to speaker response
 * events and turns their XML into bound properties such as title, artist, play status, position,
 * repeat and shuffle. It sends UIC requests through the communicator's request queue for playback
 * control, seeking, mode changes and paging through the speaker's current playlist. At
 * construction it asks for repeat mode, shuffle mode and the first playlist page; each playlist
 * reply adds a page to ListItems, and GetPlayerInfo refreshes the now-playing data and then
 * reloads the playlist from index zero. A one-second timer advances TrackPosition locally while
 * playing, and a five-second timer restores the pre-seek position when no play-time reply confirms
 * a seek.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Xml.Linq;
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;
using WirelessAudio.Services._ChiefViewModels;


namespace WirelessAudio.Services._PlayerViewModels
{
    /// <summary>
    /// Implements ICommonPlayer. All state is per instance except the playlist-visibility flag,
    /// which is static and therefore shared by every instance.
    /// </summary>
    public class MyPcPlayerViewModel : ViewModelBase, ICommonPlayer
    {
        /// <summary>
        /// Milliseconds that Delayed waits before sending repeat-mode and playlist-page requests.
        /// </summary>
        private const int delayTime = 200;
        /// <summary>
        /// Ticks once a second, and TimerElapsed adds one to TrackPosition, so TrackPosition counts
        /// seconds. PlayStatus enables the timer only for play, and TrackPosition disables it when
        /// the position reaches TrackLength.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer(1000);

        private readonly ISpeakerCommunicator _communicator;
        private IVolumeViewModel _volumeViewModel;
        /// <summary>
        /// Device UDN from the last GetPlayerInfo. OnPlaylistResponse compares it with
        /// DmsHelper.DmsUid to decide whether SourceName shows the MyPC title.
        /// </summary>
        private string sourceDmsUuid = string.Empty;
        private readonly string _dmsUid;
        private string _deveiceDmsUuid;
        private string _myPcPlayerType;
        /// <summary>
        /// Object id of the now-playing track, taken from the last GetPlayerInfo.
        /// ExecuteFavoriteCommand looks it up in the favorites list.
        /// </summary>
        private string id;

        /// <summary>
        /// Static, so hiding or showing the playlist in one player instance changes the value that
        /// every instance reads.
        /// </summary>
        private static bool _isPlayListVisible = true;

        private bool _isTrackSeekEnabled = true;
        /// <summary>
        /// Set when a network-timeout toast is shown. While it is true, further network-timeout
        /// errors show no toast; errorreset clears it when ErrorTimer elapses.
        /// </summary>
        private bool _bNetworktimeout = false;
        /// <summary>
        /// Position in seconds captured by GetSearchTimeCommand before a seek. trackresetPos puts
        /// it back if the speaker does not confirm the seek within five seconds.
        /// </summary>
        private int _resetTrackPosition;
        private bool _isFavorite;
        private string _serviceName;
        private string _sourceName;
        private bool _isMyPC;
        private PlayStatuses _playStatus;
        private string _thumbnail;
        private string _title;
        private string _artist;
        private int _trackLength;
        private int _trackPosition;
        private bool _isGrouped;
        /// <summary>
        /// Numeric repeat mode: 0 is off, 1 is all and 2 is one, matching RepeatModeResponse and
        /// ParseRepeateMode.
        /// </summary>
        private int _repeateMode;
        private bool _shuffleMode;
        private MyPcBaseMusicListItem _currentItem;
        private bool _isAllSelected;

        private RelayCommand _checkAllCommand;
        private RelayCommand _checkOneCommand;
        private RelayCommand _sortAscendingCommand;
        private RelayCommand _sortDecendingCommand;

        private ObservableCollection<MyPcBaseMusicListItem> _listItems = new ObservableCollection<MyPcBaseMusicListItem>();
        /// <summary>
        /// Number of playlist entries received so far. It is used as the start index of the next
        /// page request.
        /// </summary>
        private int _loadedItems;
        private int _totalListCount;
        /// <summary>
        /// Five-second timer started after a seek request. MusicPlayTimeResponse stops it; if it
        /// elapses first, trackresetPos runs and stops it.
        /// </summary>
        private readonly System.Timers.Timer trackTimer = new System.Timers.Timer();
        /// <summary>
        /// Two-minute timer that lifts the suppression of network-timeout toasts.
        /// </summary>
        private readonly System.Timers.Timer ErrorTimer = new System.Timers.Timer();
        private bool _isBusy;
        /// <summary>
        /// Page size used by every GetCurrentPlaylist request this class sends.
        /// </summary>
        private int _itemsPerPage = 30;
        /// <summary>
        /// Object id that SetCurrent marks as playing. It is kept so the mark can be reapplied
        /// after each page load.
        /// </summary>
        private string _currentObjectId = String.Empty;
        private string _serviceIcon;
        private bool _isPlayListOpened;
        private MyPcSongListItem _currentSong;
        private ICommand _setRepeateModeCommand;
        private ICommand _setShuffleModeCommand;

        private ICommand _playCommand;
        private ICommand _playPreviousSong;
        private ICommand _playNextSong;

        private ICommand _setSearchTimeCommand;
        private ICommand _getSearchTimeCommand;

        private ICommand _playSelectedCommand;
        private ICommand _loadNextPlaylistPage;
        private ICommand _objectDropCommand;
        private ICommand _getPlayListCommand;
        private ICommand _favoriteCommand;
        private ICommand _playlistCommand;

        #region "Constructor"

        /// <summary>
        /// Attaches the response handlers before queuing the first requests, so the replies to
        /// those requests reach this instance. deveiceDmsUuid and myPcPlayerType default to empty;
        /// SetPlayerType replaces them once player info arrives.
        /// </summary>
        public MyPcPlayerViewModel(IVolumeViewModel volumeViewModel, string sourceName, string deveiceDmsUuid = "", string myPcPlayerType = "")
        {
            _volumeViewModel = volumeViewModel;
            _communicator = _volumeViewModel.Communicator;

            _sourceName = sourceName;

            _serviceName = Resources.Common.Title_MyPC;
            _serviceIcon = "/Resources/Images/icon_source_pc_01.png";

            _dmsUid = DmsHelper.DmsUid;
            _deveiceDmsUuid = deveiceDmsUuid;
            _myPcPlayerType = myPcPlayerType;
            _communicator.SpeakerResponseEventProvider.OnRepeatModeResponse += RepeatModeResponse;
            _communicator.SpeakerResponseEventProvider.OnShuffleModeResponse += ShuffleModeResponse;
            _communicator.SpeakerResponseEventProvider.OnPlayStatusResponseUic += PlayStatusResponse;
            _communicator.SpeakerResponseEventProvider.OnMusicPlayTimeResponse += MusicPlayTimeResponse;
            _communicator.SpeakerResponseEventProvider.OnPlayListResponse += OnPlaylistResponse;
            _communicator.SpeakerResponseEventProvider.OnPlaybackStatusResponse += PlaybackStatusResponse;
            _communicator.SpeakerResponseEventProvider.OnErrorEventResponse += OnErrorEventResponse;
            // Initial queries: repeat mode, shuffle mode, and playlist entries 0 to 29 (start 0,
            // page size 30).
            SendRequestUic(RequestsFactoryUic.GetRepeatMode());
            SendRequestUic(RequestsFactoryUic.GetShuffleMode());
            SendRequestUic(RequestsFactoryUic.GetCurrentPlaylist(0, _itemsPerPage));

            _timer.Elapsed += TimerElapsed;
            trackTimer.Elapsed += new ElapsedEventHandler(trackresetPos);
            // Starts disabled; only ExecuteSetSearchTimeCommand starts it.
            trackTimer.Interval = 5000;
            trackTimer.Enabled = false;

            // ErrorTimer starts enabled, so the first errorreset runs two minutes after
            // construction. After that it is restarted only when a network-timeout toast is shown.
            ErrorTimer.Elapsed += new ElapsedEventHandler(errorreset);
            ErrorTimer.Interval = 120000;
            ErrorTimer.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Every outgoing request goes through the communicator's queue. Priority defaults to
        /// Normal, and duplicate filtering is off unless asked for.
        /// </summary>
        private void SendRequestUic(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// System.Timers elapsed events run on a pool thread, so the increment is marshalled to the
        /// UI dispatcher. Enabled is checked again there, because playback may have stopped between
        /// the tick and the dispatch.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_timer.Enabled)
                    TrackPosition++;
            }));
        }

        #region "Service properties"

        /// <summary>
        /// Bound to whether seeking is allowed. The seek paths also write the backing field
        /// directly and raise this notification themselves.
        /// </summary>
        public bool IsTrackSeekEnabled
        {
            get
            {
                return _isTrackSeekEnabled;
            }
            set
            {
                _isTrackSeekEnabled = value;
                OnPropertyChanged("IsTrackSeekEnabled");
            }
        }

        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        /// <summary>
        /// SetPlayerType sets this to myphone or allshare. PlaySelectedExecute picks its request
        /// type from DeveiceDmsUuid instead.
        /// </summary>
        public string MyPCPlayerType
        {
            get { return _myPcPlayerType; }
            set
            {
                _myPcPlayerType = value;
                OnPropertyChanged("MyPCPlayerType");
            }
        }

        public string DeveiceDmsUuid
        {
            get { return _deveiceDmsUuid; }
            set
            {
                _deveiceDmsUuid = value;
                OnPropertyChanged("DeveiceDmsUuid");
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

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
        }

        public string SourceName
        {
            get
            {
                return _sourceName;
            }
            set
            {
                // The MyPC title is stored unchanged. Any other name is replaced by the model name
                // of the current speaker's selected service when that service is a
                // DevicesSourceViewModel.
                if (value == Resources.Common.Title_MyPC)
                {
                    _sourceName = value;
                }
                else
                {
                    SpeakerLocator speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                    BaseSpeakerViewModel baseSpeaker = speakerLocator.CurrentSpeaker as BaseSpeakerViewModel;
                    if (baseSpeaker != null && baseSpeaker.Sources != null)
                    {
                        if (baseSpeaker.Sources.CurrentService is DevicesSourceViewModel)
                            _sourceName = (baseSpeaker.Sources.CurrentService as DevicesSourceViewModel).Model.Name;
                        else
                            _sourceName = value;
                    }
                    else
                        _sourceName = value;
                }
                // IsMyPC is derived from SourceName, so both change notifications are raised.
                OnPropertyChanged("SourceName");
                OnPropertyChanged("IsMyPC");
            }
        }

        /// <summary>
        /// Recomputed from SourceName on every read; the backing field only holds the last result.
        /// </summary>
        public bool IsMyPC
        {
            get
            {
                if (SourceName.Equals(Resources.Common.Title_MyPC))
                    _isMyPC = true;
                else
                    _isMyPC = false;

                return _isMyPC;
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
                // Setting the status also starts or stops the one-second position timer, enables
                // seeking only while playing, clears IsBusy and notifies TargetPlayStatus.
                _playStatus = value;
                _timer.Enabled = (_playStatus == PlayStatuses.play);
                IsTrackSeekEnabled = _timer.Enabled;
                IsBusy = false;
                OnPropertyChanged("PlayStatus");
                OnPropertyChanged("TargetPlayStatus");
            }
        }
        /// <summary>
        /// The status the play button would switch to: pause while playing, and play for any other
        /// status.
        /// </summary>
        public PlayStatuses TargetPlayStatus
        {
            get
            {
                return (PlayStatus == PlayStatuses.play) ? PlayStatuses.pause : PlayStatuses.play;
            }
        }
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Artist
        {
            get
            {
                return _artist;
            }
            set
            {
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public int TrackLength
        {
            get
            {
                return _trackLength;
            }
            set
            {
                // A new length resets the position to zero before the length is stored, so
                // TrackPosition compares against the old length. For example, with an old length
                // of 0, the check 0 >= 0 stops the timer until PlayStatus re-enables it.
                if (_trackLength != value)
                {
                    TrackPosition = 0;
                }
                _trackLength = value;
                OnPropertyChanged("TrackLength");
            }
        }

        public int TrackPosition
        {
            get
            {
                return _trackPosition;
            }
            set
            {
                _trackPosition = value;
                // Stops local counting once the position reaches the length, for example position
                // 180 of a 180-second track. After a stop path sets TrackLength to int.MaxValue
                // this check cannot trigger.
                if (_trackPosition >= _trackLength)
                {
                    _timer.Enabled = false;
                }
                OnPropertyChanged("TrackPosition");
            }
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

        public int RepeatMode
        {
            get
            {
                return _repeateMode;
            }
            set
            {
                // Returns early when the value is unchanged, so no notification is raised.
                if (_repeateMode == value)
                    return;

                _repeateMode = value;
                OnPropertyChanged("RepeatMode");

            }
        }

        public bool ShuffleMode
        {
            get
            {
                return _shuffleMode;
            }
            set
            {
                _shuffleMode = value;
                OnPropertyChanged("ShuffleMode");
            }
        }

        public MyPcBaseMusicListItem CurrentItem
        {
            get { return _currentItem; }
            set
            {
                _currentItem = value;
                OnPropertyChanged("CurrentItem");
            }
        }

        public bool IsAllSelected
        {
            get
            {
                return _isAllSelected;
            }
            set
            {
                _isAllSelected = value;
                OnPropertyChanged("IsAllSelected");
            }
        }

        public RelayCommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null)
                {
                    _checkAllCommand = new RelayCommand(OnCheckAll);
                }
                return _checkAllCommand;
            }
            set { _checkAllCommand = value; }
        }

        private void OnCheckAll(object param)
        {

            // Casts param straight to bool, so the command must be bound with the check box's
            // boolean state.
            bool isChecked = (bool)param;
            if (isChecked)
            {
                foreach (MyPcBaseMusicListItem item in ListItems)
                {
                    item.IsSelected = true;
                }
                OnPropertyChanged("ListItems");
            }
            else if (!isChecked)
            {
                foreach (MyPcBaseMusicListItem item in ListItems)
                {
                    item.IsSelected = false;
                }
                OnPropertyChanged("ListItems");
            }
        }

        public RelayCommand CheckOneCommand
        {
            get
            {
                if (_checkOneCommand == null)
                {
                    _checkOneCommand = new RelayCommand(OnCheckOne);
                }
                return _checkOneCommand;
            }
            set { _checkOneCommand = value; }
        }

        private void OnCheckOne(object param)
        {
            // Updates the header check box only when every item is selected or none is; a mixed
            // selection leaves IsAllSelected as it was. For an empty list the first All is true,
            // so IsAllSelected becomes true.
            if (ListItems.OfType<MyPcBaseMusicListItem>().All(x => x.IsSelected))
            {
                IsAllSelected = true;
            }
            else if (ListItems.OfType<MyPcBaseMusicListItem>().All(x => !x.IsSelected))
            {
                IsAllSelected = false;
            }
        }

        public RelayCommand SortInAscendingOrder
        {
            get
            {
                if (_sortAscendingCommand == null)
                {
                    _sortAscendingCommand = new RelayCommand(OnSortAscending);
                }
                return _sortAscendingCommand;
            }
            set { _sortAscendingCommand = value; }
        }

        private void OnSortAscending(object param)
        {
            // Replaces the collection with a sorted copy instead of reordering it in place, and
            // views pick it up through the ListItems notification. Items keep the PlayIndex values
            // they were given in the speaker's order.
            _listItems = new ObservableCollection<MyPcBaseMusicListItem>
                            (_listItems.OrderBy(x => x.Title));
            OnPropertyChanged("ListItems");

        }

        public RelayCommand SortInDecendingOrder
        {
            get
            {
                if (_sortDecendingCommand == null)
                {
                    _sortDecendingCommand = new RelayCommand(OnSortDecending);
                }
                return _sortDecendingCommand;
            }
            set { _sortDecendingCommand = value; }
        }

        private void OnSortDecending(object param)
        {

            _listItems = new ObservableCollection<MyPcBaseMusicListItem>
                            (
                            _listItems.OrderByDescending(x => x.Title));
            OnPropertyChanged("ListItems");
        }

        /// <summary>
        /// Has no setter, but the sort commands swap the backing collection. Bindings therefore
        /// have to re-read it when the ListItems change notification is raised.
        /// </summary>
        public ObservableCollection<MyPcBaseMusicListItem> ListItems
        {
            get
            {
                return _listItems;
            }
        }

        public int LoadedItems
        {
            get
            {
                return _loadedItems;
            }
            set
            {
                _loadedItems = value;
                OnPropertyChanged("LoadedItems");
            }
        }

        public int TotalListCount
        {
            get
            {
                return _totalListCount;
            }
            set
            {
                _totalListCount = value;
                OnPropertyChanged("TotalListCount");
            }
        }

        /// <summary>
        /// A new value takes effect on later page requests only.
        /// </summary>
        public int ItemsPerPage
        {
            get
            {
                return _itemsPerPage;
            }
            set
            {
                _itemsPerPage = value;
                OnPropertyChanged("ItemsPerPage");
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

                // Besides storing the shared flag, asks the current speaker view model to refresh
                // its queue visibility.
                var speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var baseSpeaker = speakerLocator.CurrentSpeaker as BaseSpeakerViewModel;
                if (baseSpeaker != null)
                    baseSpeaker.ChangeQueueVisibility();
            }
        }

        public string ServiceIcon
        {
            get
            {
                return _serviceIcon;
            }
        }

        public bool IsPlayListOpened
        {
            get
            {
                return _isPlayListOpened;
            }
            set
            {
                _isPlayListOpened = value;
                OnPropertyChanged("IsPlayListOpened");
            }
        }

        public MyPcSongListItem CurrentSong
        {
            get
            {
                return _currentSong;
            }
            set
            {
                _currentSong = value;
                OnPropertyChanged("CurrentSong");

            }
        }

        public string StreamType { get; set; }
        public string CurrentObjectId
        {
            get
            {
                return _currentObjectId;
            }
            set
            {
                _currentObjectId = value;
                OnPropertyChanged("CurrentObjectId");
            }
        }

        #endregion

        #region Commands
        public ICommand SetRepeatModeCommand
        {
            get
            {
                return _setRepeateModeCommand ??
                       (_setRepeateModeCommand = new STARelayCommand(ExecuteSetRepeateModeCommand));
            }
        }


        /// <summary>
        /// Works out the next mode without changing RepeatMode locally: off (0) becomes one (2),
        /// one (2) becomes all (1), and all (1) becomes off (0); any other value becomes off. The
        /// displayed mode changes only when RepeatModeResponse reports the speaker's state.
        /// </summary>
        private void ExecuteSetRepeateModeCommand(object parameter)
        {
            int repeat_mode = RepeatMode;
            switch (repeat_mode)
            {
                case 0:
                    repeat_mode = 2;
                    break;
                case 1:
                    repeat_mode = 0;
                    break;
                case 2:
                    repeat_mode = 1;
                    break;
                default:
                    repeat_mode = 0;
                    break;
            }
            // The request leaves delayTime (200 ms) later through Delayed.
            Delayed(delayTime, () =>
            {
                SendRequestUic(RequestsFactoryUic.SetRepeatMode(ParseRepeateMode(repeat_mode).ToString()));
            });
        }

        public ICommand SetShuffleModeCommand
        {
            get
            {
                return _setShuffleModeCommand ??
                       (_setShuffleModeCommand = new STARelayCommand(ExecuteSetShuffleModeCommand));
            }
        }

        private void ExecuteSetShuffleModeCommand(object parameter)
        {
            // Unlike repeat, shuffle is flipped locally at once and the new state is sent as on or
            // off. A later ShuffleModeResponse overwrites it with the speaker's value.
            ShuffleMode = (ShuffleMode) ? false : true;
            SendRequestUic(RequestsFactoryUic.SetShuffleMode(ShuffleMode ? "on" : "off"));
        }

        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ??
                       (_playCommand = new Command(PlayExecuteCommand));
            }
        }

        private void PlayExecuteCommand(object parameter)
        {
            // Chooses from the last reported status: play sends pause, and stop or pause sends
            // resume. Any other status sends nothing, and PlayStatus changes only when a status
            // response arrives.
            switch (_playStatus)
            {
                case PlayStatuses.play:
                    SendRequestUic(RequestsFactoryUic.SetPlaybackControl("pause"));
                    break;
                case PlayStatuses.stop:
                case PlayStatuses.pause:
                    SendRequestUic(RequestsFactoryUic.SetPlaybackControl("resume"));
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
            // Steps through the local queue only when the queue exists and its current source name
            // matches DmsHelper.DMSDeviceName() ignoring case. Otherwise the speaker steps back
            // itself through a trick-mode request.
            if (MyPcPlaylists.Instance.QueuePlaylist != null && MyPcPlaylists.Instance.GetCurSrcName().ToLower().Equals(DmsHelper.DMSDeviceName().ToLower()))
            {
                // With one song or none there is nothing to step to, and nothing is sent.
                if (MyPcPlaylists.Instance.QueuePlaylist.SongList.Count() > 1)
                {
                    // Finds the now-playing song by ObjectID and plays the one before it, wrapping
                    // from the first song to the last. With 5 songs and the current one at index
                    // 0, index 4 is played. The loop goes on scanning after a match.
                    for (int i = 0; i < MyPcPlaylists.Instance.QueuePlaylist.SongList.Count(); i++)
                    {
                        if (MyPcPlaylists.Instance.QueuePlaylist.SongList[i] != null)
                        {
                            MyPcBaseMusicListItem curSong = MyPcPlaylists.Instance.QueuePlaylist.SongList[i];
                            if (_currentSong != null && _currentSong.ObjectID.Equals(curSong.ObjectID))
                            {
                                if (i - 1 >= 0)
                                    MyPcPlaylists.Instance.QueuePlaylist.PlayPlaylistCommand.Execute(MyPcPlaylists.Instance.QueuePlaylist.SongList[i - 1]);
                                else
                                    MyPcPlaylists.Instance.QueuePlaylist.PlayPlaylistCommand.Execute(MyPcPlaylists.Instance.QueuePlaylist.SongList[MyPcPlaylists.Instance.QueuePlaylist.SongList.Count() - 1]);
                            }
                        }
                    }
                }
            }
            else
            {
                SendRequestUic(RequestsFactoryUic.SetTrickMode("previous"));
            }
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
            // Same queue check as the previous-song command. When it fails, the speaker is asked
            // to skip forward itself.
            if (MyPcPlaylists.Instance.QueuePlaylist != null && MyPcPlaylists.Instance.GetCurSrcName().ToLower().Equals(DmsHelper.DMSDeviceName().ToLower()))
            {
                if (MyPcPlaylists.Instance.QueuePlaylist.SongList.Count() > 1)
                {
                    for (int i = 0; i < MyPcPlaylists.Instance.QueuePlaylist.SongList.Count(); i++)
                    {
                        if (MyPcPlaylists.Instance.QueuePlaylist.SongList[i] != null)
                        {
                            MyPcBaseMusicListItem curSong = MyPcPlaylists.Instance.QueuePlaylist.SongList[i];
                            if (_currentSong != null && _currentSong.ObjectID.Equals(curSong.ObjectID))
                            {
                                // Plays the following song, wrapping from the last song to the
                                // first. With 5 songs and the current one at index 4, index 0 is
                                // played.
                                if (i + 1 < MyPcPlaylists.Instance.QueuePlaylist.SongList.Count())
                                    MyPcPlaylists.Instance.QueuePlaylist.PlayPlaylistCommand.Execute(MyPcPlaylists.Instance.QueuePlaylist.SongList[i + 1]);
                                else
                                    MyPcPlaylists.Instance.QueuePlaylist.PlayPlaylistCommand.Execute(MyPcPlaylists.Instance.QueuePlaylist.SongList[0]);
                            }
                        }
                    }
                }
            }
            else
            {
                SendRequestUic(RequestsFactoryUic.SetTrickMode("next"));
            }
        }

        public ICommand SetSearchTimeCommand
        {
            get
            {
                return _setSearchTimeCommand ??
                          (_setSearchTimeCommand = new STARelayCommand(ExecuteSetSearchTimeCommand));
            }
        }

        private void ExecuteSetSearchTimeCommand(object parameter)
        {
            // A null parameter is ignored. Otherwise it is cast to int and sent as the seek
            // target.
            if (parameter == null)
                return;

            // Pauses local counting and seeking until MusicPlayTimeResponse confirms the seek or
            // trackTimer elapses after five seconds.
            _timer.Enabled = false;
            _isTrackSeekEnabled = false;
            OnPropertyChanged("IsTrackSeekEnabled");

            SendRequestUic(RequestsFactoryUic.SetSearchTime((int)parameter));

            trackTimer.Start();

        }

        /// <summary>
        /// Runs on a timer thread when no play-time reply arrived within five seconds. It restores
        /// the position captured by GetSearchTimeCommand and resumes counting and seeking.
        /// </summary>
        private void trackresetPos(object source, System.Timers.ElapsedEventArgs e)
        {
            trackTimer.Stop();
            TrackPosition = _resetTrackPosition;
            _timer.Enabled = true;
            _isTrackSeekEnabled = true;
            OnPropertyChanged("IsTrackSeekEnabled");
        }

        private void errorreset(object source, System.Timers.ElapsedEventArgs e)
        {
            // Stopping keeps the timer from firing again; it is restarted only by the next
            // network-timeout toast.
            ErrorTimer.Stop();
            _bNetworktimeout = false;
        }

        public ICommand GetSearchTimeCommand
        {
            get
            {
                return _getSearchTimeCommand ??
                          (_getSearchTimeCommand = new STARelayCommand(ExecuteGetSearchTimeCommand));
            }
        }

        private void ExecuteGetSearchTimeCommand(object parameter)
        {
            // Records the position before a seek so trackresetPos can restore it. The parameter
            // must be an int.
            _resetTrackPosition = (int)parameter;
        }

        public ICommand PlaySelectedCommand
        {
            get
            {
                return _playSelectedCommand ??
                      (_playSelectedCommand = new RelayCommand(e =>
                      {
                          // A parameter that is not a list item leaves CurrentItem unchanged, so
                          // the previously chosen item is played.
                          var selected = e as MyPcBaseMusicListItem;
                          if (selected != null)
                              CurrentItem = selected;
                          PlaySelectedExecute();
                      }));
            }
        }

        private void PlaySelectedExecute()
        {
            // Sends the whole loaded list as a new playlist that starts at the selected item's
            // PlayIndex. Type myphone is used when the device UDN equals this PC's DmsUid, and
            // allshare otherwise. The list is passed by ref to the factory, and the list as it
            // stands after that call becomes the MyPcPlaylists queue.
            List<object> listItems = this.ListItems.ToList<object>();

            if (DeveiceDmsUuid == DmsHelper.DmsUid)
            {
                SendRequestUic(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", _currentItem.PlayIndex, 0, listItems.Count, DeveiceDmsUuid, ref listItems, DmsHelper.DMSDeviceName()));
            }
            else
            {
                SendRequestUic(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "allshare", _currentItem.PlayIndex, 0, listItems.Count, DeveiceDmsUuid, ref listItems, DmsHelper.DMSDeviceName()));
            }

            MyPcPlaylists.Instance.SetQueueList(listItems,DeveiceDmsUuid);
        }

        public ICommand LoadNextPlaylistPage
        {
            get
            {
                return _loadNextPlaylistPage ??
                (_loadNextPlaylistPage = new RelayCommand(e => LoadNextPlaylistPageExecute()));
            }
        }

        private void LoadNextPlaylistPageExecute()
        {
            // Requests the next page starting at LoadedItems; with 30 loaded, the request covers
            // entries 30 to 59. IsBusy stays true until OnPlaylistResponse clears it.
            IsBusy = true;
            Delayed(delayTime, () =>
            {
                SendRequestUic(RequestsFactoryUic.GetCurrentPlaylist(_loadedItems, _itemsPerPage));
            });
        }

        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ??
                    (_objectDropCommand = new RelayCommand(p =>
                    {
                        // Looks up an ItemSelectCommand property on the dropped object by
                        // reflection. If it exists, that command runs with the object itself, and
                        // PlayStatus is set to play locally without waiting for the speaker.
                        var cnExecute = TypeDescriptor.GetProperties(p)["ItemSelectCommand"];
                        if (cnExecute != null)
                        {
                            var cmd = cnExecute.GetValue(p) as ICommand;
                            cmd.Execute(p);
                            this.PlayStatus = PlayStatuses.play;
                        }
                    }));
            }
        }

        public ICommand GetPlayListCommand
        {
            get
            {
                // The can-execute predicate disables the command once the playlist is open, so it
                // only opens and never closes.
                return _getPlayListCommand ??
                       (_getPlayListCommand = new RelayCommand(
                           p => { IsPlayListOpened = true; },
                           e => (!IsPlayListOpened)));
            }
        }

        public ICommand FavoriteCommand
        {
            get
            {
                return _favoriteCommand ??
                       (_favoriteCommand = new Command(ExecuteFavoriteCommand));
            }
        }

        private void ExecuteFavoriteCommand(object parameter)
        {
            // Flips the backing field without a notification. Only the IsFavorite setter used
            // further down raises one.
            _isFavorite = !_isFavorite;

            ObservableCollection<MyPcBaseMusicListItem> items = new ObservableCollection<MyPcBaseMusicListItem>();

            if (items != null)
            {
                items.Clear();
                
            }
            // An empty ListItems receives the current song. ListItems is also the source of the
            // removal branch, which removes the items marked as playing.
            if (_currentSong != null && ListItems.Count < 1)
            {
                ListItems.Add(_currentSong);
            }
            items.Add(_currentSong);

            List<MyPcBaseMusicListItem> selectedItem = items.ToList();
            
            // Adding sends only the now-playing song. Removal uses the ListItems entries flagged
            // IsPlaying, and then IsFavorite is set false if the now-playing id is found in the
            // favorites list.
            if (IsFavorite)
                MyPcPlaylists.Instance.AddFavoritesSongsToPlay(selectedItem, null);
            else
            {
                MyPcPlaylists.Instance.RemoveFromFavorite(ListItems.Where(e => e.IsPlaying).ToList());
                if (MyPcPlaylists.Instance.FavoritePlaylist != null)
                {
                    foreach (MyPcBaseMusicListItem item in MyPcPlaylists.Instance.FavoritePlaylist.SongList)
                    {
                        if (string.Equals(id, item.ObjectID))
                        {
                            IsFavorite = false;
                            break;
                        }
                    }
                }
            }
        }

        public ICommand PlaylistCommand
        {
            get
            {
                return _playlistCommand ??
                       (_playlistCommand = new Command(ExecutePlaylistCommand));
            }
        }

        private void ExecutePlaylistCommand(object parameter)
        {

            // Does nothing when no song is current. Otherwise MyPcPlaylists first prepares the
            // one-song item list and then adds it to a playlist.
            if (_currentSong != null)
            {
                if (ListItems.Count < 1)
                {
                    ListItems.Add(_currentSong);
                }
                MyPcPlaylists.Instance.CreateListForItemsToBeAddedInPLaylist(new List<MyPcBaseMusicListItem>() { _currentSong });
                MyPcPlaylists.Instance.AddSongsToPlaylist(new List<MyPcBaseMusicListItem>() { _currentSong }, null);
            }
        }

        #endregion

        #region responses

        private void RepeatModeResponse(object parameter)
        {
            var root = parameter as XElement;
            if (root == null)
                return;

            // Maps the speaker's text to the numeric mode: off is 0, all is 1 and one is 2.
            // Unrecognised text leaves RepeatMode unchanged.
            var repeateMode = XmlServiceHelper.GetElementValue(root, "repeat");
            if (repeateMode == RepeateMode.off.ToString())
                RepeatMode = 0;
            else if (repeateMode == RepeateMode.one.ToString())
                RepeatMode = 2;
            else if (repeateMode == RepeateMode.all.ToString())
                RepeatMode = 1;
        }

        private void ShuffleModeResponse(object parameter)
        {
            var root = parameter as XElement;
            if (root == null)
                return;

            // Only the on and off values are recognised; any other text leaves ShuffleMode
            // unchanged.
            var shuffleMode = XmlServiceHelper.GetElementValue(root, "shuffle");
            if (shuffleMode == Switch.on.ToString())
                this.ShuffleMode = true;
            else if (shuffleMode == Switch.off.ToString())
                this.ShuffleMode = false;
        }

        /// <summary>
        /// Public entry point for now-playing XML. It clears IsBusy, fills the display fields,
        /// marks the track in the queue, favorites and ListItems, records the player type, builds
        /// CurrentSong on the UI thread, and finally requests the playlist again from index 0.
        /// </summary>
        public void GetPlayerInfo(XElement root)
        {
            IsBusy = false;
            if (root != null)
            {
                Title = XmlServiceHelper.GetElementValue(root, "title");
                Artist = XmlServiceHelper.GetElementValue(root, "artist");
                Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");

                var sourceName = XmlServiceHelper.GetElementValue(root, "sourcename");

                sourceDmsUuid = XmlServiceHelper.GetElementValue(root, "device_udn");

                // A source whose UDN equals this PC's DmsUid is shown under the MyPC title. The
                // SourceName setter may still swap in the device source name.
                SourceName = (sourceDmsUuid == DmsHelper.DmsUid) ? Resources.Common.Title_MyPC : sourceName;
                string trackLength = XmlServiceHelper.GetElementValue(root, "timelength");
                // Non-empty timelength text is parsed as a TimeSpan and stored in whole seconds,
                // so 00:03:25 gives 205; empty text gives 0.
                TrackLength = !String.IsNullOrEmpty(trackLength) ? (int)TimeSpan.Parse(trackLength).TotalSeconds : 0;
                // playtime arrives in milliseconds, so 65000 becomes 65. It is set after
                // TrackLength because a changed length resets the position to zero.
                TrackPosition = XmlServiceHelper.GetIntValue(root, "playtime") / 1000;
                id = XmlServiceHelper.GetElementValue(root, "objectid");
                if (MyPcPlaylists.Instance.QueuePlaylist != null)
                {
                    MyPcPlaylists.Instance.QueuePlaylist.SetFocuSong(id, true);
                }
                
                if (MyPcPlaylists.Instance.FavoritePlaylist != null)
                {
                    // IsFavorite ends true when any favorite has the same ObjectID and false
                    // otherwise. An empty favorites list leaves it unchanged.
                    foreach (MyPcBaseMusicListItem item in MyPcPlaylists.Instance.FavoritePlaylist.SongList)
                    {
                        if (id.Equals(item.ObjectID))
                        {
                            IsFavorite = true;
                            break;
                        }
                        IsFavorite = false;
                    }
                }
                SetCurrent(id);
                string playerType = XmlServiceHelper.GetElementValue(root, "playertype");
                string deVeiceDmsUuid = XmlServiceHelper.GetElementValue(root, "device_udn");
                // Sets MyPCPlayerType and DeveiceDmsUuid; PlaySelectedExecute later uses
                // DeveiceDmsUuid to choose between myphone and allshare.
                SetPlayerType(playerType, deVeiceDmsUuid);

                Action act = null;
                    // TimeLength is rebuilt from the whole-second TrackLength, so the 205 seconds
                    // of the example become a play-time string and any milliseconds are gone.
                    act = () => CurrentSong = new MyPcSongListItem(null, id, XmlServiceHelper.GetElementValue(root, "device_udn"),
                       XmlServiceHelper.GetElementValue(root, "parentid"), null, null, null)
                       {
                           Title = this.Title,
                           Artist = this.Artist,

                           Album = XmlServiceHelper.GetElementValue(root, "album"),
                           Thumbnail = this.Thumbnail,
                           TimeLength = ServiceHelper.MillisecondsToPlaytime((ulong)TrackLength * 1000),
                           PlayIndex = XmlServiceHelper.GetIntValue(root, "playindex"),
                           Category = new CategoryInfo()
                           {
                               Title = XmlServiceHelper.GetElementValue(root, "album"),
                               Thumbnail = this.Thumbnail
                           }                                
                       };

                // CurrentSong is assigned through STASyncInvoke so its change notification is
                // raised on the UI thread.
                Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke(act);
                ReloadPlaylist();
            }
        }

        private void SetPlayerType(string playerType, string deveiceDmsUuid)
        {
            // Only myphone and allshare are recognised, and any other type leaves both properties
            // unchanged. For myphone the UDN argument is ignored and this PC's DmsUid is used.
            if (playerType == "myphone")
            {
                MyPCPlayerType = "myphone";
                DeveiceDmsUuid = DmsHelper.DmsUid;
            }
            if (playerType == "allshare")
            {
                MyPCPlayerType = playerType;
                DeveiceDmsUuid = deveiceDmsUuid;
            }
        }

        private void SetCurrent(string objectId)
        {
            // Moves the IsPlaying mark to the first item with the given id. When no item matches,
            // no item stays marked, but the id is kept so a later page can be marked when it
            // arrives.
            var playing = _listItems.FirstOrDefault(o => o.IsPlaying);
            if (playing != null)
                playing.IsPlaying = false;
            var c = _listItems.FirstOrDefault(o => o.ObjectID == objectId);
            if (c != null)
                c.IsPlaying = true;
            CurrentObjectId = objectId;
        }

        private void PlayStatusResponse(object parameter)
        {
            var root = parameter as XElement;
            if (root != null)
                GetPlayStatus(root);
        }

        public  void OnErrorEventResponse(object parameter)
        {
            // Runs synchronously on the UI dispatcher and acts only while the main window's view
            // model reports ScreenRender. For result ng it reads errCode: NETWORK_TIMEOUT_ERROR
            // shows a buffering toast and is then muted until errorreset runs, and URL_OPEN_FAIL
            // shows an unable-to-play toast every time.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainApplicationViewModel CPview = Application.Current.MainWindow.DataContext as MainApplicationViewModel;
                if (CPview != null && CPview.ScreenRender)
                {
                    var root = parameter as XElement;
                    if (root == null)
                        return;
                    string result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
                    if (result.ToLower().Equals("ng"))
                    {
                        string errCode = root.Element("response").Element("errCode").Value;
                        if (errCode.ToUpper().Equals("NETWORK_TIMEOUT_ERROR") && !_bNetworktimeout)
                        {
                            PopUpFactory.ToastMessage(WirelessAudio.Resources.Common.MEDIA_BUFFER_ERROR, 6000, 440, 160);
                            _bNetworktimeout = true;
                            ErrorTimer.Start();
                            return;
                        }
                        if (errCode.ToUpper().Equals("URL_OPEN_FAIL"))
                        {
                            PopUpFactory.ToastMessage(WirelessAudio.Resources.Common.COM_UNABLE_TO_PLAY_THIS_TRACK, 6000, 440, 160);
                        }
                    }
                }
            }));
        }

        public void PlaybackStatusResponse(object root)
        {
            if (root == null)
                return;
            // Maps the reply the same way as GetPlayStatus: resume is shown as play. An ok reply
            // with an unreadable status, or any reply that is not ok, gives stop with TrackLength
            // int.MaxValue and position 0.
            var result = XmlServiceHelper.GetElementAttrValue((XElement)root, "response", "result");
            if (result.ToLower().Equals("ok"))
            {
                PlayStatuses tmpPlayStatus;
                if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out tmpPlayStatus))
                    PlayStatus = (tmpPlayStatus == PlayStatuses.resume) ? PlayStatuses.play : tmpPlayStatus;
                else
                {
                    PlayStatus = PlayStatuses.stop;
                    TrackLength = int.MaxValue;
                    TrackPosition = 0;
                }
            }
            else
            {
                PlayStatus = PlayStatuses.stop;
                TrackLength = int.MaxValue;
                TrackPosition = 0;
            }
            IsBusy = false;
        }

        private void MusicPlayTimeResponse(object parameter)
        {
            var root = parameter as XElement;
            // Confirms a seek by stopping the revert timer. If local counting was paused, it takes
            // the reported playtime and resumes counting and seeking. A paused or stopped player
            // is then sent resume, so a seek also restarts playback.
            if (root != null && XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok")
            {
                trackTimer.Stop();
                if (!_timer.Enabled)
                {
                    _trackPosition = XmlServiceHelper.GetIntValue(root.Element("response"), "playtime");
                    _timer.Enabled = true;
                    _isTrackSeekEnabled = true;
                    OnPropertyChanged("IsTrackSeekEnabled");
                    OnPropertyChanged("TrackPosition");
                }
                switch (_playStatus)
                {
                    case PlayStatuses.play:
                        break;
                    case PlayStatuses.stop:
                    case PlayStatuses.pause:
                        SendRequestUic(RequestsFactoryUic.SetPlaybackControl("resume"));
                        break;
                }
            }
        }

        private void OnPlaylistResponse(XElement root)
        {
            // Handles one page of the speaker's current playlist on the UI thread. A start index
            // of 0 means a fresh list, so ListItems and LoadedItems are cleared; any other start
            // index appends.
            Action act = () =>
                {
                    if (root != null)
                    {
                        var response = root.Element("response");
                        if (XmlServiceHelper.GetElementAttrValue(response, "result") == "ok")
                        {
                            var sourceName = XmlServiceHelper.GetElementValue(response, "sourcename");
                            SourceName = (sourceDmsUuid == DmsHelper.DmsUid) ? Resources.Common.Title_MyPC : sourceName;
                            TotalListCount = XmlServiceHelper.GetIntValue(response, "listtotalcount");
                            var currentListItems = XmlServiceHelper.GetIntValue(response, "liststartindex");
                            if (currentListItems == 0)
                            {
                                LoadedItems = 0;
                                ListItems.Clear();
                            }
                            var musiclist = response.Element("musiclist").Elements("music");
                            // PlayIndex counts on from the start index, so a page starting at 30
                            // with 30 entries gets indexes 30 to 59.
                            int counter = currentListItems;
                            string title;
                            string artist;
                            string id;
                            string album;
                            string thumbnail;
                            string trackLength;
                            MyPcBaseMusicListItem song;

                            foreach (XElement music in musiclist)
                            {
                                title = XmlServiceHelper.GetElementValue(music, "title");
                                artist = XmlServiceHelper.GetElementValue(music, "artist");
                                id = XmlServiceHelper.GetElementAttrValue(music, "object_id");
                                album = XmlServiceHelper.GetElementValue(music, "album");
                                thumbnail = XmlServiceHelper.GetElementValue(music, "thumbnail");
                                trackLength = XmlServiceHelper.GetElementValue(music, "timelength");
                                // Blank or whitespace album names get the placeholder <unknown>.
                                if (String.IsNullOrWhiteSpace(album))
                                    album = "<unknown>";
                                // Selecting an entry routes to PlaySelectedCommand, which plays
                                // the loaded list from this entry's PlayIndex.
                                song = new MyPcBaseMusicListItem(null, id, "")
                                {
                                    Title = title,
                                    Artist = artist,
                                    Album = album,
                                    Thumbnail = thumbnail,
                                    TimeLength = trackLength,
                                    PlayIndex = counter,
                                    ItemSelectCommand = PlaySelectedCommand
                                };

                                ListItems.Add(song);
                                counter++;
                            }

                            // Reapplies the playing mark, since the now-playing item may have
                            // arrived only in this page.
                            SetCurrent(_currentObjectId);

                            IsBusy = false;
                            // The new count becomes the start index of the next page request.
                            LoadedItems = ListItems.Count;
                            OnPropertyChanged("LoadedItems");
                        }
                        else
                        {
                            // A reply that is not ok only clears the busy flag and keeps the
                            // loaded items.
                            IsBusy = false;
                        }
                    }
                };
            Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke(act);
        }

        private void Delayed(int delay, Action action)
        {
            // A WinForms timer raises Tick on the thread that created it, through that thread's
            // message loop. It stops itself after the first tick, so the action runs once.
            var t = new System.Windows.Forms.Timer();
            t.Interval = delay;
            t.Tick += (s, e) =>
            {
                action.Invoke();
                t.Stop();
            };
            t.Start();
        }

        private void GetPlayStatus(XElement root)
        {

            // Reached through PlayStatusResponse; it applies the same status mapping as
            // PlaybackStatusResponse.
            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (result.ToLower().Equals("ok"))
            {
                PlayStatuses tmpPlayStatus;
                if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out tmpPlayStatus))
                    PlayStatus = (tmpPlayStatus == PlayStatuses.resume) ? PlayStatuses.play : tmpPlayStatus;
                else
                {
                    PlayStatus = PlayStatuses.stop;
                    TrackLength = int.MaxValue;
                    TrackPosition = 0;
                }
            }
            else
            {
                PlayStatus = PlayStatuses.stop;
                TrackLength = int.MaxValue;
                TrackPosition = 0;
            }
            IsBusy = false;
        }

        private RepeateMode ParseRepeateMode(int value)
        {
            // Inverse of RepeatModeResponse: 0 is off and 1 is all, and any other value, including
            // 2, is one.
            switch (value)
            {
                case 0:
                    return RepeateMode.off;
                case 1:
                    return RepeateMode.all;
                default:
                    return RepeateMode.one;
            }
        }
        #endregion

        #region "Private methods"



        private void ReloadPlaylist()
        {
            // Marks the view busy and, 200 ms later, requests the playlist from index 0, which
            // makes OnPlaylistResponse rebuild ListItems from scratch.
            Action act = () =>
                {
                    IsBusy = true;

                    Delayed(delayTime, () =>
                    {
                        SendRequestUic(RequestsFactoryUic.GetCurrentPlaylist(0, _itemsPerPage));
                    });
                };
            Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke(act);
        }
        #endregion
    }
}
