/*
 * Bindable radio station built from a station XML element. The constructor copies the contentid,
 * description, title, thumbnail and mediaid values into properties. It stores an optional command
 * that ItemSelectCommand exposes later. IsPlaying, IsSelected and Highlight raise change
 * notifications, while the other properties are plain.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services.TuneIn.Models
{
    public class RadioStation : ViewModelBase, IRadioStation
    {
        private bool _isPlaying;
        private bool _isSelected;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _highlight = string.Empty;
        private ICommand _playCommand;

        public RadioStation(XElement element, ICommand playCommand = null)
        {
            // Every station built here gets this fixed type value.
            MenuItemType = "2";
            // int.Parse throws when the contentid text is not an integer, so an element without a
            // usable contentid fails construction.
            Id = int.Parse(XmlServiceHelper.GetElementValue(element, "contentid"));
            MusicGenre = XmlServiceHelper.GetElementValue(element, "description");
            StationName = XmlServiceHelper.GetElementValue(element, "title");
            Thumbnail = XmlServiceHelper.GetElementValue(element, "thumbnail");
            MediaId = XmlServiceHelper.GetElementValue(element, "mediaid");

            // Kind, IsRootFolder and IsFavorite are not set here, so they keep their defaults
            // until a caller assigns them.
            _playCommand = playCommand;
        }

        #region Implementation of IRadioStation

        public int Id { get; set; }
        public string MediaId { get; set; }
        public string Thumbnail { get; set; }
        public string StationName { get; set; }
        public string MusicGenre { get; set; }
        public string MenuItemType { get; set; }
        public TuneInKind Kind { get; set; }
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");

            }
        }
        public string Highlight
        {
            get { return _highlight; }
            set
            {
                _highlight = value;
                OnPropertyChanged("Highlight");
            }
        }

        public bool IsRootFolder { get; set; }
        public bool IsFavorite { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Returns the command given to the constructor, or null when none was passed.
        /// </summary>
        public ICommand ItemSelectCommand
        {
            get { return _playCommand; }
        }

        #endregion
    }
}
