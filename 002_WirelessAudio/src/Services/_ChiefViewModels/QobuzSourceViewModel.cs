/*
 * Holds the source view model for a service whose menu includes recommendations, playlists,
 * favorites and purchases. The constructor sets the inherited URL, name, title and icon, then
 * calls Init. addServiceItem maps section names to item types and renames one section before
 * building it.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Qobuz.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class QobuzSourceViewModel : GeneralServiceViewModel
    {
        public QobuzSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "http://www.qobuz.com/";
            _serviceName = "Qobuz";
            _serviceTitle = "Qobuz";
            _serviceIcon = "/Resources/Images/icon_s_service_qobuz.png";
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
                // Search gets no menu item.
                case "Search":
                    break;
                case "Recommendation":
                    // The received name is replaced before the item is built. A section arriving
                    // as "Recommendation" is therefore labelled "Discover", while the id stays the
                    // same.
                    name = "Discover";
                    ServiceItems.Add(new QobuzRecommendation(this, id, name));
                    break;
                case "Playlists":
                    ServiceItems.Add(new QobuzPlaylistMenuItem(this, id, name));
                    break;
                case "Favorites":
                    ServiceItems.Add(new QobuzFavorites(this, id, name));
                    break;
                case "Purchases":
                    ServiceItems.Add(new QobuzPurchases(this, id, name));
                    break;
                // Any other name becomes a generic PlaylistMenuItem.
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
