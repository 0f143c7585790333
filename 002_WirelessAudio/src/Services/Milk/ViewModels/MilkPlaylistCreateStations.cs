/*
 * The "create station" menu of Milk Music.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Milk.ViewModels
{
    /// <summary>
    /// Builds its lists as any PlaylistMenuItem does and differs from it only by type.
    /// </summary>
    public class MilkPlaylistCreateStations : PlaylistMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged to the base.
        /// </summary>
        public MilkPlaylistCreateStations(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
