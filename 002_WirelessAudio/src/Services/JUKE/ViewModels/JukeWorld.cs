/*
 * A menu of JUKE ("World"): folders, albums and tracks browsed through the speaker.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.JUKE.ViewModels
{
    public class JukeWorld : BaseMenuItem
    {
        public JukeWorld(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
