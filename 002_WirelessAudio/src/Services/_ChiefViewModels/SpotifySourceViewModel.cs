/*
 * Sets up a service with no URL and no addServiceItem override. Only name, title and icon are
 * assigned before Init, so its menu comes entirely from the base class.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class SpotifySourceViewModel : GeneralServiceViewModel
    {
        public SpotifySourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _serviceName = "Spotify";
            _serviceTitle = "Spotify";
            _serviceIcon = "/Resources/Images/icon_source_spotify_01.png";
            Init();
        }
    }
}
