/*
 * Sets up a streaming-service source: the constructor fills in its name, title, icon and sign-up
 * page before calling Init, and addServiceItem chooses the menu item type for each entry name.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.TIDAL.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class TIDALSourceViewModel : GeneralServiceViewModel
    {

        /// <summary>
        /// This source always reports that it has a queue list.
        /// </summary>
        public bool HasQueueList{
            get
            {
                return true;
            }
        }


        public TIDALSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false) : base(communicator, serviceId, isDefault)
        {

            _url = "http://tidal.com/try-now";

            _serviceName = "Tidal HiFi";
            _serviceTitle = "TIDAL";
            _serviceIcon = "/Resources/Images/icon_s_service_tidal.png";

            Init();
        }


        /// <summary>
        /// Names match exactly: "Playlists" gets a playlist item, "Search" adds nothing, the other
        /// listed names share one item type, and any unlisted name becomes a generic playlist menu
        /// item.
        /// </summary>
        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                case "New":
                    ServiceItems.Add(new TidalNew(this, id, name));
                    break;
                case "TIDAL Discovery":
                    ServiceItems.Add(new TidalNew(this, id, name));
                    break;
                case "Playlists":
                    ServiceItems.Add(new TidalPlayList(this, id, name));
                    break;
                case "Genres":
                    ServiceItems.Add(new TidalNew(this, id, name));
                    break;
                case "My Music":
                    ServiceItems.Add(new TidalNew(this, id, name));
                    break;
                case "TIDAL Rising":
                    ServiceItems.Add(new TidalNew(this, id, name));
                    break;
                case "Search":
                    break;
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
