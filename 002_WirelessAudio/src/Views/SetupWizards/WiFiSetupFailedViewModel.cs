/*
 * View model for the failure page. It offers two ways forward: retrying Wi-Fi from the initial
 * Wi-Fi setup slide, or switching to the wired instructions slide. Both commands are created
 * lazily as Command wrappers, and both navigate through the base class's CommandNavigate with the
 * target slide type as the parameter. The constructor keeps the connection model and the launcher
 * and sets the window topmost state back to true.
 */
namespace WirelessAudio.Views.SetupWizards
{
    using System.Windows.Input;
    using PrimitivesMVVM;
    using MVVM.Base;

    class WifiSetupFailedViewModel : BaseSlideViewModel
    {

        private ViewModelBase _model;
        private IWizardLauncher _launcher;

        private ICommand _retryWifi;
        private ICommand _wiredConnection;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WifiSetupFailedViewModel"/> class.
        /// </summary>
        /// <param name="connectionModel">Instance of <see cref="ViewModelBase"/> that provides 
        /// common communication interface to all other view models.</param>
        /// <param name="navigation">Instance of <see cref="INavigationService"/> used for slides navigation.</param>
        /// <param name="socketService">Instance of <see cref="ISocketService"/> which is interface to Communication Service used for back communication.</param>
        public WifiSetupFailedViewModel(ViewModelBase connectionModel, INavigationService navigation,ISocketService socketService, IWizardLauncher Launcher)
            : base(connectionModel, navigation)
        {
            _model = connectionModel;
            _launcher = Launcher;
            // Same true value the Wi-Fi slide restores after closing its overlay, so this page
            // starts in that state.
            setWindowTopProp(true);
            IsAutoFailed = false;
        }

        #endregion Constructor

        #region properties

        public ICommand RetryWifi
        {
            get
            {
                // Created on first read and then cached, so every binding gets the same command
                // instance.
                if (_retryWifi == null)
                {
                    _retryWifi = new Command(OnExecuteCommandRetryWifi);
                }
                return _retryWifi;
            }
        }

        private void OnExecuteCommandRetryWifi(object obj)
        {            
            // Goes back to the start of the Wi-Fi path rather than to the connecting slide.
            CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup);
        }

        public ICommand WiredConnection
        {
            get
            {
                // Lazily created and cached in the same way as RetryWifi.
                if (_wiredConnection == null)
                {
                    _wiredConnection = new Command(OnExecuteCommandWired);
                }
                return _wiredConnection;
            }
        }

        private void OnExecuteCommandWired(object obj)
        {
            // Leaves the Wi-Fi path for the cable setup instructions.
            CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiredInstructionsSlide);
        }

        #endregion properties
    }
}
