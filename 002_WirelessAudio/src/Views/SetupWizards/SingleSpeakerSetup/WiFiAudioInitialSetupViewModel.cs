/*
 * View model for the initial setup page, exposing the two commands the page binds to. Connect now
 * moves the wizard to the select-setup slide through the base class's Navigate. Skip closes the
 * wizard as after an added speaker (on first run on to the media-server settings, else to the app).
 */
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiAudioInitialSetupViewModel : BaseSlideViewModel
    {

        private readonly IWizardLauncher _launcher;

        public WiFiAudioInitialSetupViewModel(ViewModelBase connectionModel, INavigationService navigationService, IWizardLauncher launcher)
            : base(connectionModel, navigationService)
        {
            _launcher = launcher;
        }

        private ICommand _commandConnectNow;
        public ICommand CommandConnectNow
        {
            get
            {
                // Created on first read and cached, so every later read returns the same command
                // instance.
                return _commandConnectNow ?? (_commandConnectNow = new Command(OnExecuteCommandConnectNowNavigate));
            }
        }

        private void OnExecuteCommandConnectNowNavigate(object obj)
        {
            // Passes null as the navigation parameter, so no data from this page reaches the next
            // slide.
            Navigate(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup, null);
        }

        private ICommand _commandSkip;
        public ICommand CommandSkip
        {
            get
            {
                return _commandSkip ?? (_commandSkip = new Command(OnExecuteCommandSkipNavigate));
            }
        }

        private void OnExecuteCommandSkipNavigate(object obj)
        {
            _launcher.CloseCommand.Execute(EWizardNavigateRequest.SpeakerFound);
        }
    }
}
