/*
 * A playlist as the playlist dialogs see it: the name typed or picked.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models
{
    public class BasePlaylist : ViewModelBase
    {
        private string _playlistName = string.Empty;

        public BasePlaylist()
        {
        }

        public string PlaylistName
        {
            get { return _playlistName; }
            set
            {
                _playlistName = value;
                OnPropertyChanged("PlaylistName");
            }
        }
    }
}
