/*
 * Drives the Amazon player panel for one speaker. It copies the speaker's now-playing XML into
 * bindable properties and turns button commands into requests queued on the speaker communicator.
 * GetPlayerInfo sets title, artist, album, length, modes, artwork and status, then marks the
 * current media in the playlist view model; "AmazonRadioPlayList" messages fill that playlist
 * through GetRadioPlayList. Track position is never read from the XML: a one-second timer advances
 * it locally while the status is play. A change of TrackLength resets the position, and reaching
 * the length stops the timer. _positionLock ties the timer tick, length changes and Dispose
 * together.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Amazon;
using WirelessAudio.Services.Amazon.ViewModels;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class AmazonPlayerViewModel : ViewModelBase, ICommonPlayer, IDisposable
    {
        private readonly ISpeakerCommunicator _communicator;
        private readonly String _cpName = String.Empty;

        private IVolumeViewModel _volumeViewModel;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the tick
        /// takes _positionLock.
        /// </summary>
        private Timer _playerTimer;

        private ICommand _setRepeateModeCommand;
        private ICommand _rewindCommand;
        private ICommand _playCommand;
        private ICommand _forwardCommand;
        private ICommand _getCpPlayListCommand;
        private ICommand _objectDropCommand;
        private ICommand _setShuffleModeCommand;

        private String _title = String.Empty;
        private String _artist = String.Empty;
        private String _album = String.Empty;
        private bool _isPlayListVisible = true;
        private AmazonPlayListViewModel _playList;

        private bool _isPlayListOpened;
        private PlayStatuses _playStatus;
        private BitmapImage _thumbnail;
        private int _trackLength;
        private int _trackPosition;
        private bool _isGrouped;
        private bool _shuffleMode;
        /// <summary>
        /// Cycles through 0, 1 and 2 via SetRepeatModeCommand. It is also overwritten from the
        /// speaker's XML.
        /// </summary>
        private int _repeatMode;
        private bool _isBusy;
        /// <summary>
        /// Guards _trackLength, _trackPosition and the _playerTimer reference against the timer
        /// thread.
        /// </summary>
        private readonly object _positionLock = new object();

        public AmazonPlayerViewModel(IVolumeViewModel volumeViewModel, String cpName)
        {
            _volumeViewModel = volumeViewModel;
            _communicator = _volumeViewModel.Communicator;

            // The stored name gets "Music" appended to the name passed in.
            _cpName = cpName + "Music";

            _communicator.Register("AmazonRadioPlayList", new XSTARelayCommand(GetRadioPlayList));
            // The timer is created disabled. Only the PlayStatus setter turns it on, adding one
            // position unit per second.
            _playerTimer = new Timer(1000);
            _playerTimer.Elapsed += OnPlayerTimerElapsed;

            _playList = new AmazonPlayListViewModel(_communicator);
            // Asks for the playlist at once. The reply arrives through the handler registered
            // above.
            _playList.GetPlayList();
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (_communicator != null)
            {
                _communicator.UnRegister("AmazonRadioPlayList");
            }

            // The timer is stopped, disposed and nulled under the same lock the tick uses. A tick
            // that arrives afterwards sees null and returns without changing the position.
            lock (_positionLock)
            {
                if (_playerTimer != null)
                {
                    _playerTimer.Elapsed -= OnPlayerTimerElapsed;
                    _playerTimer.Stop();
                    _playerTimer.Dispose();
                    _playerTimer = null;
                }
            }

            if (_playList != null)
            {
                _playList.Dispose();
                _playList = null;
            }
        }

        #endregion

        #region SetRepeatModeCommand

        public ICommand SetRepeatModeCommand
        {
            get
            {
                return _setRepeateModeCommand ??
                       (_setRepeateModeCommand = new STARelayCommand(ExecuteSetRepeateModeCommand));
            }
        }

        private void ExecuteSetRepeateModeCommand(object parameter)
        {
            // Moves 0 to 1, 1 to 2 and 2 back to 0. The UI shows the new mode before the speaker
            // confirms it.
            RepeatMode = (_repeatMode == 2) ? 0 : _repeatMode + 1;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetRepeatMode(_repeatMode),
                                                              ActionPriority.Normal);
        }

        #endregion

        #region RewindCommand

        public ICommand RewindCommand
        {
            get
            {
                return _rewindCommand ??
                       (_rewindCommand = new RelayCommand(RewindCommandExecute, e => true));
            }
        }

        private void RewindCommandExecute(object parameter)
        {
            // Local position counting pauses until the next status update re-enables the timer
            // through PlayStatus.
            _playerTimer.Enabled = false;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPreviousTrack(), ActionPriority.Normal);
        }

        #endregion

        #region PlayCommand

        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ??
                       (_playCommand = new RelayCommand(PlayCommandExecute, e => true));
            }
        }

        private void PlayCommandExecute(object parameter)
        {
            // The status flips at once, before the speaker replies. Any other status sends no
            // request.
            switch (_playStatus)
            {
                case PlayStatuses.play:
                    PlayStatus = PlayStatuses.pause;
                    _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlaybackControl("pause"), ActionPriority.Normal);
                    break;
                case PlayStatuses.pause:
                case PlayStatuses.stop:
                    PlayStatus = PlayStatuses.play;
                    _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlaybackControl("play"), ActionPriority.Normal);
                    break;
            }
        }

        #endregion

        #region ForwardCommand

        public ICommand ForwardCommand
        {
            get
            {
                return _forwardCommand ??
                       (_forwardCommand = new RelayCommand(ForwardCommandExecute, e => true));
            }
        }

        private void ForwardCommandExecute(object parameter)
        {
            _playerTimer.Enabled = false;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetSkipCurrentTrack(), ActionPriority.Normal);
        }

        #endregion

        #region GetCpPlayListCommand

        public ICommand GetCpPlayListCommand
        {
            get
            {
                return _getCpPlayListCommand ??
                       (_getCpPlayListCommand = new RelayCommand(GetCpPlayListCommandExecute, e => true));
            }
        }

        private void GetCpPlayListCommandExecute(object parameter)
        {
            IsPlayListOpened = true;
            Playlist.GetPlayList();
        }

        #endregion

        #region ObjectDropCommand

        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ??
                       (_objectDropCommand = new RelayCommand(param =>
                       {
                           // Reads a property named "ItemSelectCommand" from the dropped object
                           // and runs it with the object itself as the parameter. Objects without
                           // that property are ignored.
                           var command = TypeDescriptor.GetProperties(param)["ItemSelectCommand"];
                           if (command != null)
                               (command.GetValue(param) as ICommand).Execute(param);
                       }));
            }
        }

        #endregion

        #region SetShuffleModeCommand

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
            // Toggles locally first, then sends 1 for on and 0 for off.
            ShuffleMode = !ShuffleMode;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetToggleShuffle(ShuffleMode ? 1 : 0), ActionPriority.Normal);
        }

        #endregion

        #region ICommonPlayer Interface

        public void GetPlayerInfo(XElement e)
        {
            // A null element leaves every property unchanged.
            if (e == null) return;

            Title = XmlServiceHelper.GetElementValue(e, "title");
            Artist = XmlServiceHelper.GetElementValue(e, "artist");
            Album = XmlServiceHelper.GetElementValue(e, "album");
            // When the length changes, the TrackLength setter resets the position to 0, so a new
            // track counts from zero. An equal length keeps the current count.
            TrackLength = XmlServiceHelper.GetIntValue(e, "tracklength");
            // Only the exact text "1" turns shuffle on.
            ShuffleMode = XmlServiceHelper.GetElementValue(e, "shufflemode") == "1";
            RepeatMode = XmlServiceHelper.GetIntValue(e, "repeatmode");

            PlayStatuses status;
            var url = XmlServiceHelper.GetElementValue(e, "thumbnail");
            var mediaId = XmlServiceHelper.GetElementValue(e, "mediaid");
            // Without a thumbnail URL, the previous image stays. OnLoad reads the whole image into
            // memory during loading. A string that is not an absolute URI makes new Uri throw
            // UriFormatException.
            if (!String.IsNullOrEmpty(url))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(url);
                image.EndInit();
                Thumbnail = image;
            }

            // Any value that TryParse rejects, including an empty one, is treated as play.
            if (Enum.TryParse(XmlServiceHelper.GetElementValue(e, "playstatus"), out status))
            {
                PlayStatus = status;
            }
            else
            {
                PlayStatus = PlayStatuses.play;
            }

            // The media id is passed even when empty, so the playlist can mark the current item.
            Playlist.SetCurrent(mediaId);
        }

        public String ServiceName
        {
            get { return "Amazon"; }
        }

        #endregion

        private void GetRadioPlayList(XElement e)
        {
            if (e == null) return;
            // The playlist is refreshed in place, then "Playlist" is raised so bindings pick up
            // the change.
            _playList.ProcessItems(e);
            OnPropertyChanged("Playlist");
        }

        #region Properties

        public AmazonPlayListViewModel Playlist 
        {
            get
            {
                return _playList;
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

        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;

                // The local position advances only while the status is play.
                _playerTimer.Enabled = _playStatus == PlayStatuses.play;

                OnPropertyChanged("PlayStatus");
                // TargetPlayStatus is derived from PlayStatus, so it is notified together with it.
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        public PlayStatuses TargetPlayStatus
        {
            // Gives the status the play button would switch to: play gives pause, any other status
            // gives play.
            get { return (PlayStatus == PlayStatuses.play) ? PlayStatuses.pause : PlayStatuses.play; }
        }

        public String Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public String Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public String Album
        {
            get { return _album; }
            set
            {
                _album = value;
                OnPropertyChanged("Album");
            }
        }

        public BitmapImage Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                if (_thumbnail != null) _thumbnail.CacheOption = BitmapCacheOption.OnLoad;
                OnPropertyChanged("Thumbnail");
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
                // Runs under the lock so a tick cannot increment the old position while the length
                // changes.
                lock (_positionLock)
                {
                    if (_trackLength != value)
                    {
                        TrackPosition = 0;
                    }
                    _trackLength = value;
                }
                OnPropertyChanged("TrackLength");
            }
        }

        public int TrackPosition
        {
            get { return _trackPosition; }
            set
            {
                _trackPosition = value;
                // Stops counting at the end. With length 200, the tick that reaches 200 disables
                // the timer; a length of 0 stops it at once.
                if (_trackPosition >= _trackLength)
                {
                    _playerTimer.Enabled = false;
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

        public bool ShuffleMode
        {
            get { return _shuffleMode; }
            set
            {
                _shuffleMode = value;
                OnPropertyChanged("ShuffleMode");
            }
        }

        public int RepeatMode
        {
            get { return _repeatMode; }
            set
            {
                _repeatMode = value;
                OnPropertyChanged("RepeatMode");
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

                // Needs the application resource "SpeakerLocator". FindResource throws if the key
                // is absent. The current speaker then updates its queue visibility.
                var locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var speaker = locator.CurrentSpeaker as BaseSpeakerViewModel;
                speaker.ChangeQueueVisibility();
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

        #endregion

        #region Private functions

        private void OnPlayerTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_positionLock)
            {
                if (_playerTimer == null) return;
                // Goes through the setter so the end-of-track check and the change notification
                // both run, here on the timer thread.
                ++TrackPosition;
            }
        }

        #endregion
    }
}
