/*
 * Sets up the Deezer source: its URL, name, title and icon are assigned before Init runs. Each
 * menu entry passed to addServiceItem becomes a Deezer-specific menu item or a playlist item.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Deezer.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
	public class DeezerSourceViewModel : GeneralServiceViewModel
	{
		public DeezerSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
			: base(communicator, serviceId, isDefault)
		{
			_url = "http://www.deezer.com/";

			_serviceName = "Deezer";
			_serviceTitle = "Deezer";
			_serviceIcon = "/Resources/Images/icon_source_deezer_01.png";

			Init();
		}

		public bool HasQueueList
		{
			get
			{
				return true;
			}
		}

		protected override void addServiceItem(int id, string name)
		{
            switch (name)
            {
                // Search entries are dropped and get no menu item.
                case "Search":                    
                    break;
                case "What's Hot":
                    ServiceItems.Add(new DeezerWhatsHotMenuItem(this, id, name));
                    break;
                case "My library":
                    ServiceItems.Add(new DeezerMyLibraryMenuItem(this, id, name));
                    break;
                case "Radio":
                    ServiceItems.Add(new DeezerRadioMenuItem(this, id, name));
                    break;
                // Any name not matched above is treated as a playlist.
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
		}
	}
}
