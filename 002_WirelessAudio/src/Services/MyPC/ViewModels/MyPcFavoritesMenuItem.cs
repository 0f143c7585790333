/*
 * The Favourites tab of My PC: the favourite songs, kept by MyPcPlaylists as its favourite playlist.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.Models;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcFavoritesMenuItem : MyPcBaseMenuItem
    {
        public MyPcFavoritesMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
        }

        public MyPcPlaylists Playlists
        {
            get { return MyPcPlaylists.Instance; }
        }

        public MyPcPlaylist FavoritePlaylist
        {
            get { return MyPcPlaylists.Instance.FavoritePlaylist; }
        }
    }
}
