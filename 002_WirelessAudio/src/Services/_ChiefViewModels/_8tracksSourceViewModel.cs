/*
 * Sets up the view model for one streaming source. The constructor fills the link, name, title and
 * icon fields before calling Init, and addServiceItem maps submenu entries to menu items.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.EightTracks.ViewModels;


namespace WirelessAudio.Services._ChiefViewModels
{
    public class _8tracksSourceViewModel : GeneralServiceViewModel
    {
        public _8tracksSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "https://8tracks.com/signup/";
            _serviceName = "8tracks";
            _serviceTitle = "8tracks";
            _serviceIcon = "/Resources/Images/icon_source_8tracks_01.png";
            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
            // Only Home and Explore produce items; any other name adds nothing, so only these two
            // kinds can appear in ServiceItems.
            switch (name)
            {
                case "Home":
                    ServiceItems.Add(new EightTracksHomeMenuItem(this, id, name));
                    break;
                case "Explore":
                    ServiceItems.Add(new EightTracksExploreMenuItem(this, id, name));
                    break;
            }
        }
    }
}
