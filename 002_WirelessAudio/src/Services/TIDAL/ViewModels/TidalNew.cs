/*
 * A browse menu of TIDAL (New, Discovery, Genres, My Music, Rising).
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.TIDAL.ViewModels
{
    public class TidalNew : PlaylistMenuItem
    {
        public TidalNew(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
