/*
 * Holds the source view model for one streaming service. The constructor fills the inherited URL,
 * name, title and icon fields and then calls Init. addServiceItem turns each menu section it is
 * handed into a menu item in ServiceItems. The section name alone picks the item type.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.JUKE.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class JukeSourceViewModel : GeneralServiceViewModel 
    {
        public JukeSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault) 
        {
            _url = "http://www.myjuke.com/";
            _serviceName = "JUKE";
            _serviceTitle = "JUKE";
            _serviceIcon = "/Resources/Images/icon_source_juke_01.png";
            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                case "Discover":
                    ServiceItems.Add(new JukeHome(this, id, name));
                    break;
                // A section with this name is dropped, so nothing is added to ServiceItems for it.
                case "Search":
                    break;
                case "My Music":
                    ServiceItems.Add(new JukeMyJuke(this, id, name));
                    break;
                case "JUKE World":
                    ServiceItems.Add(new JukeWorld(this, id, name));
                    break;
                // Any name not listed above becomes a generic PlaylistMenuItem, so unknown
                // sections still appear in the menu.
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
