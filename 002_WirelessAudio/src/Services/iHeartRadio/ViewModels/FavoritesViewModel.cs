/*
 * The favourite stations menu of iHeartRadio.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.iHeartRadio.ViewModels
{
    /// <summary>
    /// Relies fully on BaseMenuItem; no override changes how favourite stations are requested or
    /// listed.
    /// </summary>
    public class FavoritesViewModel : BaseMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public FavoritesViewModel(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
