/*
 * Holds the source view model for a service that builds artist and album menus by section name.
 * The constructor sets the inherited URL, name, title and icon, then calls Init. addServiceItem
 * maps each received section name to a menu item type.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Murfie.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    internal class MurfieSourceViewModel : GeneralServiceViewModel
    {
        public MurfieSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "http://www.murfie.com/";
            _serviceName = "Murfie";
            _serviceTitle = "Murfie";
            _serviceIcon = "/Resources/Images/icon_source_murfie_01.png";
            Init();
        }
        /// <summary>
        /// Always true, with no setter, so the queue list is shown for this service.
        /// </summary>
        public bool HasQueueList
        {
            get
            {
                return true;   // added to display the Queue list
            }
        }

        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                // Only these two exact names get their dedicated item types.
                case "Artists":
                    ServiceItems.Add(new MurfieArtists(this, id, name));
                    break;
                case "Albums":
                    ServiceItems.Add(new MurfieAlbum(this, id, name));
                    break;
                // Every other name falls back to the generic PlaylistMenuItem.
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
