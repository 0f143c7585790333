/*
 * Holds the source view model for a service with New, Popular, Genres and Playlists menus. The
 * constructor sets only name, title and icon before Init; it assigns no URL, unlike the
 * URL-setting constructors. addServiceItem maps each section name to a dedicated menu item type.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Napster.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class NapsterSourceViewModel : GeneralServiceViewModel
    {
        public NapsterSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _serviceName = "Napster";
            _serviceTitle = "Napster";
            _serviceIcon = "/Resources/Images/icon_s_service_napster.png";
            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                // The Search section is dropped and gets no menu item.
                case "Search":
                    break;
                case "New":
                    ServiceItems.Add(new NapsterNewItem(this, id, name));
                    break;
                case "Popular":
                    ServiceItems.Add(new NapsterPopularItem(this, id, name));
                    break;
                case "Genres":
                    ServiceItems.Add(new NapsterGenresItem(this, id, name));
                    break;
                case "Playlists":
                    ServiceItems.Add(new NapsterPlayListMenuItem(this, id, name));
                    break;
                // Names not matched above fall back to the generic PlaylistMenuItem.
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
