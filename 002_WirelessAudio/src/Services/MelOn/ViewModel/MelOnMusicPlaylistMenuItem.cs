/*
 * The music-playlist menu of MelOn; its lists hold MelOn tracks, as in any MelOn playlist menu.
 */
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MelOn.ViewModel
{
    public class MelOnMusicPlaylistMenuItem : MelOnPlaylistMenuItem
    {
        public MelOnMusicPlaylistMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
