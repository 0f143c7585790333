/*
 * The "Playlists" menu of TIDAL.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.TIDAL.ViewModels
{
    /// <summary>
    /// Unlike the Qobuz menus it does not override addItem, so the base builds its track rows.
    /// </summary>
    public class TidalPlayList : PlaylistMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public TidalPlayList(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
