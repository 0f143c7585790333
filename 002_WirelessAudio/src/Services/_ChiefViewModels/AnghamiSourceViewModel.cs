/*
 * Configures the view model for one streaming source. The constructor fills the link, name, title
 * and icon fields, adds a handler for "Promotions" replies and then calls Init so the base class
 * can register its shared callbacks. addServiceItem turns each submenu entry from the speaker into
 * a menu item, choosing the item type by the entry's name. RedeemResponse reports the result of a
 * redeem request.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Anghami.ViewModels;


namespace WirelessAudio.Services._ChiefViewModels
{
    public class AnghamiSourceViewModel : GeneralServiceViewModel
    {
        public AnghamiSourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
            _url = "https://anghami.com";
            _serviceName = "Anghami";
            _serviceTitle = "Anghami";
            _serviceIcon = "/Resources/Images/icon_s_service_anghami.png";


            // Replies under the "Promotions" key arrive as an untyped object, so RedeemResponse
            // has to cast them to XElement itself.
            RegisterCallBack("Promotions", new STARelayCommand(RedeemResponse));

            Init();
        }

        protected override void addServiceItem(int id, string name)
        {
            switch (name)
            {
                // A search entry adds no menu item, so it is not counted among the positions in
                // ServiceItems.
                case "Search":
                    break;
                case "Explore":
                    ServiceItems.Add(new ExploreNewMenuItem(this, id, name));
                    break;
                case "Redeem":
                    ServiceItems.Add(new ReedemMenuItem(this, id, name));
                    break;
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, name));
                    break;
            }
        }

        /// <summary>
        /// Acts only on replies whose cpname matches this source. A non-empty errcode shows the
        /// reply's errmessage. A null or empty errcode re-selects the service with SetCpService and
        /// shows a success toast for 5000 ms.
        /// </summary>
        private void RedeemResponse(object e)
        {
            XElement root = e as XElement;
            if (root != null)
            {
                string cpName = XmlServiceHelper.GetElementValue(root, "cpname");
                string errorCode = XmlServiceHelper.GetElementValue(root, "errcode");
                if (cpName == "Anghami")
                {
                    if (!string.IsNullOrEmpty(errorCode))
                    {
                        // The transparent overlay is opened before the message popup and closed as
                        // soon as that call returns.
                        PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                        PopUpFactory.CreateMessagePopUp(
                    new PopUpModel(Common.Base_NOTICE, XmlServiceHelper.GetElementValue(root, "errmessage")),
                    EPopUpActions.Cancel);
                        PopUpFactory.TransparentWindowClose();

                    }
                    else
                    {
                        SendRequest(CPMRequestFactory.Get("SetCpService",ServiceID), ActionPriority.Normal, false);
                        PopUpFactory.CreateToastMessagePopUp(
                            new PopUpModel("Success", "Successfully redeemed."),
                            EPopUpActions.Ok, null, 5000);
                    }
                }
            }
        }
    }
}
