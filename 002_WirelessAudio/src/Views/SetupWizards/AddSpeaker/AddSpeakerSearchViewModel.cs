/*
 * Runs the shared speaker search for the add-speaker wizard, replacing the base class's success
 * and failure slides with its own endings.
 */
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Helpers;
using  WirelessAudio.Resources;

namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    public class AddSpeakerSearchViewModel : BaseSearchViewModel
    {
        private IWizardLauncher _launcher;

        public AddSpeakerSearchViewModel(ViewModelBase connectionModel, INavigationService navigationService, IWizardLauncher launcher)
            : base(connectionModel, navigationService)
        {
            // Kept so that a successful search can close the wizard.
            _launcher = launcher;
        }

        public override void SuccessAction()
        {
            // The base search calls this from a background thread, so the overlay is closed
            // through the dispatcher; the launcher is then asked to close the wizard and go to the
            // app.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(PopUpFactory.TransparentWindowClose));
            _launcher.CloseCommand.Execute(EWizardNavigateRequest.GoToApp);
        }

        public override void FailedAction()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(PopUpFactory.TransparentWindowClose));
            // Shows a connection-failed message whose callback sends the wizard back to the
            // instructions slide.
            PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.HTS_SID_FAILED, Common.InitialWizard_Connection_Failed), EPopUpActions.Ok, () =>
            {
                Navigate(SlideTypes.AddSpeaker_InstructionsSlide);
            });
        }
    }
}
