/*
 * Wraps one music element from a media server listing as a bindable list item and turns selection
 * into a playback request. The constructor copies the element's fields into strings, formats the
 * duration, and keeps the view model used later to send the request. ItemSelectCommand runs
 * PlaySongExecute, which needs a numeric play index and the stored server id.
 */
using BaseListItem = WirelessAudio.Services._ServiceBase.ListItemsModels.BaseListItem;
using WirelessAudio.Services.Devices;
using System;
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Helpers;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class MusicModel : BaseListItem
    {
	  #region

	  public MusicModel(XElement xml_PCMusicList_music, string ParentId, ServiceBaseViewModel serviceBaseViewModel)
        {
            // On a null element the constructor stops before anything is set, so every field keeps
            // its initializer, including Timelength as an empty string rather than "0".
            if (xml_PCMusicList_music == null) { return; }
            // Casting a missing element or attribute to string yields null, which ?? turns into an
            // empty string; any exception is swallowed, leaving later fields at their defaults
            // while the duration is still parsed.
            try {
                _parentId = ParentId;
                _dmsUid = (string)xml_PCMusicList_music.Element("device_udn") ?? "";
                object_id = (string)xml_PCMusicList_music.Attribute("object_id") ?? "";
                _serviceBaseViewModel = serviceBaseViewModel;
                type = (string)xml_PCMusicList_music.Element("type") ?? "";
                playindex = (string)xml_PCMusicList_music.Element("playindex") ?? "";
                name = (string)xml_PCMusicList_music.Element("name") ?? "";
                _title = (string)xml_PCMusicList_music.Element("title") ?? "";
                artist = (string)xml_PCMusicList_music.Element("artist") ?? "";
                album = (string)xml_PCMusicList_music.Element("album") ?? "";
                thumbnail = (string)xml_PCMusicList_music.Element("thumbnail") ?? "";
                var element = xml_PCMusicList_music.Element("genre");
                if (element != null) {
                    genre = element.Value;
                }
            }
            catch (Exception) { }
            var timelengthElement = (string)xml_PCMusicList_music.Element("timelength");
            DateTime parsedTimelength;
            // Keeps only the time part: "00:03:25" parses with Hour 0 and becomes "03:25",
            // "1:02:03" stays "1:02:03", and an empty or unparsable value becomes "0". Parsing
            // follows the current culture.
            timelength = !string.IsNullOrEmpty(timelengthElement) && DateTime.TryParse(timelengthElement, out parsedTimelength) ? parsedTimelength.ToString(parsedTimelength.Hour > 0 ? "H:mm:ss" : "mm:ss") : "0";
        }

	  protected ServiceBaseViewModel _serviceBaseViewModel;
        private string object_id = "";
        private string type = "";
        private string genre = "";
        private string _parentId = "";
        private string playindex = "";
        private string name = "";
        private string title = "";
        private string artist = "";
        private string album = "";
        private string thumbnail = "";
	   private string _dmsUid = "";
        private string timelength = "";
	   private bool _isPlaying;
	   private ICommand _itemSelectCommand;

        public string ObjectID
        {
            // Prefixes the raw id, so object_id "42" is reported as "songs:42"; this prefixed form
            // is what the playback request sends.
            get { return "songs:" + object_id; }
        }

        public string Type
        {
            get { return type; }
        }

        public string Genre
        {
            get { return genre; }
        }

        public string ParentID
        {
            get { return _parentId; }
        }

        public string PlayIndex
        {
            get { return playindex; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Artist
        {
            get { return artist; }
        }

        public string Album
        {
            get { return album; }
        }

        public string Thumbnail
        {
            get { return thumbnail; }
        }

        public string DMSUID
        {
            get { return _dmsUid; }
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

	   private void PlaySongExecute()
	   {
            int playIndexValue;
            // A play index such as "abc" or an empty string stops here, and no request is sent.
            if (!int.TryParse(PlayIndex, out playIndexValue)) { return; }
            _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, "songs", ObjectID, playIndexValue, "allshare", "device1"), ActionPriority.Normal, false);
	   }

	   public ICommand ItemSelectCommand
	   {
		  get
		  {
			 // Built once on first read; it can execute only while a view model is present, which
			 // guards the SendRequest call.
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
			 OnPropertyChanged("ItemSelectCommand");
		  }
	   }

        public string Timelength
        {
            get { return timelength; }
        }
	  #endregion
    }
}
