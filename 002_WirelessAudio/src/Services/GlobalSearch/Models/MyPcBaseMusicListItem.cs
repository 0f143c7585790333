/*
 * Shared base for music rows from the PC media server: it stores the server id, object id and view
 * model, offers bindable metadata properties, and by default turns selection into a folder
 * playback request. At construction it asks the current player whether this object is the one
 * playing, so the row starts with a matching IsPlaying state. Subclasses replace ItemSelectCommand
 * and NewPlayCommand to change what selection does.
 */
using CategoryInfo = WirelessAudio.Services.MyPC.Models.CategoryInfo;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.GlobalSearch.Models
{
	public class MyPcBaseMusicListItem : MyPcBaseListItem
	{
		#region

		private const string UNKNOWN = "Unknown";

		protected ServiceBaseViewModel _serviceBaseViewModel;
		protected string _objectIdsong = string.Empty;
		protected string _dmsUid;

		private string _genre;
		private string _artist;
		private string _album;
		private string _thumbnail;
		private string _timeLength;
		private bool _isPlaying;
		private int _playIndex;
		private string _parentId1 = string.Empty;
		private string _parentId2 = string.Empty;
		private CategoryInfo _categoryinfo;
		private ICommand _itemSelectCommand;
		private ICommand _newplayCommand;

		public MyPcBaseMusicListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
			: base(objectId)
		{
			// A null or empty server id falls back to DmsHelper.DmsUid.
			if (!string.IsNullOrEmpty(dmsUid))
			{
				_dmsUid = dmsUid;
			}
			else
			{
				_dmsUid = DmsHelper.DmsUid;
			}
			// Holds the same value as ObjectID from the base class.
			_objectIdsong = objectId;
			_serviceBaseViewModel = serviceBaseViewModel;

			// FindResource throws when no resource has this key; a resource of another type gives
			// null and leaves IsPlaying false, as does a current player that is not a
			// MyPcPlayerViewModel.
			var speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
			if (speakerLocator == null) { return; }
			var player = speakerLocator.CurrentPlayer as MyPcPlayerViewModel;
			if (player == null) { return; }
			IsPlaying = (ObjectID == player.CurrentObjectId);
		}

		/// <summary>
		/// Turns null or empty text into "Unknown", so setting Artist to "" stores "Unknown";
		/// Thumbnail and TimeLength skip this and keep empty values.
		/// </summary>
		private string ValidateValue(string value)
		{
			if (!string.IsNullOrEmpty(value)) { return value; }
			return UNKNOWN;
		}

		#endregion

		#region

		public string Genre
		{
			get { return _genre; }
			set
			{
				_genre = ValidateValue(value);
				OnPropertyChanged("Genre");
			}
		}

		public string ObjectIDSong
		{
			get { return _objectIdsong; }
		}

		public string Artist
		{
			get { return _artist; }
			set
			{
				_artist = ValidateValue(value);
				OnPropertyChanged("Artist");
			}
		}

		public string Album
		{
			get { return _album; }
			set
			{
				_album = ValidateValue(value);
				OnPropertyChanged("Album");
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

		public string TimeLength
		{
			get { return _timeLength; }
			set
			{
				_timeLength = value;
				OnPropertyChanged("TimeLength");
			}
		}

		public bool IsPlaying
		{
			get { return _isPlaying; }
			set
			{
				_isPlaying = value;
				OnPropertyChanged("IsPlaying");
			}
		}

		public int PlayIndex
		{
			get { return _playIndex; }
			set
			{
				_playIndex = value;
				OnPropertyChanged("PlayIndex");
			}
		}

		public string ParentId1
		{
			get { return _parentId1; }
			set
			{
				_parentId1 = value;
				OnPropertyChanged("ParentId1");
			}
		}

		public string ParentId2
		{
			get { return _parentId2; }
			set
			{
				_parentId2 = value;
				OnPropertyChanged("ParentId2");
			}
		}

		public CategoryInfo Categoryinfo
		{
			get { return _categoryinfo; }
			set
			{
				_categoryinfo = value;
				OnPropertyChanged("Categoryinfo");
			}
		}

		#endregion

		#region ICommands

		public virtual ICommand NewPlayCommand
		{
			get { return _newplayCommand; }
			set
			{
				_newplayCommand = value;
				OnPropertyChanged("NewPlayCommand");
			}
		}

		private void PlaySongExecute()
		{
			// Sends ParentId1 as the container and the current PlayIndex; with the defaults that
			// is an empty string and 0.
			_serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _parentId1, _objectId, PlayIndex), ActionPriority.Normal, false);
		}

		public virtual ICommand ItemSelectCommand
		{
			get
			{
				// Built once and executable only while a view model is present; the setter
				// replaces it without raising PropertyChanged.
				return _itemSelectCommand ?? (_itemSelectCommand = new RelayCommand(
					(e) =>
					{
						PlaySongExecute();
					},
					(p) => _serviceBaseViewModel != null));
			}
			set
			{
				_itemSelectCommand = value;
			}
		}

		#endregion
	}
}
