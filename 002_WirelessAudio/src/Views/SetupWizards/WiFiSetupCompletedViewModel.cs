/*
 * View model for the success page, which names the speaker the PC just reached. The constructor
 * keeps the shared connection model and the launcher. It marks the result as wireless only when
 * the wizard arrived from the Type B Wi-Fi slide. It copies the speaker name once from a static on
 * WiFiThirdTypeBSlideViewModel, so later changes there are not picked up. Both properties raise
 * change notifications for bindings, and the close button reuses the launcher's command instead of
 * defining its own.
 */
namespace WirelessAudio.Views.SetupWizards
{
    using PrimitivesMVVM;
    using System.Windows.Input;

    public class WifiSetupCompletedViewModel : BaseSlideViewModel
    {

        /// <summary>
        /// Shared connection model; the base class receives the same instance.
        /// </summary>
        private ViewModelBase _model;
        /// <summary>
        /// Source of CloseCommand; may be null, in which case no close command is offered.
        /// </summary>
        private IWizardLauncher _launcher;

       
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WifiSetupCompletedViewModel "/> class.
        /// </summary>
        /// <param name="connectionModel">Instance of <see cref="ViewModelBase"/> that provides 
        /// common communication interface to all other view models.</param>
        /// <param name="navigation">Instance of <see cref="INavigationService"/> used for slides navigation.</param>
        /// <param name="socketService">Instance of <see cref="ISocketService"/> which is interface to Communication Service used for back communication.</param>
        public WifiSetupCompletedViewModel(ViewModelBase connectionModel, INavigationService navigation,ISocketService socketService, IWizardLauncher Launcher,SlideTypes slide)
            : base(connectionModel, navigation)
        {
            _model = connectionModel;
            // For any other slide type IsWireless keeps its default of false.
            if (slide == SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide)
            {
                IsWireless = true;
            }
            // Writes the field directly and skips the setter's blank check, so a null or blank
            // SpName replaces the placeholder text below.
            _wifiConnectedSpeakerName = SingleSpeakerSetup.WiFiThirdTypeBSlideViewModel.SpName;
            _launcher = Launcher;
            IsAutoFailed = false;
            // Called with true here, the same value the Wi-Fi slide passes after it closes its
            // overlay.
            setWindowTopProp(true);
        }

        #endregion Constructor

        #region Private members

        private bool _isWireless;
        /// <summary>
        /// Placeholder that is shown only while no name has been copied in.
        /// </summary>
        private string _wifiConnectedSpeakerName = "<<Speaker Name>>";

        #endregion Private members

        #region properties

        public bool IsWireless
        {
            get { return _isWireless; }
            set
            {
                _isWireless = value;
                OnPropertyChanged("IsWireless");
            }
        }

        public string WifiConnectedSpeakerName
        {
            get
            {
                return _wifiConnectedSpeakerName;
            }
            set
            {
                // Null, empty or whitespace values are ignored without a notification; e.g.
                // setting " " keeps the current name on screen.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _wifiConnectedSpeakerName = value;
                    OnPropertyChanged("WifiConnectedSpeakerName");
                }
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                // Returns null when no launcher was given, so a bound button then has no command
                // to run.
                if (_launcher != null)
                {
                    return _launcher.CloseCommand;
                }
                return null;
            }
        }

        #endregion properties

    }
}
