/*
 * Sets up the view model for one streaming source. The constructor fills the link, name, title and
 * icon fields before calling Init. addServiceItem then maps each submenu entry from the speaker to
 * a menu item type by its name.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._7digital.ViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services._ChiefViewModels
{
    class _7digitalSourceViewModel : GeneralServiceViewModel
    {
        public _7digitalSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "https://xw.7digital.com/";
            _serviceName = "7digital";
            _serviceTitle = "7digital";
            _serviceIcon = "/Resources/Images/icon_source_7digital_01.png";
            Init();
        }

        /// <summary>
        /// Always reports that a queue list is available for this source.
        /// </summary>
        public bool HasQueueList { get { return true; } }

        protected override void addServiceItem(int id, string name)
        {
            // Your Music and Store get dedicated item types; any other name, including null, falls
            // back to a generic playlist item.
            switch (name)
            {
                case "Your Music":
                    ServiceItems.Add(new _7digitalYourMusic(this, id, name));
                    break;
                case "Store":
                    ServiceItems.Add(new _7digitalStore(this, id, name));
                    break;
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }

        }
    }
}
