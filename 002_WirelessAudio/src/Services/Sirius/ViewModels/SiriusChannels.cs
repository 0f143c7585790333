/*
 * The "Channels" menu of SiriusXM.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Sirius.ViewModels
{
    /// <summary>
    /// No overrides, so BaseMenuItem alone loads and lists the channels.
    /// </summary>
    public class SiriusChannels : BaseMenuItem
    {
        /// <summary>
        /// Forwards service, id and name unchanged.
        /// </summary>
        public SiriusChannels(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
