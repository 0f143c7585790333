/*
 * Bindable item models for artists, albums, playlists and songs. SongItem extends AlbumItem, which
 * extends ArtistItem, so a song carries its album and artist fields. Each setter raises a change
 * notification through BaseItem's OnPropertyChanged, even when the value is unchanged. The name
 * setters replace null or empty input with the shared no-name text, so their getters never return
 * an empty string after a set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WirelessAudio.Resources;

namespace WirelessAudio.Services.Amazon.Models {
	public class ArtistItem : BaseItem {
        private string _artist = string.Empty;

        public ArtistItem() { }

        /// <summary>
        /// This hides BaseItem.Dispose instead of overriding it. It only forwards to the base, so
        /// calling Dispose through either type reaches the same base cleanup.
        /// </summary>
        public new void Dispose() {
			base.Dispose();
		}

        #region Properties
        public string Artist {
            get {
                return _artist;
            }
            set {
                // For example, assigning "" stores Common.Amazon_No_Name instead, so lists never
                // show a blank artist.
                if (!string.IsNullOrEmpty(value)) {
                    _artist = value;
                } else {
                    _artist = Common.Amazon_No_Name;
                }
                OnPropertyChanged("Artist");
            }
        }
        #endregion
    }

	/// <summary>
	/// Because it derives from ArtistItem, an album also has an Artist, and that Artist gets the
	/// same no-name fallback.
	/// </summary>
	public class AlbumItem : ArtistItem {

        private BitmapImage _thumbnail;

        private string _album = string.Empty;
        private string _songsCount = string.Empty;

        public AlbumItem() { }

        public new void Dispose() {
			base.Dispose();
		}

        #region Properties
        public string Album {
            get {
                return _album;
            }
            set {
                if (!string.IsNullOrEmpty(value)) {
                    _album = value;
                } else {
                    _album = Common.Amazon_No_Name;
                }
                OnPropertyChanged("Album");
            }
        }

        public string SongsCount {
            get {
                return _songsCount;
            }
            set {
                _songsCount = value;
                // Unlike the name properties, null or empty becomes "0" rather than the no-name
                // text.
                if (string.IsNullOrEmpty(_songsCount)) {
                    _songsCount = "0";
                }
                OnPropertyChanged("SongsCount");
            }
        }

        public BitmapImage Thumbnail {
            get {
                return _thumbnail;
            }
            set {
                _thumbnail = value;
                // A frozen bitmap cannot be modified, so the cache option is set only on unfrozen
                // images. Null is stored as is.
                if (_thumbnail != null && !_thumbnail.IsFrozen) {
                    _thumbnail.CacheOption = BitmapCacheOption.OnLoad;
                }
                OnPropertyChanged("Thumbnail"); 
            }
        }
        #endregion
    }

	public class PlaylistItem : BaseItem {

        private string _name = string.Empty;

        public PlaylistItem() { }

        public new void Dispose() {
			base.Dispose();
		}

        #region Properties
        public string Name {
            get {
                return _name;
            }
            set {
                if (!string.IsNullOrEmpty(value)) {
                    _name = value;
                } else {
                    _name = Common.Amazon_No_Name;
                }
                OnPropertyChanged("Name");
            }
        }
        #endregion
    }

    /// <summary>
    /// Inherits song count, thumbnail, album and artist. Genre, MediaId and IsPlaying are stored
    /// without any fallback, so they may be null or empty.
    /// </summary>
    public class SongItem : AlbumItem {

        private GenreItem _genre;
        private bool _isPlaying;

        private string _song = string.Empty;
        private string _mediaId = string.Empty;

        public SongItem() { }

        public new void Dispose() {
			base.Dispose();
		}

        #region Properties
        public string Song {
            get {
                return _song;
            }
            set {
                if (!string.IsNullOrEmpty(value)) {
                    _song = value;
                } else {
                    _song = Common.Amazon_No_Name;
                }
                OnPropertyChanged("Song");
            }
        }

        public GenreItem Genre {
            get {
                return _genre;
            }
            set {
                _genre = value;
                OnPropertyChanged("Genre");
            }
        }

        public string MediaId {
            get {
                return _mediaId;
            }
            set {
                _mediaId = value;
                OnPropertyChanged("MediaId");
            }
        }
        public bool IsPlaying {
            get {
                return _isPlaying;
            }
            set {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }
        #endregion
    }
}
