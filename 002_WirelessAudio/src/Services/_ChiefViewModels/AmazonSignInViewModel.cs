/*
 * Drives Amazon sign-in for a speaker by queuing requests through the communicator and reacting to
 * the speaker's XML replies on two registered message names. TrySignIn records whether sign-in
 * runs in a modal popup or inside a host control, and later replies use that stored mode to decide
 * how to report the result. They either swap the view held in AmazonSignInControl or raise
 * OnSignedInEvent or OnSignedInErrorEvent. Commands bound to the shown views request a
 * registration code, request unregistration, or close the popup. IsBusy is set before each request
 * and cleared when any reply arrives.
 */
namespace WirelessAudio.Services._ChiefViewModels {
    using System;
    using System.Windows;

    using WirelessAudio.Services.Amazon;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services.Amazon.Models;
    using WirelessAudio.Services.Amazon.Types;
    using WirelessAudio.Services.Amazon.Views;
    using System.Xml.Linq;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services._Helpers;

    /// <summary>
    /// ViewModel class for AmazonSignIn process
    /// </summary>
    public class AmazonSignInViewModel : ViewModelBase, ILoadableBase, IDisposable {
        #region Private Fields

        // SpeakerCommunicator
        private readonly ISpeakerCommunicator _communicator;

        // AmazonSignInWindow
        private ServiceDialogWindow _amazonSignInWindow;


        // Commands
        private System.Windows.Input.ICommand _getStartedCommand;
        private System.Windows.Input.ICommand _getNewCodeCommand;
        private System.Windows.Input.ICommand _unregisterYourDeviceCommand;
        private System.Windows.Input.ICommand _okUnregisterCommand;
        private System.Windows.Input.ICommand _cancelUnregisterCommand;

        // AmazonSignInControl
        private FrameworkElement _amazonSignInControl;

        // isBusy
        private bool _isBusy;
        #endregion

        #region Event Subscription
        public delegate void OnPopupClosedEventHandler(object sender);
        /// <summary>
        /// Raised with this view model as sender when the popup closes by any route other than
        /// DisposePopup, which detaches the Closed handler first.
        /// </summary>
        public event OnPopupClosedEventHandler OnPopupClosedEvent = delegate { };

        public delegate void OnSignedInEventHandler();
        /// <summary>
        /// Raised from OnSignInEvent only in Control mode, but from OnDeviceInfoEvent whenever a
        /// reply reports signinstatus 1, whatever the mode.
        /// </summary>
        public event OnSignedInEventHandler OnSignedInEvent = delegate { };

        public delegate void OnSignedInErrorEventHandler(object sender, String error);
        /// <summary>
        /// Carries the speaker's error code; popup-mode sign-in failures pass a null sender, every
        /// other raise passes this view model.
        /// </summary>
        public event OnSignedInErrorEventHandler OnSignedInErrorEvent = delegate { };
        #endregion

        /// <summary>
        /// Set by TrySignIn; while it is None, a successful sign-in reply does nothing and an error
        /// reply raises no event.
        /// </summary>
        private SignInType _signInType = SignInType.None;
        /// <summary>
        /// Reset to empty by Get Started; only a non-empty registrationcode from the speaker
        /// replaces it.
        /// </summary>
        private string _authorizeCode = string.Empty;

        #region ctor
        public AmazonSignInViewModel(ISpeakerCommunicator communicator) {
            _communicator = communicator;
            // These names must match the ones removed in Dispose; the handlers act only on replies
            // that arrive as an XElement.
            _communicator.Register("AmazonAmazonCpSelected", new STARelayCommand(OnSignInEvent));
            _communicator.Register("AmazonDeviceInfo", new STARelayCommand(OnDeviceInfoEvent));
        }
        #endregion

        #region Public Methods
        public void Dispose() {
            if (_communicator != null) {
                _communicator.UnRegister("AmazonAmazonCpSelected");
                _communicator.UnRegister("AmazonDeviceInfo");
            }
            // Closes any open popup without raising OnPopupClosedEvent, because DisposePopup
            // detaches the Closed handler before closing.
            DisposePopup();
        }

        private void DisposePopup() {
            if (_amazonSignInWindow != null) {
                // Detaching before Close stops OnPopupClosed from running for this close, so the
                // view is not reset and no OnPopupClosedEvent is raised.
                _amazonSignInWindow.Closed -= OnPopupClosed;
                _amazonSignInWindow.Close();
                // Detaches the window's bindings from this view model before the reference is
                // dropped.
                _amazonSignInWindow.DataContext = null;
                _amazonSignInWindow = null;
            }
        }

        private void ShowPopup() {
            // Any earlier window is closed quietly first, so at most one popup is held at a time.
            DisposePopup();
            // The popup opens with no content view; the next reply or command chooses one.
            AmazonSignInControl = null;
            _amazonSignInWindow = new ServiceDialogWindow();
            _amazonSignInWindow.Title = Resources.Common.Amazon_Music;
            _amazonSignInWindow.DataContext = this;
            _amazonSignInWindow.Closed += OnPopupClosed;

            // A transparent overlay is shown behind the dialog and removed only after ShowDialog
            // returns.
            WirelessAudio.Helpers.PopUpFactory.TransparentWindowOverlay(
                WirelessAudio.Models.Enums.EPopUpActions.None, null, null);

            // ShowDialog blocks until the window closes, so removing the overlay and returning
            // from TrySignIn both wait for the popup.
            _amazonSignInWindow.ShowDialog();
            WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
        }

        #endregion

        #region Commands Executing

        private void GetStartedCommandExecute(object parameter) {
            // Cleared before the request so the register view does not show an old code while the
            // speaker answers.
            AuthorizeCode = string.Empty;
            // Reuses the Get New Code path, which sets IsBusy and queues a RegisterDevice request;
            // a reply carrying registrationcode fills AuthorizeCode in OnDeviceInfoEvent.
            GetNewCodeCommandExecute(null);
            AmazonSignInControl = new AmazonRegisterView();
        }

        private void GetNewCodeCommandExecute(object parameter) {
            IsBusy = true;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.RegisterDevice(),
                            ActionPriority.Normal, false);
        }

        private void UnregisterYourDeviceCommandExecute(object parameter) {
            // Only swaps to the confirmation view; nothing is sent to the speaker until
            // OkUnregisterCommand runs.
            AmazonSignInControl = new AmazonUnregisterConfirmView();
        }

        private void OkUnregisterCommandExecute(object parameter) {
            // A reply with a non-empty unregister value is handled in OnDeviceInfoEvent, which
            // closes the popup and reports error 4000.
            IsBusy = true;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.UnregisterDevice(),
                            ActionPriority.Normal, false);
        }

        private void CancelUnregisterCommandExecute(object parameter) {
            // Closing here runs OnPopupClosed, which resets the view to Get Started and raises
            // OnPopupClosedEvent; with no popup open the command does nothing.
            if (_amazonSignInWindow != null) {
                _amazonSignInWindow.Close();
            }
        }
        #endregion

        #region Unit Control Level Logic

        /// <summary>
        /// Try to sign in with amazon account
        /// </summary>
        /// <param name="type">SignIn type</param>
        public void TrySignIn(SignInType type) {
            IsBusy = true;
            // Stored before the request is queued and before ShowPopup, because both reply
            // handlers read it to choose how to report the result.
            _signInType = type;

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetSelectAmazonCp(),
                            ActionPriority.Normal, false);

            switch (type) {
                case SignInType.Popup:
                    ShowPopup();
                    break;
                // Control mode shows no window; the host learns the outcome only through
                // OnSignedInEvent and OnSignedInErrorEvent.
                case SignInType.Control:

                    break;
            }
        }

        #endregion

        #region Event Handlers
        private void OnSignInEvent(object parameter) {
            IsBusy = false;
            var response = parameter as XElement;
            if (response != null) {
                // Only a signinstatus of exactly "1" counts as signed in; a missing element or any
                // other value takes the error branch.
                var res = XmlServiceHelper.GetElementValue(response, "signinstatus") == "1";
                if (res) {
                    switch (_signInType) {
                        case SignInType.Popup:
                            // In Popup mode, success keeps the popup open and shows the unregister
                            // view inside it.
                            AmazonSignInControl = new AmazonUnregisterView();
                            break;
                        case SignInType.Control:
                            OnSignedInEvent();
                            break;
                    }
                }
                else {
                    var error = XmlServiceHelper.GetElementValue(response, "errcode");
                    // Only codes 4000, 4009 and 4014 are handled; any other code leaves the
                    // current view in place and raises nothing.
                    switch (error) {
                        case "4000":
                        case "4009":
                        case "4014":
                            switch (_signInType) {
                                case SignInType.Popup:
                                    // The null sender for popup failures lets subscribers tell the
                                    // two modes apart.
                                    OnSignedInErrorEvent(null, error);
                                    break;
                                case SignInType.Control:
                                    OnSignedInErrorEvent(this, error);
                                    break;
                            }
                            AmazonSignInControl = new AmazonGetStartedView();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [device information event].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OnDeviceInfoEvent(object parameter) {
            IsBusy = false;
            var response = parameter as XElement;
            if (response != null) {
                // The keys are tried in order and the first non-empty one wins, so a reply holding
                // both registrationcode and signinstatus "1" only updates AuthorizeCode.
                var va = XmlServiceHelper.GetElementValue(response, "registrationcode");
                if (!string.IsNullOrEmpty(va)) {
                    AuthorizeCode = va;
                    return;
                }

                va = XmlServiceHelper.GetElementValue(response, "unregister");
                if (!string.IsNullOrEmpty(va)) {
                    if (_amazonSignInWindow != null) {
                        _amazonSignInWindow.Close();
                    }
                    // Unregistration is reported through the error event with code 4000, the same
                    // code OnSignInEvent treats as a sign-in failure; the Close above first runs
                    // OnPopupClosed.
                    OnSignedInErrorEvent(this, "4000");
                    return;
                }

                va = XmlServiceHelper.GetElementValue(response, "signinstatus");
                // Unlike OnSignInEvent, success here closes the popup and raises OnSignedInEvent
                // in every mode.
                if (va == "1") {
                    if (_amazonSignInWindow != null) {
                        _amazonSignInWindow.Close();
                    }
                    OnSignedInEvent();
                }
            }
        }

        /// <summary>
        /// Called when [popup closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPopupClosed(object sender, EventArgs e) {
            // Drops the window reference so a later ShowPopup creates a new one; the reset below
            // puts a host control back at Get Started.
            DisposePopup();
            AmazonSignInControl = new AmazonGetStartedView();
            OnPopupClosedEvent(this);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command On GetStarted button pressed
        /// </summary>
        public System.Windows.Input.ICommand GetStartedCommand {
            get {
                // Each command is created on first read and cached; CanExecute always returns
                // true, so the bound buttons stay enabled even while IsBusy is set.
                return _getStartedCommand ??
                        (_getStartedCommand = new RelayCommand(
                                                        GetStartedCommandExecute,
                                                        e => true));
            }
        }

        /// <summary>
        /// Command On GetNewCode button pressed
        /// </summary>
        public System.Windows.Input.ICommand GetNewCodeCommand {
            get {
                return _getNewCodeCommand ??
                        (_getNewCodeCommand = new RelayCommand(
                                                        GetNewCodeCommandExecute,
                                                        e => true));
            }
        }

        /// <summary>
        /// Command On UnregisterYouDevice button pressed
        /// </summary>
        public System.Windows.Input.ICommand UnregisterYourDeviceCommand {
            get {
                return _unregisterYourDeviceCommand ??
                        (_unregisterYourDeviceCommand = new RelayCommand(
                                                        UnregisterYourDeviceCommandExecute,
                                                        e => true));
            }
        }

        /// <summary>
        /// Command On OkUnregister button pressed
        /// </summary>
        public System.Windows.Input.ICommand OkUnregisterCommand {
            get {
                return _okUnregisterCommand ??
                        (_okUnregisterCommand = new RelayCommand(
                                                        OkUnregisterCommandExecute,
                                                        e => true));
            }
        }

        /// <summary>
        /// Command On CancelUnregister button pressed
        /// </summary>
        public System.Windows.Input.ICommand CancelUnregisterCommand {
            get {
                return _cancelUnregisterCommand ??
                        (_cancelUnregisterCommand = new RelayCommand(
                                                        CancelUnregisterCommandExecute,
                                                        e => true));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets AmazonSignInControl
        /// </summary>
        public FrameworkElement AmazonSignInControl {
            get {
                return _amazonSignInControl;
            }
            set {
                // Setting this swaps the view shown in the popup or host, and bindings are
                // notified on every set, even when the same value is assigned again.
                _amazonSignInControl = value;
                OnPropertyChanged("AmazonSignInControl");
            }
        }

        /// <summary>
        /// Gets or sets the authorize code.
        /// </summary>
        /// <value>The authorize code.</value>
        public string AuthorizeCode {
            get {
                return _authorizeCode;
            }
            set {
                _authorizeCode = value;
                OnPropertyChanged("AuthorizeCode");
            }
        }

        /// <summary>
        /// Gets or sets the IsBusy property.
        /// </summary>
        /// <value>
        /// The is busy.
        /// </value>
        public bool IsBusy {
            get {
                return _isBusy;
            }
            set {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        #endregion
    }
}
