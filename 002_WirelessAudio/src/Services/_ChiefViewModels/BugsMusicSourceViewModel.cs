/*
 * Sets up the view model for one streaming source. The constructor fills the link, name, title and
 * icon fields before calling Init, and addServiceItem maps submenu entries to playlist menu items.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.BugsMusic.ViewModel;

namespace WirelessAudio.Services._ChiefViewModels
{
    class BugsMusicSourceViewModel : GeneralServiceViewModel
    {
        public BugsMusicSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "http://www.bugs.co.kr//";
            _serviceName = "BugsMusic";
            _serviceTitle = "BugsMusic";
            _serviceIcon = "/Resources/Images/icon_source_bugs_01.png";
            Init();
        }
        /// <summary>
        /// Always reports that this source offers a queue list.
        /// </summary>
        public bool HasQueueList { get { return true; } }
        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                // This one menu name is skipped and adds no item; every other name becomes a
                // playlist item.
                case "검색":
                    break;
                default:
                    ServiceItems.Add(new BugsPlaylistMenuItem(this, id, name));
                           break;
            }
        }
    }
}
