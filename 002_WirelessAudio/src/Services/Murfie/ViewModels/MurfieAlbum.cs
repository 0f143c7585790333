/*
 * The albums menu of Murfie.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Murfie.ViewModels
{
    /// <summary>
    /// Declares no members of its own, so Murfie's albums menu behaves as any BaseMenuItem.
    /// </summary>
    public class MurfieAlbum : BaseMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public MurfieAlbum(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
