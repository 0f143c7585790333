/*
 * View model for the search step that decides where the wizard goes once the base search ends. On
 * success it goes to the Wi-Fi completion slide; on failure it shows a popup for single-speaker
 * connections.
 */
namespace WirelessAudio.Views.SetupWizards.Setup {
    using Models;
    using Helpers;
    using Models.Enums;
    using PrimitivesMVVM;
    using Resources;

    public class AutoSearchTypeAViewModel: BaseSearchViewModel {

        public AutoSearchTypeAViewModel(ViewModelBase connectionModel, INavigationService navigationService) : base(connectionModel, navigationService) {}

        public override void SuccessAction() {
            CommandNavigate.Execute(SlideTypes.WiFiSetupCompleted);
        }

        /// <summary>
        /// Only SingleSpeaker connections are handled; for any other type this method does nothing.
        /// The popup's Back action carries a callback that returns to single-speaker initial setup.
        /// </summary>
        public override void FailedAction() {
            if (ConnectionModel.ConnectionType == EConnectionType.WiFi) {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.HTS_SID_FAILED, Common.InitialWizard_Connection_Failed),
                    EPopUpActions.Ok,
                    () => CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup));
            }
        }
    }
}
