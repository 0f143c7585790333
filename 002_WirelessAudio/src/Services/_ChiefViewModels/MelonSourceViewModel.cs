/*
 * Holds the source view model for another streaming service. It sets the inherited URL, name,
 * title and icon before Init. addServiceItem matches sections by exact name string, so a case
 * label must match the received name character for character.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.MelOn.ViewModel;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class MelonSourceViewModel : GeneralServiceViewModel
    {
        public MelonSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "http://melon.com/";
            _serviceName = "MelOn";
            _serviceTitle = "MelOn";
            _serviceIcon = "/Resources/Images/icon_s_service_melon.png";
            Init();
        }
        /// <summary>
        /// Always true, with no setter and no field behind it, so the queue list shows for this
        /// service.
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
                // This section is skipped and gets no menu item.
                case "검색":
                    break;
                case "최신음악":
                    ServiceItems.Add(new MelOnMusicPlaylistMenuItem(this, id, name));
                    break;
                // Every name except the two above becomes a MelOnPlaylistMenuItem.
                default:
                    ServiceItems.Add(new MelOnPlaylistMenuItem(this, id, name));
                    break;
            }
        }
    }
}
