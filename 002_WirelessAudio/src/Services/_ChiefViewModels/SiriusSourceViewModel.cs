/*
 * Sets up the view model for one streaming source. The constructor fills the link, name, title and
 * icon fields and then calls Init. addServiceItem builds the menu from the speaker's submenu
 * entries.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

using WirelessAudio.Services.Sirius.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class SiriusSourceViewModel : GeneralServiceViewModel
    {
        public SiriusSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {

            _url = "https://care.siriusxm.com";
            _serviceName = "SiriusXM";
            _serviceTitle = "SiriusXM";
            _serviceIcon = "/Resources/Images/icon_s_service_sirius.png";

            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
            // Search adds nothing, Channels gets its own item type, and any other name becomes a
            // generic playlist item.
            switch (name)
            {
                case "Search":
                    break;
                case "Channels":
                    ServiceItems.Add(new SiriusChannels(this, id, name));
                    break;
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
