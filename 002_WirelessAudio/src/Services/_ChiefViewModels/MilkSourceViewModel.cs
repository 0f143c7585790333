/*
 * Holds the source view model for a service whose menu sections are chosen by numeric id rather
 * than by name. After setting the inherited fields and calling Init, each id handed to
 * addServiceItem is mapped to a menu item type. One id also inserts an extra create-station entry.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Milk.ViewModels;


namespace WirelessAudio.Services._ChiefViewModels
{
    public class MilkSourceViewModel : GeneralServiceViewModel
    {
        public MilkSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "http://milk.quavilor.com/";
            _serviceName = "Milk Music";
            _serviceTitle = "Quavilor Milk Music";
            _serviceIcon = "/Resources/Images/icon_s_service_milk.png";
            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
               switch (id)
                {
                    // Ids 0, 1 and 3 all get the same playlist item type, and id 2 gets the
                    // favourites type.
                    case 0:
                    case 1:
                        ServiceItems.Add(new MilkPlaylistMenuItem(this, id, name));
                        break;
                    case 2:
                        ServiceItems.Add(new MilkFavorite(this, id, name));
                        break;
                    case 3:
                        ServiceItems.Add(new MilkPlaylistMenuItem(this, id, name));
                        // The insert needs ServiceItems to hold at least one item already. If ids
                        // 0 to 3 arrive in order, the list becomes [0, Create Station, 1, 2, 3].
                        // The inserted item always gets id 4.
                        ServiceItems.Insert(1, new MilkPlaylistCreateStations(this, 4, "Create Station"));
                        break;
                    // Ids above 3 or below 0 add nothing.
                    default:
                        break;
                }
            }
        }
    }
