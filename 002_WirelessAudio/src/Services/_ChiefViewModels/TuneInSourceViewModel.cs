/*
 * Drives the TuneIn radio service screen by sending requests through the speaker communicator and
 * reacting to the speaker's XML responses. It keeps sign-in state, busy state and the active
 * sub-menu in step. Responses arrive by name through handlers registered in the constructor, and
 * list responses go to the favorites, browser or search child view model, each built with this
 * object as its parent. Sign-in and sign-out work in two steps: a command sends a request and sets
 * IsBusy, then the matching response handler updates IsSignIn and Username and clears IsBusy.
 * Activation follows the same pattern through the communicator's ServiceChanged event.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Resources;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.TuneIn.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class TuneInSourceViewModel : ServiceBaseViewModel
    {
        #region Private members

        // items in TuneIn source service
        private TuneInFavoritesViewModel _tuneInFavoritesViewModel;
        // items in Browser source service
        private TuneInBrowserViewModel _tuneInBrowserViewModel;
        // items in Search source service. Not added to the menu.
        private TuneInSearchViewModel _tuneInSearchViewModel;

        /// <summary>
        /// Holds the three child view models in menu order: favorites, browser, search.
        /// InitSourceMenuItemsList builds it once and SourceMenuItems exposes it.
        /// </summary>
        private List<TuneInBaseMenuItem> _sourceMenuItems;
        private TuneInBaseMenuItem _currentServiceItem;
        private string _username;
        /// <summary>
        /// Starts as an empty string rather than null, so it reads as empty before any sign-in.
        /// Username refreshes it only with a non-empty name.
        /// </summary>
        private string _signout_username = string.Empty;
        #endregion Private members

        #region C-tor
        public TuneInSourceViewModel(ISpeakerCommunicator communicator, bool isDefault = false)
            : base(communicator, 0, isDefault)
        {
            _serviceName = "TuneIn";
            _serviceTitle = Common.Title_TuneIn;
            _serviceIcon = "/Resources/Images/icon_s_service_tunein.png";

            // Pairs each response name with its handler. The handlers receive the response as an
            // object and cast it to XElement themselves.
            RegisterCallBack("RadioSelected", new STARelayCommand(OnRadioSelectedResponce));
            RegisterCallBack("SignInStatus", new STARelayCommand(OnSignInResponce));
            RegisterCallBack("SignOutStatus", new STARelayCommand(OnSignOutResponce));
            RegisterCallBack("PresetList", new STARelayCommand(PresetListResponse));
            RegisterCallBack("RadioList", new STARelayCommand(OnRadioListResponse));
            RegisterCallBack("QueryList", new STARelayCommand(OnQueryListResponse));

            // Must run before any response arrives, because the list handlers call into the child
            // view models created here.
            InitSourceMenuItemsList();

            // Routes every service change reported by the communicator through ActivateResponse,
            // which compares the reported name with this service's name.
            communicator.ServiceChanged += ActivateResponse;
        }
        #endregion C-tor

        #region Private methods

        private void InitSourceMenuItemsList()
        {
            _tuneInFavoritesViewModel = new TuneInFavoritesViewModel(this, Common.TuneIn_Title_Favorite);
            _tuneInBrowserViewModel = new TuneInBrowserViewModel(this, Common.TuneIn_Title_Browser);
            _tuneInSearchViewModel = new TuneInSearchViewModel(this, Common.TuneIn_Title_Search);
            _sourceMenuItems = new List<TuneInBaseMenuItem>
            {
                _tuneInFavoritesViewModel,
                _tuneInBrowserViewModel,
                _tuneInSearchViewModel
            };
        }

        /// <summary>
        /// Marks this service active only when the reported name equals "TuneIn" exactly (ordinal
        /// and case-sensitive), and inactive for any other name. Becoming active ends the busy
        /// state started by the activate command. Becoming inactive leaves IsBusy as it was.
        /// </summary>
        private void ActivateResponse(string p)
        {
            IsActive = _serviceName == p;
            if (IsActive)
            {
                IsBusy = false;
            }
        }
        #endregion Private methods

        #region Props

        public List<TuneInBaseMenuItem> SourceMenuItems
        {
            get
            {
                return _sourceMenuItems;
            }
        }
        /// <summary>
        /// Switching the sub-menu deactivates the old item before the change notification and
        /// activates the new one after it. Setting the same item again does nothing, and setting
        /// null only deactivates the old one.
        /// </summary>
        public TuneInBaseMenuItem CurrentServiceItem
        {
            get { return _currentServiceItem; }
            set
            {
                if (_currentServiceItem != value)
                {
                    if (_currentServiceItem != null)
                    {
                        _currentServiceItem.Activate(false);
                    }

                    _currentServiceItem = value;
                    OnPropertyChanged("CurrentServiceItem");

                    if (_currentServiceItem != null)
                    {
                        _currentServiceItem.Activate(true);
                    }
                }
            }
        }
        /// <summary>
        /// Setting a non-empty name also rebuilds Signout_Username from the account format string.
        /// A null or empty name, as on sign-out, leaves Signout_Username holding the previous
        /// account text.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;

                if (!string.IsNullOrEmpty(value))
                {
                    Signout_Username = string.Format(Common.HTS_SID_MIX_ACCOUNT, value);
                }

                OnPropertyChanged("Username");
            }
        }
        public string Signout_Username
        {
            get { return _signout_username; }
            set
            {
                _signout_username = value;
                OnPropertyChanged("Signout_Username");
            }
        }
        #endregion Props

        #region Commands Props
        public override ICommand ActivateCommand
        {
            get
            {
                return _activateCommand ?? (_activateCommand = new RelayCommand(ExecuteActivateCommand));
            }
        }
        /// <summary>
        /// Marks the service busy and asks the speaker to switch to radio with high priority.
        /// IsBusy is cleared later, when ActivateResponse sees this service's name or a list
        /// response arrives.
        /// </summary>
        private void ExecuteActivateCommand(object parameter)
        {
            IsBusy = true;
            SendRequest(RequestsFactoryTuneIn.SetSelectRadio(), ActionPriority.High, false);
        }

        public override ICommand ServiceSignInCommand
        {
            get
            {
                return _serviceSignInCommand ?? (_serviceSignInCommand = new RelayCommand(ExecuteServiceSignInCommand));
            }
        }
        /// <summary>
        /// Opens the sign-in dialog bound to this view model. If the service is not active yet, it
        /// first requests the switch to radio, because SignInCommand can run only while IsActive.
        /// </summary>
        private void ExecuteServiceSignInCommand(object parameter)
        {
            if (!IsActive)
            {
                IsBusy = true;
                SendRequest(RequestsFactoryTuneIn.SetSelectRadio(), ActionPriority.High, false);
            }

            // ShowDialog blocks until the dialog closes, so the overlay opened here stays up for
            // exactly the dialog's lifetime and closes right after it.
            PopUpFactory.TransparentWindowOverlay();

            new ServiceDialogWindow
            {
                DataContext = this,
                Title = ServiceName,
            }.ShowDialog();

            PopUpFactory.TransparentWindowClose();
        }

        private ICommand _signInCommand;

        public ICommand SignInCommand
        {
            get
            {
                return _signInCommand ?? (_signInCommand = new RelayCommand(ExecuteSignInCommand, e => IsActive));
            }
        }
        /// <summary>
        /// The command parameter is the password and must be a string or null, since the cast
        /// throws for any other type. The name comes from the bound Username property. IsBusy stays
        /// set until OnSignInResponce runs.
        /// </summary>
        private void ExecuteSignInCommand(object parameter)
        {
            SendRequest(RequestsFactoryTuneIn.SetSignIn(Username, (string)parameter), ActionPriority.Normal, false);
            IsBusy = true;
        }

        private PasswordBox _passBox;

        private ICommand _signOutCommand;
        public ICommand SignOutCommand
        {
            get
            {
                // Remembers the PasswordBox passed in so the sign-out response can clear it; a
                // call without a parameter keeps the one from an earlier call. The request goes
                // out only from the Yes callback of the confirmation popup, and the command can
                // run only while signed in and active.
                return _signOutCommand ?? (_signOutCommand = new RelayCommand(param =>
                {
                    if (param != null)
                    {
                        _passBox = param as PasswordBox;
                    }

                    string message = string.Format(Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
                    PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.SignOut, message), EPopUpActions.Yes | EPopUpActions.No, () =>
                    {
                        IsBusy = true;
                        SendRequest(RequestsFactoryTuneIn.SetSignOut(), ActionPriority.Normal, false);
                    });
                }, e => IsSignIn && IsActive));
            }
        }

        private void ExecuteSignOutCommand(object parameter)
        {
            SendRequest(RequestsFactoryTuneIn.SetSignOut(), ActionPriority.Normal, false);
            IsBusy = true;
        }


        private ICommand _joinCommand;
        public ICommand JoinCommand
        {
            get
            {
                return _joinCommand ?? (_joinCommand = new RelayCommand(JoinExecute));
            }
        }

        private void JoinExecute(object parameter)
        {
            try
            {
                // Opens the service's web page through the shell. Any failure to start it is shown
                // to the user as a notice with the exception's message instead of propagating.
                Process.Start("http://tunein.com/");
            }
            catch (System.Exception ex)
            {
                PopUpFactory.CreateMessagePopUp(
                    new PopUpModel(
                        Common.Base_NOTICE,
                        ex.Message),
                    EPopUpActions.Ok);
            }

        }
        #endregion Commands Props

        #region Callbacks

        /// <summary>
        /// Ignores anything that is not an XElement. Otherwise it marks the service active, reads
        /// the sign-in state (where "1" means signed in), reads the username only in that case, and
        /// then sends the detected locale. It leaves IsBusy unchanged.
        /// </summary>
        private void OnRadioSelectedResponce(object parameter)
        {
            XElement xElement = parameter as XElement;
            if (xElement == null)
            {
                return;
            }

            IsActive = true;

            IsSignIn = XmlServiceHelper.GetElementValue(xElement, "signinstatus") == "1";

            if (IsSignIn)
            {
                Username = XmlServiceHelper.GetElementValue(xElement, "username");
            }

            SendRequest(RequestsFactoryTuneIn.SetLocale(LocaleHelper.DetectLocale()), ActionPriority.High, false);
        }

        /// <summary>
        /// Hands the favorites list response to its child view model; a parameter that is not an
        /// XElement reaches the child as null. Busy ends after the child returns, as in the browser
        /// and search handlers below.
        /// </summary>
        private void PresetListResponse(object parameter)
        {
            XElement xElement = parameter as XElement;

            _tuneInFavoritesViewModel.ProcessListResponce(xElement);
            IsBusy = false;
        }

        private void OnRadioListResponse(object parameter)
        {
            XElement xElement = parameter as XElement;

            _tuneInBrowserViewModel.ProcessListResponce(xElement);
            IsBusy = false;
        }

        private void OnQueryListResponse(object parameter)
        {
            XElement xElement = parameter as XElement;

            _tuneInSearchViewModel.ProcessListResponce(xElement);
            IsBusy = false;
        }

        private void OnSignInResponce(object parameter)
        {
            XElement xElement = parameter as XElement;
            if (xElement != null)
            {
                // The result attribute of the response element decides the branch. Any value other
                // than "ng", compared after lowering its case, counts as success.
                string response = XmlServiceHelper.GetElementAttrValue(xElement, "response", "result");

                if (!response.ToLower().Equals("ng"))
                {
                    IsSignIn = XmlServiceHelper.GetElementValue(xElement, "signinstatus") == "1";
                    if (IsSignIn)
                    {
                        Username = XmlServiceHelper.GetElementValue(xElement, "username");
                        // After a confirmed sign-in, requests the preset list with arguments 0 and
                        // 100. A success reply whose signinstatus is not "1" changes only
                        // IsSignIn.
                        SendRequest(RequestsFactoryTuneIn.GetPresetList(0, 100), ActionPriority.Normal, false);
                    }
                }

                else
                {
                    // On "ng", shows the errmessage text from the response element as a notice and
                    // leaves the sign-in state unchanged.
                    var message = XmlServiceHelper.ElementValue(xElement.Element("response"), "errmessage");

                    PopUpFactory.CreateMessagePopUp(
                        new PopUpModel(
                            Common.Base_NOTICE,
                            message), EPopUpActions.Ok);
                }
            }
            // Clears busy on every path, including a parameter that is not an XElement.
            IsBusy = false;
        }

        private void OnSignOutResponce(object parameter)
        {
            XElement xElement = parameter as XElement;

            if (xElement != null)
            {
                // Here "1" in signoutstatus means the sign-out succeeded, so IsSignIn is its
                // negation. Any other value keeps the user signed in.
                IsSignIn = XmlServiceHelper.GetElementValue(xElement, "signoutstatus") != "1";
                if (!IsSignIn)
                {
                    Username = string.Empty;

                    // Clears the password box remembered by SignOutCommand, so the next sign-in
                    // starts with an empty field.
                    PasswordHelper.SetBoundPassword(_passBox, string.Empty);
                }
            }
            IsBusy = false;
        }
        #endregion Callbacks
    }
}
