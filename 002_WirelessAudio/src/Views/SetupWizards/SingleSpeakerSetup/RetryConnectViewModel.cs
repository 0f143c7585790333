using Microsoft.Win32;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models.Enums;
using System.Net.NetworkInformation;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// The model of data describing the key data holder for the slide for single speaker Retry connect
    /// </summary>
    class RetryConnectViewModel : BaseSlideViewModel
    {
        /// <summary>
        /// Creates the instance of RetryConnectViewModel
        /// </summary>
        /// <param name="connectionModel">The object of ConnectionModel</param>
        /// <param name="navigation">The object of INavigationService</param>
        public RetryConnectViewModel(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, IWizardLauncher Launcher)
            : base(connectionModel, navigation)
        {
            _model = connectionModel;
            _launcher = Launcher;
        }

        ViewModelBase _model;
        IWizardLauncher _launcher;

        private ICommand _commandRetry;
        /// <summary>
        /// Gets the command for Retry
        /// </summary>
        public ICommand CommandRetry
        {
            get{ return _commandRetry ?? (_commandRetry = new Command(OnCommandRetryExecute )); }
        }

        private ICommand _commandNext;
        /// <summary>
        /// Gets the command for is manually done
        /// </summary>
        public ICommand CommandNext
        {
            get { return _commandNext ?? (_commandNext = new Command(OnManualRetry)); }
        }

        private void OnCommandRetryExecute(object obj)
        {
            IsAutoFailed = false;
            Navigate(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup);
        }

        private void OnManualRetry(object obj)
        {
            IsAutoFailed = true;
            Navigate(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup);
        }
    }
}
