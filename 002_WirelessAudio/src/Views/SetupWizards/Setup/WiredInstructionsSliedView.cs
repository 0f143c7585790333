/*
 * Closes the transparent overlay window and moves the wizard on once the search inherited from
 * BaseSearchViewModel succeeds or fails. Success always navigates to the completed slide. Failure
 * navigates only for a wired connection, after the user dismisses an error popup.
 */
namespace WirelessAudio.Views.SetupWizards.Setup
{
    using Models;
    using Models.Enums;
    using PrimitivesMVVM;
    using Helpers;
    using Logging;
    using WirelessAudio.DMS.ViewModels;
    using WirelessAudio.ViewModels;
    using WirelessAudio.DMS;
    using System.Timers;
    using System.Windows;
    using Resources;
    using System.Windows.Threading;
    using System.Management;
    using System.Net.NetworkInformation;
    using WirelessAudio.Views.SetupWizards.SingleSpeakerSetup;
    using WirelessAudio.Views;

    public class WiredInstructionsSliedView : BaseSearchViewModel
    {
        public WiredInstructionsSliedView(ViewModelBase connectionModel, INavigationService navigationService)
            : base(connectionModel, navigationService)
        {

        }

        public override void SuccessAction()
        {
            // Invoke runs the close on the UI thread and waits for it, so the overlay is gone
            // before navigation starts even when this hook runs on another thread.
            Application.Current.Dispatcher.Invoke(new System.Action(PopUpFactory.TransparentWindowClose));
            CommandNavigate.Execute(SlideTypes.WiFiSetupCompleted);
        }

        public override void FailedAction()
        {
            Application.Current.Dispatcher.Invoke(new System.Action(PopUpFactory.TransparentWindowClose));
            // A connection that is not wired gets no popup and no navigation, so the method ends
            // once the overlay is closed.
            if (ConnectionModel.ConnectionType == EConnectionType.Wired)
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.HTS_SID_FAILED, Resources.Common.InitialWizard_Connection_Failed),
                    EPopUpActions.Ok, () =>
                    {
                        // This runs inside the popup's Ok callback, so navigation waits until the
                        // user confirms.
                        CommandNavigate.Execute(SlideTypes.WiFiSetupFailed);
                    });
        }
    }

}
