/*
 * The "Popular" menu of Napster, browsed like Rhapsody's.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Rhapsody.ViewModels;

namespace WirelessAudio.Services.Napster.ViewModels
{
    /// <summary>
    /// Derives from RhapsodyNewMenuItem, the same base as NapsterNewItem, and overrides nothing, so
    /// the two behave the same.
    /// </summary>
    public class NapsterPopularItem : RhapsodyNewMenuItem
    {
        /// <summary>
        /// Arguments go straight to the base constructor.
        /// </summary>
        public NapsterPopularItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
