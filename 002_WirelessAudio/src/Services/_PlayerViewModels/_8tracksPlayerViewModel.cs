/*
 * Keeps one streaming source's now-playing state in step with a speaker and turns user actions
 * into queued requests. GetPlayerInfo fills the track, mix, cover, status and both flags from a
 * full XML status root. Three callbacks registered on the speaker's communicator update play
 * status, the mix like flag and the track favourite flag from single replies. Commands and the two
 * flag setters send Set requests and update the view at once, and later server replies overwrite
 * those fields. A one-second timer advances TrackPosition while PlayStatus is play and stops once
 * the position reaches TrackLength.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using System.Xml.Linq;
using WirelessAudio.Services.EightTracks.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Services.EightTracks.Views;
using WirelessAudio.Devices;
using WirelessAudio.Views.UserControls.Player;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services._PlayerViewModels
{
	public class _8tracksPlayerViewModel: ViewModelBase, ICommonPlayer
	{
		/// <summary>
		/// Ticks every 1000 ms on a timer thread. Only the PlayStatus setter, the TrackPosition
		/// setter and ExecuteForwardCommand turn it on or off.
		/// </summary>
		readonly System.Timers.Timer _timer = new System.Timers.Timer(1000);

		/// <summary>
		/// Taken from the volume view model once, in the constructor. Assigning VolumeViewModel
		/// later leaves requests and callbacks on this first communicator.
		/// </summary>
		private readonly ISpeakerCommunicator _communicator;

		private IVolumeViewModel _volumeViewModel;
		private readonly string _serviceName;
		private SongInfoViewModel _songInfoViewModel;
		readonly string _serviceIcon;
		private bool _isBusy = false;
		private bool _isGrouped;
		private PlayStatuses _playStatus;
		private string _thumbnail = string.Empty;
		private string _title = "No Music";
		private string _artist = string.Empty;
		private string _album = string.Empty;
		private string _mixName = string.Empty;
		/// <summary>
		/// Compared with TrackPosition to decide when the timer stops. GetPlayerInfo replaces the
		/// start value of 1.
		/// </summary>
		private int _trackLength = 1;
		private int _trackPosition;
		/// <summary>
		/// The reply handlers and GetPlayerInfo write these two fields directly rather than through
		/// the setters, so a server update never sends a Set request back.
		/// </summary>
		private bool _isFavorite;
		private bool _isPlayListVisible = true;
		private bool _likeStatus;

		public _8tracksPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
		{
			_volumeViewModel = volumeViewModel;
			_communicator = _volumeViewModel.Communicator;
			_serviceName = serviceName;
			_songInfoViewModel = new SongInfoViewModel();
			// Example: the service name "Abc" gives "/Resources/Images/icon_source_abc_01.png".
			_serviceIcon = "/Resources/Images/icon_source_" + serviceName.ToLower() + "_01.png";
			// Each handler reads the element it updates. The MixLikeStatus reply goes to
			// LikeStatusResponce, which reads mixlikestatus. The LikeStatus reply goes to
			// MixLikeStatusResponce, which reads likestatus.
			RegisterCallBack("PlaybackStatus", new STARelayCommand(PlaybackStatusResponse));
			RegisterCallBack("MixLikeStatus", new STARelayCommand(LikeStatusResponce));
			RegisterCallBack("LikeStatus", new STARelayCommand(MixLikeStatusResponce));
			// Subscribed once here; Elapsed then runs on every tick while the timer is enabled.
			_timer.Elapsed += Elapsed;

		}

		/// <summary>
		/// Example: with the service name "Abc", the key "PlaybackStatus" is registered as
		/// "AbcPlaybackStatus".
		/// </summary>
		private void RegisterCallBack(string key, ICommand command)
		{
			_communicator.Register(_serviceName + key, command);
		}

		/// <summary>
		/// Requests are queued on the communicator rather than sent at once. By default they go at
		/// normal priority, and repeated requests are not filtered.
		/// </summary>
		protected void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
		{
			_communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
		}
		/// <summary>
		/// Runs on a timer thread and adds one second per tick. The TrackPosition setter stops the
		/// timer once the track end is reached.
		/// </summary>
		private void Elapsed(object sender, ElapsedEventArgs e)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (_timer.Enabled)
					TrackPosition+=1;
			}));
		}
		#region ICommonPlayer Members
		public string ServiceName
		{
			get { return _serviceName; }
		}

		public string ServiceIcon
		{
			get
			{
				return _serviceIcon;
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

		public PlayStatuses PlayStatus
		{
			get
			{
				return _playStatus;
			}
			set
			{
				_playStatus = value;
				// Only the play state runs the position timer; any other state freezes the
				// position.
				this._timer.Enabled = _playStatus == PlayStatuses.play;
				OnPropertyChanged("PlayStatus");
				// TargetPlayStatus is derived from this value, so the view is told that it changed
				// too.
				OnPropertyChanged("TargetPlayStatus");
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
				// Only an empty string becomes "No Music"; null is stored as it is.
				_title = (value == string.Empty) ? "No Music" : value;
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

		public string Album
		{
			get
			{
				return _album;
			}
			set
			{
				_album = value;
				OnPropertyChanged("Album");
			}
		}

		public string MixName
		{
			get { return _mixName; }
			set
			{
				_mixName = value;
				OnPropertyChanged("MixName");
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

				// Example: with TrackLength 180, the tick that brings the position to 180 disables
				// the timer.
				if(_trackPosition>=_trackLength)
				{
					_timer.Enabled = false;				
				}
				OnPropertyChanged("TrackPosition");
			}
		}

		/// <summary>
		/// Handles the PlaybackStatus reply and ends the busy state that PlayPause started.
		/// Enum.TryParse is case sensitive here. A value that does not parse is taken as play,
		/// which starts the timer.
		/// </summary>
		private void PlaybackStatusResponse(object root)
		{
			PlayStatuses playState;
			if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out playState))
			{
				PlayStatus = playState;
			}
			else
			{
				PlayStatus = PlayStatuses.play;
			}
			IsBusy = false;
		}

		/// <summary>
		/// Handles the mix like reply. The flag is set only when mixlikestatus is "1" and cleared
		/// for any other value. It then shows a matching toast and notifies the view without
		/// sending a request back. A reply that is not an XElement is ignored.
		/// </summary>
		private void LikeStatusResponce(object e)
		{
			var root = e as XElement;
			if (root == null)
				return;
			_likeStatus = (XmlServiceHelper.GetElementValue(root, "mixlikestatus") == "1");
			if(_likeStatus)
			{
				PopUpFactory.ToastMessage("Added to Liked",
					6000, 440, 160);
			}
			else
			{
				PopUpFactory.ToastMessage("Removed from Liked",
					6000, 440, 160);
			}
			
			OnPropertyChanged("LikeStatus");			
		}

		/// <summary>
		/// The action the play button offers: pause while playing, and play for pause, stop or any
		/// other state.
		/// </summary>
		public PlayStatuses TargetPlayStatus
		{
			get
			{
				return (PlayStatus != PlayStatuses.play)
						? PlayStatuses.play
						: PlayStatuses.pause;
			}
		}
		#endregion

		/// <summary>
		/// Setting this from a binding sends SetLikeStatus with "1" or "0". FavoriteCommand sends
		/// the same request by toggling the field directly.
		/// </summary>
		public bool IsFavorite
		{ 
			get { return _isFavorite; }
			set 
			{
				_isFavorite = value;
				SendRequest(CPMRequestFactory.Get("SetLikeStatus", value ? "1" : "0"));
				OnPropertyChanged("IsFavorite");
			}
		}

		/// <summary>
		/// Setting this from a binding sends SetLikeMix with "1" or "0", like LikeStatusCommand
		/// does.
		/// </summary>
		public bool LikeStatus
		{
			get
			{
				return _likeStatus;
			}
			set
			{
				_likeStatus = value;
				SendRequest(CPMRequestFactory.Get("SetLikeMix", value?"1":"0"));
				OnPropertyChanged("LikeStatus");
			}
		}

		/// <summary>
		/// The setter stores the value. It then asks the current speaker, found through the
		/// application's SpeakerLocator resource, to change its queue visibility.
		/// </summary>
		public bool IsPlayListVisible
		{
			get
			{
				return false;
			}
			set
			{
				_isPlayListVisible = value;
				OnPropertyChanged("IsPlayListVisible");
				var speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
				var tempSpeaker = speakerLocator.CurrentSpeaker as BaseSpeakerViewModel;
				tempSpeaker.ChangeQueueVisibility();
					
			}
		}

		/// <summary>
		/// Handles the track favourite reply. A likestatus of "1" sets the favourite and anything
		/// else clears it, with a matching toast. A reply that is not an XElement is ignored.
		/// </summary>
		private void MixLikeStatusResponce(object e)
		{
			var root = e as XElement;
			if (root == null)
				return;
			_isFavorite = (XmlServiceHelper.GetElementValue(root, "likestatus") == "1");
			if (_isFavorite)
			{
				PopUpFactory.ToastMessage(Resources.Common.Add_Favourite,
					6000, 440, 160);
			}
			else
			{
				PopUpFactory.ToastMessage(Resources.Common.Remove_Favourite,
					6000, 440, 160);
			}
			OnPropertyChanged("IsFavorite");
		}

		/// <summary>
		/// Applies a full status update; a null root is ignored. PlayStatus is set here, so the
		/// timer follows the new status, and TrackPosition restarts at 0 when the track changes. The flags are written to
		/// their fields, so no Set request goes back. IsBusy is cleared last.
		/// </summary>
		public void GetPlayerInfo(XElement root)
		{
			if (root == null)
				return;

			_songInfoViewModel.GetSongInfo(root);

			var previousTitle = _title;
			var previousLength = _trackLength;
			TrackLength = XmlServiceHelper.GetIntValue(root, "tracklength");
			PlayStatuses playState;
			if (Enum.TryParse(XmlServiceHelper.GetElementValue(root, "playstatus"), out playState))
			{
				PlayStatus = playState;
			}
			else
			{
				PlayStatus = PlayStatuses.play;
			}

			_likeStatus = (XmlServiceHelper.GetElementValue(root, "mixlikestatus") == "1");
			OnPropertyChanged("LikeStatus");

			_isFavorite = (XmlServiceHelper.GetElementValue(root, "likestatus") == "1");
			OnPropertyChanged("IsFavorite");

			Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");
			Title = XmlServiceHelper.GetElementValue(root, "title");
			Artist = XmlServiceHelper.GetElementValue(root, "artist");
			Album = XmlServiceHelper.GetElementValue(root, "album");
			MixName = XmlServiceHelper.GetElementValue(root, "mixname");
			if (Title != previousTitle || TrackLength != previousLength)
			{
				TrackPosition = 0;
			}

			//requery suggested needed for command controls to know that they should be disabled or 
			//at least that is what discussions of CommandManager.RequerySuggested() say you know
			CommandManager.InvalidateRequerySuggested();
			IsBusy = false;
		}
		#region PlayCommand

		private ICommand _playCommand;
		public ICommand PlayCommand
		{
			get
			{
				// Each command is created on first access and reused afterwards.
				return _playCommand ??
					(_playCommand = new RelayCommand(PlayPause, e => true));
			}
		}

		/// <summary>
		/// Updates PlayStatus at once instead of waiting for the speaker. The PlaybackStatus reply
		/// later confirms or corrects it and clears IsBusy. For a status other than play, pause or
		/// stop, no request is sent, but IsBusy is still set.
		/// </summary>
		private void PlayPause(object parameter)
		{
			switch (_playStatus)
			{
				case PlayStatuses.play:
					SendRequest(CPMRequestFactory.Get("SetPlaybackControl", "pause")); //pause
					PlayStatus = PlayStatuses.pause;
					break;
				case PlayStatuses.pause:
				case PlayStatuses.stop:
					SendRequest(CPMRequestFactory.Get("SetPlaybackControl", "play")); //play
					PlayStatus = PlayStatuses.play;
					break;
			}
			IsBusy = true;
		}
		#endregion

		#region ForwardCommand
		private ICommand _forwardCommand;
		public ICommand ForwardCommand
		{
			get
			{
				return _forwardCommand ??
					(_forwardCommand = new RelayCommand(ExecuteForwardCommand, e => true));
			}
		}

		private void ExecuteForwardCommand(object parameter)
		{
			// Stops position counting for the track being skipped. The next status update starts
			// the timer again if the state is play.
			this._timer.Enabled = false;
			IsBusy = true;
			SendRequest(CPMRequestFactory.Get("SetSkipCurrentTrack", null));
		}
		#endregion
		#region ShowSongInfo Command
		private ICommand _showSongInfoCommand;
		public ICommand ShowSongInfoCommand
		{
			get
			{
				return _showSongInfoCommand ??
					(_showSongInfoCommand = new RelayCommand(ExecuteShowSongInfoCommand));
			}
		}

		/// <summary>
		/// Shows the song info as a modal dialog. Its data is whatever GetPlayerInfo last loaded
		/// into the shared song info view model.
		/// </summary>
		private void ExecuteShowSongInfoCommand(object obj)
		{
			var songInfoView = new SongInfoView();
			songInfoView.DataContext = _songInfoViewModel;
			songInfoView.ShowDialog();
		}
		#endregion

		#region FavoriteCommand
		private ICommand _favoriteCommand;
		public ICommand FavoriteCommand
		{
			get
			{
				return _favoriteCommand ??
					(_favoriteCommand = new RelayCommand(ExecuteFavoriteCommand));
			}
		}

		/// <summary>
		/// Toggles the field and notifies the view by hand, sending the same request as the
		/// IsFavorite setter.
		/// </summary>
		private void ExecuteFavoriteCommand(object parameter)
		{
			_isFavorite = !_isFavorite;
			SendRequest(CPMRequestFactory.Get("SetLikeStatus", _isFavorite ? "1" : "0"));
			OnPropertyChanged("IsFavorite");
		}
		#endregion

		#region LikeStatusCommand
		private ICommand _likeStatusCommand;
		public ICommand LikeStatusCommand
		{
			get
			{
				return _likeStatusCommand ??
					(_likeStatusCommand = new RelayCommand(ExecutreLikeStatusCommand));
			}
		}

		/// <summary>
		/// Toggles the mix like flag. The MixLikeStatus reply later sets the final value and shows
		/// the toast.
		/// </summary>
		private void ExecutreLikeStatusCommand(object obj)
		{
			_likeStatus = !_likeStatus;
			SendRequest(CPMRequestFactory.Get("SetLikeMix", _likeStatus ? "1" : "0"));
			OnPropertyChanged("LikeStatus");
		}
		#endregion
	}
}
