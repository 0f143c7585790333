/*
 * View model for the initial setup page, exposing the two commands the page binds to. Connect now
 * moves the wizard to the select-setup slide through the base class's Navigate. The skip handler
 * has an empty body, so invoking skip leaves the wizard where it is.
 */
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiAudioInitialSetupViewModel : BaseSlideViewModel
    {

        public WiFiAudioInitialSetupViewModel(ViewModelBase connectionModel, INavigationService navigationService)
            : base(connectionModel, navigationService)
        {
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
           
        }
    }
}
