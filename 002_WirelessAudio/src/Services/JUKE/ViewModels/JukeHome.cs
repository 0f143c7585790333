/*
 * A menu of JUKE ("Home"): folders, albums and tracks browsed through the speaker.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.JUKE.ViewModels
{
    public class JukeHome : BaseMenuItem
    {
        public JukeHome(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
