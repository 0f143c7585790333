/*
 * A station list of Milk Music.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Milk.ViewModels
{
    /// <summary>
    /// Declares no members of its own, so its station lists are built by PlaylistMenuItem.
    /// </summary>
    public class MilkPlaylistMenuItem : PlaylistMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public MilkPlaylistMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
