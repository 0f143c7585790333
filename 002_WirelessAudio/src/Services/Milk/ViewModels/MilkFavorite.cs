/*
 * The favourites menu of Milk Music.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Milk.ViewModels
{
    /// <summary>
    /// Declares no members of its own, so Milk's favourites menu behaves as any BaseMenuItem.
    /// </summary>
    public class MilkFavorite : BaseMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public MilkFavorite(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
