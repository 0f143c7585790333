namespace WirelessAudio.Services.TuneIn.Models
{
    using PrimitivesMVVM;
    using WirelessAudio.Models;
    using WirelessAudio.Models.Enums;
    using System.Windows.Input;

    /// <summary>
    /// Base implementation for radio station model
    /// </summary>
    public class BaseRadioStation :
        ViewModelBase,
        IRadioStation
    {
        private bool _isPlaying;
        private bool _isSelected;

        public BaseRadioStation()
        {
        }

        /// <summary>
        /// Returns unique ID of radio stations
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Returns id of radio station
        /// </summary>
        public string MediaId { get; set; }

        /// <summary>
        /// Returns url of radio station thumbnail
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// Returns Radio Station Name
        /// </summary>
        public string StationName { get; set; }

        /// <summary>
        /// Returns Radio Music Genre
        /// </summary>
        public string MusicGenre { get; set; }

        /// <summary>
        /// Returns instance of tuneIn kind, it could be Favorite, My or Speaker Preset
        /// </summary>
        public TuneInKind Kind { get; set; }

        /// <summary>
        /// Returns True if item is a root folder
        /// </summary>
        public bool IsRootFolder { get; set; }

        /// <summary>
        /// Indicates whether station added to favorite or not.
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// play command of the item
        /// </summary>
        public ICommand ItemSelectCommand { get; set; }

        /// <summary>
        /// Indicates is station playing or not.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// Gets or set is item selected for drag & drop
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
