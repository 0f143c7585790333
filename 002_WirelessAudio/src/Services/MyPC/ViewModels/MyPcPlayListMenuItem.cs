/*
 * The Playlists tab of My PC: the user's playlists, kept by MyPcPlaylists (create, rename, open, play).
 */
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcPlayListMenuItem : MyPcBaseMenuItem
    {
        public MyPcPlayListMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
        }

        public MyPcPlaylists Playlists
        {
            get { return MyPcPlaylists.Instance; }
        }
    }
}
