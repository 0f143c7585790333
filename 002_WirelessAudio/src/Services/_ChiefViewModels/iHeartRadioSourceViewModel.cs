/*
 * Implements the iHeartRadio source for a speaker by sending requests through the base class's
 * SendRequest and handling the XML replies in callbacks registered by reply name. Activate or
 * ServiceSignInCommand selects the service with SetCpService, and SelectCpService reads the
 * reply's sign-in state and user name. The overridden IsSignIn setter then asks for the submenu,
 * and subMenuResponse turns that reply into Favorites and Discover menu items. BrowseMain switches
 * to content view and requests the main list. RadioListResponse passes each list reply to the item
 * whose name matches the reply's root. IsBusy is raised before most requests and cleared by the
 * matching reply handler, and ServiceState moves between the Login, Registration and ShowContent
 * views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Controllers;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;

using WirelessAudio.Services.iHeartRadio;
using System.Timers;
using WirelessAudio.Services.iHeartRadio.ViewModels;
using WirelessAudio.Services.TuneIn.ViewModels;

namespace WirelessAudio.Services._ChiefViewModels
{
    /// <summary>
    /// Keeps the shared state that the request commands and the reply handlers both read and
    /// change: sign-in status, service state, menu items, search text and the bound password box.
    /// </summary>
    public class iHeartRadioSourceViewModel : ServiceBaseViewModel
    {
        #region Const
        /// <summary>
        /// Value of _actiovationCode until a RegisterDevice reply supplies a code.
        /// ContinueRegistrationCommand stays disabled while the field still holds it.
        /// </summary>
        private const string ACTIVATION_CODE_EMPTY = " . . .";
        #endregion

        #region Private data
        /// <summary>
        /// Set only by Activate. SignInResponse and SelectCpService start BrowseMain after a
        /// successful sign-in only when this flag is true.
        /// </summary>
        private bool _isBrowsingService;
        private TuneInFavoritesViewModel _tuneInFavoritesViewModel;
        protected ICommand _signInCommand;

        private ICommand _browseClearCommand;
        private int _loadedItemsCount;
        private int _totalItemsCount;
        private bool _allItemsChecked;
        private PlayStatuses _playStatus;
        /// <summary>
        /// One-second timer. The PlayStatus setter enables it only while the status is play.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(1000d);
        #endregion


        /// <summary>
        /// Name, title and icon are set before Initialize, so OnServiceChanged already compares
        /// against SERVICE_NAME when the first ServiceChanged event arrives.
        /// </summary>
        public iHeartRadioSourceViewModel(ISpeakerCommunicator communicator, int serviceID, bool isDefault = false)
            : base(communicator, serviceID, isDefault)
        {
            _serviceName = SERVICE_NAME;
            _serviceTitle = SERVICE_NAME;
            _serviceIcon = "/Resources/Images/icon_source_iheart_01.png";

            Initialize();
        }

        /// <summary>
        /// Registers each reply name with its handler. QueryList and RadioList share
        /// RadioListResponse. Handlers wrapped in XSTARelayCommand or STARelayCommand take the
        /// reply directly, while RelayCommand handlers receive an object and cast it to XElement
        /// themselves.
        /// </summary>
        void Initialize()
        {
            ServiceState = iHeartRadioServiceState.Login;
            communicator.ServiceChanged += OnServiceChanged;

            // Created empty here. subMenuResponse fills it only while it is empty.
            this._serviceItems = new ObservableCollection<BaseMenuItem>();

            RegisterCallBack("SignInStatus", new RelayCommand(SignInResponse));
            RegisterCallBack("SignOutStatus", new XSTARelayCommand(SignOutResponse));
            RegisterCallBack("SelectCpService", new RelayCommand(SelectCpService));
            RegisterCallBack("RegisterStatus", new RelayCommand(RegisterStatusResponse));
            RegisterCallBack("RadioList", new XSTARelayCommand(RadioListResponse));
            RegisterCallBack("DeviceInfo", new RelayCommand(RegisterDeviceResponse));
            RegisterCallBack("GenreStations", new STARelayCommand(GenreStationsResponse));
            RegisterCallBack("QueryList", new XSTARelayCommand(RadioListResponse));
            RegisterCallBack("CreateStationStatus", new STARelayCommand(CreateStationStatusResponse));
            RegisterCallBack("SubMenu", new XSTARelayCommand(subMenuResponse));
            RegisterCallBack("SavePreset", new RelayCommand(OnSavePresetResponse));
            RegisterCallBack("PresetList", new RelayCommand(OnSetRemovePresetResponse));

        }

        /// <summary>
        /// Only the names "Favorites" and "Discover" produce an item, and any other name is
        /// skipped. Positions in ServiceItems can therefore differ from the submenu ids, e.g.
        /// submenu entries [Search, Favorites] yield a single item at index 0.
        /// </summary>
        protected void addServiceItem(int id, string name)
        {
            switch (name)
            {
                case "Favorites":
                    this.ServiceItems.Add(new FavoritesViewModel(this, id, name));
                    break;
                case "Discover":
                    this.ServiceItems.Add(new DiscoverViewModel(this, id, name, this));
                    break;
            }
        }

        /// <summary>
        /// Builds the menu only when ServiceItems is empty, so a repeated submenu reply adds no
        /// duplicates. BrowseMain clears the collection, which lets a later reply rebuild it.
        /// </summary>
        public void subMenuResponse(XElement root)
        {
            if (root != null && this._serviceItems.Count == 0)
            {
                IEnumerable<XElement> els;
                els = from el in root.Descendants("submenuitem")
                      select el;

                foreach (XElement el in els)
                {
                    // Each submenuitem must carry an id attribute. First() throws if it is
                    // missing, and nothing here catches that.
                    int id = Convert.ToInt32(el.Attributes("id").First().Value);

                    IEnumerable<XAttribute> attrs = el.Attributes("text");
                    // A trimmed "text" attribute wins. Otherwise the submenuitem_localized child's
                    // value is used; if that child is absent the name is null and addServiceItem
                    // adds nothing.
                    string name = attrs.Count() > 0 ? attrs.First().Value.Trim() : (string)el.Element("submenuitem_localized");

                    this.addServiceItem(id, name);
                }

                try
                {
                    // selected_id is used as a position in _serviceItems, not matched against item
                    // ids. With items [Favorites, Discover], selected_id 1 selects Discover. A bad
                    // or out-of-range value throws, the catch swallows it, and CurrentServiceItem
                    // keeps its previous value.
                    CurrentServiceItem = _serviceItems[Convert.ToInt32(XmlServiceHelper.GetElementAttrValue(root, "submenu", "selected_id"))];
                }
                catch (Exception)
                {

                }
            }

            // Cleared on every path, including a null reply or an already filled menu.
            IsBusy = false;
        }

        #region Response handlers

        /// <summary>
        /// Reply to SetSignIn, sent by SignInCommand or LoginCommand.
        /// </summary>
        private void SignInResponse(object p)
        {
            XElement el = p as XElement;
            if (el != null)
            {
                // Show a popup on failed sign in with the associated error code
                if (XmlServiceHelper.GetElementAttrValue(el, "response", "result") == "ng"
                    && XmlServiceHelper.GetElementValue(el.Element("response"), "errcode") == "7004")
                {
                    WirelessAudio.Helpers.PopUpFactory.CreateMessagePopUp
                        (new PopUpModel(Resources.Common.Pandora_Notice,
                                        Resources.Common.iHeartLoginFail), EPopUpActions.Ok);
                    ServiceState = iHeartRadioServiceState.Login;
                    IsBusy = false;
                }

                // After the 7004 popup the result is "ng", so control reaches the else branch
                // below. Errcode 7004 is not 1002, so that branch only clears IsBusy.
                if (IsPositiveResponse(el))
                {
                    IsBusy = false;

                    // Assigning IsSignIn runs the overridden setter, which requests the submenu
                    // when the service is active and signed in.
                    IsSignIn = XmlServiceHelper.GetElementValue(el, "signinstatus") == "1";

                    // Only a session started through Activate moves on to browsing.
                    if (IsSignIn && this._isBrowsingService)
                    {
                        this.BrowseMain();
                    }
                }
                else
                    if (XmlServiceHelper.GetElementValue(el.Element("response"), "errcode") == "1002")
                    {
                        WirelessAudio.Helpers.PopUpFactory.CreateMessagePopUp
                            (new PopUpModel(Resources.Common.Pandora_Notice,
                                            Resources.Common.Pandora_InvalidLogin), EPopUpActions.Ok);
                        ServiceState = iHeartRadioServiceState.Login;
                        IsBusy = false;
                        return;
                    }
                    else
                        IsBusy = false;
            }
            else
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reply to SetSignOut. A signoutstatus of "1" means signed out, so IsSignIn takes the
        /// inverse value.
        /// </summary>
        private void SignOutResponse(XElement root)
        {
            if (root != null && IsPositiveResponse(root))
            {
                IsSignIn = XmlServiceHelper.GetElementValue(root, "signoutstatus") != "1";

                if (!IsSignIn)
                {
                    ServiceState = iHeartRadioServiceState.Login;
                    // Setting UserName to empty leaves Signout_Username unchanged, because the
                    // UserName setter only reformats it for non-empty names.
                    UserName = String.Empty;
                    _userPassword = String.Empty;
                    // passBox comes from the last LogoutCommand or ShowRegisterViewCommand
                    // parameter and may be null if neither has run with a parameter.
                    PasswordHelper.SetBoundPassword(passBox, String.Empty);
                }
            }
            IsBusy = false;
        }




        /// <summary>
        /// Account text built from HTS_SID_MIX_ACCOUNT and the user name. It keeps the last
        /// non-empty name after sign-out.
        /// </summary>
        private string _signout_username = string.Empty;
        public string Signout_Username
        {
            get { return _signout_username; }
            set
            {
                _signout_username = value;
                OnPropertyChanged("Signout_Username");
            }
        }

        /// <summary>
        /// Reply to SetCpService. It tells whether the speaker already holds a signed-in session
        /// and for which user.
        /// </summary>
        private void SelectCpService(object p)
        {
            XElement el = p as XElement;
            if (el != null)
            {
                if (IsPositiveResponse(el))
                {
                    IsSignIn = XmlServiceHelper.GetElementValue(el, "signinstatus") == "1";
                    UserName = XmlServiceHelper.GetElementValue(el, "username");

                    if (IsSignIn && this._isBrowsingService)
                    {
                        // Set directly because the UserName setter only refreshes this text when
                        // the name actually changes.
                        Signout_Username = string.Format(Resources.Common.HTS_SID_MIX_ACCOUNT, this.UserName);
                        BrowseMain();
                    }
                    else
                        ServiceState = iHeartRadioServiceState.Login;
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Genre replies go to the current menu item rather than being routed by name. Without a
        /// current item the reply is dropped.
        /// </summary>
        private void GenreStationsResponse(object p)
        {
            var root = p as XElement;
            if (root != null && IsPositiveResponse(root) && CurrentServiceItem != null)
                CurrentServiceItem.ProcessListResponce(root);
            IsBusy = false;
        }

        /// <summary>
        /// Only clears the busy flag.
        /// </summary>
        private void CategoryListResponse(object p)
        {
            IsBusy = false;
        }

        /// <summary>
        /// Routes the list by its "root" element. For example, root "Favorites" goes to the
        /// FavoritesViewModel. A root that matches no item name is dropped, but IsBusy is still
        /// cleared.
        /// </summary>
        private void RadioListResponse(XElement root)
        {
            if (root != null)
            {
                string rootCat = XmlServiceHelper.GetElementValue(root, "root").Trim();

                BaseMenuItem baseMenuItem;
                baseMenuItem = this._serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
                if (baseMenuItem != null)
                    baseMenuItem.ProcessListResponce(root);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Reply to RegisterDevice. It leaves IsBusy unchanged. Storing a code makes
        /// ContinueRegistrationCommand executable once the view re-queries it.
        /// </summary>
        private void RegisterDeviceResponse(object p)
        {
            XElement el = p as XElement;
            if (el != null && IsPositiveResponse(el))
            {
                ActivationCode = XmlServiceHelper.GetElementValue(el.Element("response"), "registrationcode");
            }
        }

        /// <summary>
        /// On success IsBusy stays raised and the first page of the current radio list is requested
        /// (offset 0, _itemsPerPage items, both extra arguments -1). The list reply then clears the
        /// flag.
        /// </summary>
        private void CreateStationStatusResponse(object p)
        {
            XElement el = p as XElement;
            if (el != null)
            {
                if (!IsPositiveResponse(el))
                {
                    IsBusy = false;
                    string errMessage = XmlServiceHelper.GetElementValue(el.Element("response"), "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, @"Station was not added. Error message: " + "\n\n" + errMessage),
                                                               EPopUpActions.Ok);
                    return;
                }
                IsBusy = true;
                SendRequest(RequestFactoryiHeartRadio.GetCurrentRadioList(0, this._itemsPerPage, -1, -1), ActionPriority.Normal, true);
            }
        }

        /// <summary>
        /// Reply to CheckRegistrationComplete. A positive reply is accepted only while the
        /// Registration view is still shown; after CancelRegistrationExecute even a positive reply
        /// produces the failure popup.
        /// </summary>
        private void RegisterStatusResponse(object p)
        {
            XElement el = p as XElement;
            if (el != null)
            {
                XElement response = el.Element("response");
                if (IsPositiveResponse(el) && this.ServiceState == iHeartRadioServiceState.Registration)
                {
                    // The reply supplies the registered account name, so the login view opens with
                    // it filled in and an empty password box.
                    this.UserName = XmlServiceHelper.GetElementValue(response, "username");
                    PasswordHelper.SetBoundPassword(passBox, String.Empty);
                    this.ServiceState = iHeartRadioServiceState.Login;
                }
                else
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, "Registration is not completed."),
                                                               EPopUpActions.Ok);
            }

            IsBusy = false;
        }


        /// <summary>
        /// Reply to SavePreset. On failure it shows the server's errmessage. A null reply leaves
        /// IsBusy as it was.
        /// </summary>
        private void OnSavePresetResponse(object parameter)
        {
            XElement el = parameter as XElement;
            if (el != null)
            {
                if (!IsPositiveResponse(el))
                {
                    IsBusy = false;
                    string errMessage = XmlServiceHelper.GetElementValue(el.Element("response"), "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, @"Failed to Set Favorite. Error message: " + "\n\n" + errMessage), EPopUpActions.Ok, null);
                    return;
                }

                IsBusy = true;

                PopUpFactory.CreateMessagePopUp(new PopUpModel("SUCCESS", @"Added to Favorite." + "\n\n"), EPopUpActions.Ok, null);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reply registered under PresetList. It reports removal from favorites with the same
        /// success and failure pattern as OnSavePresetResponse.
        /// </summary>
        private void OnSetRemovePresetResponse(object parameter)
        {
            XElement el = parameter as XElement;
            if (el != null)
            {
                if (!IsPositiveResponse(el))
                {
                    IsBusy = false;
                    string errMessage = XmlServiceHelper.GetElementValue(el.Element("response"), "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, @"Failed to Remove from Favorite. Error message: " + "\n\n" + errMessage), EPopUpActions.Ok, null);
                    return;
                }

                IsBusy = true;
                PopUpFactory.CreateMessagePopUp(new PopUpModel("SUCCESS", @"Removed from Favorite." + "\n\n"), EPopUpActions.Ok, null);
                IsBusy = false;
            }
        }

        #endregion

        /// <summary>
        /// Order matters: the view switches to content, the menu is emptied and announced so bound
        /// lists refresh, and then the first main page (offset 0, _itemsPerPage items) is
        /// requested.
        /// </summary>
        private void BrowseMain()
        {
            this.ServiceState = iHeartRadioServiceState.ShowContent;
            IsBusy = true;
            this._serviceItems.Clear();
            OnPropertyChanged("ServiceItems");
            SendRequest(RequestFactoryiHeartRadio.BrowseMain(0, _itemsPerPage), ActionPriority.Normal);
        }






        #region Private methods

        #region Event handlers

        /// <summary>
        /// IsActive becomes true only when the broadcast name equals SERVICE_NAME; any other
        /// service deactivates this one.
        /// </summary>
        private void OnServiceChanged(string svcName)
        {
            IsActive = _serviceName == svcName;
        }

        #endregion

        #region Service commands

        /// <summary>
        /// True only when the response element's result attribute is exactly "ok". "ng", a missing
        /// attribute or any other value counts as failure.
        /// </summary>
        private bool IsPositiveResponse(XElement root)
        {
            return XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
        }

        #endregion






        #endregion


        #region Public methods

        /// <summary>
        /// Entry point for browsing. The SetCpService reply arrives in SelectCpService, which
        /// browses if signed in and otherwise shows the login view.
        /// </summary>
        public void Activate()
        {
            _isBrowsingService = true;
            IsBusy = true;
            SendRequest(CPMRequestFactory.Get("SetCpService", ServiceID), ActionPriority.Normal);
        }
        #endregion


        #region Public properties
        /// <summary>
        /// Raises a change only when the state differs, so setting the same state again does not
        /// refresh the view.
        /// </summary>
        private iHeartRadioServiceState _serviceState = iHeartRadioServiceState.Login;
        public iHeartRadioServiceState ServiceState
        {
            get { return _serviceState; }
            private set
            {
                if (_serviceState != value)
                {
                    _serviceState = value;
                    OnPropertyChanged("ServiceState");
                }
            }
        }

        /// <summary>
        /// The user name and password are XML-escaped before going into the request, and an empty
        /// password is sent as "p". Enabled only while active, not signed in, and with a user name
        /// other than the empty string.
        /// </summary>
        public virtual ICommand SignInCommand
        {
            get
            {
                return _signInCommand ??
                    (_signInCommand = new RelayCommand((p) =>
                    {
                        // The command parameter must be a string or null, because the cast throws
                        // for any other type.
                        _userPassword = (string)p;
                        IsBusy = true;
                        SendRequest(CPMRequestFactory.Get("SetSignIn", new object[] { System.Security.SecurityElement.Escape(_userName), _userPassword == string.Empty ? "p" : System.Security.SecurityElement.Escape(_userPassword) }), ActionPriority.Normal);
                    }, (e) =>
                    {
                        return !IsSignIn && IsActive && _userName != String.Empty;
                    }
                    ));
            }
        }

        public ICommand BrowseClearCommand
        {
            get { return _browseClearCommand ?? (_browseClearCommand = new RelayCommand(e => BrowseClearExecute())); }
        }

        /// <summary>
        /// Each assignment raises both PlayStatus and TargetPlayStatus, even when the value is
        /// unchanged.
        /// </summary>
        public PlayStatuses PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;
                _timer.Enabled = _playStatus == PlayStatuses.play;
                OnPropertyChanged("PlayStatus");
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        /// <summary>
        /// Selects the service first only when it is not already active, then opens the service
        /// dialog bound to this view model through the synchronous dispatcher wrapper. ShowDialog
        /// blocks until the dialog closes.
        /// </summary>
        public override ICommand ServiceSignInCommand
        {
            get
            {
                return _serviceSignInCommand ??
                    (_serviceSignInCommand = new RelayCommand((p) =>
                    {
                        if (!IsActive)
                        {
                            IsBusy = true;
                            SendRequest(CPMRequestFactory.Get("SetCpService", ServiceID), ActionPriority.Normal);
                        }
                        WirelessAudio.Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke((Delegate)new Action(() =>
                        {
                            new ServiceDialogWindow() { DataContext = this, Title = ServiceName }.ShowDialog();
                        }));
                    }));
            }
        }

        public override ICommand ActivateCommand
        {
            get { return _activateCommand ?? (_activateCommand = new RelayCommand(e => Activate())); }
        }

        private ICommand _loginCommand;
        public ICommand LoginCommand
        {
            get
            {
                return _loginCommand ??
                    (_loginCommand = new RelayCommand((p) =>
                    {
                        _userPassword = (string)p;
                        IsBusy = true;
                        SendRequest(CPMRequestFactory.Get("SetSignIn", new object[] { System.Security.SecurityElement.Escape(_userName), _userPassword == string.Empty ? "p" : System.Security.SecurityElement.Escape(_userPassword) }), ActionPriority.Normal);
                    }, (e) =>
                    {
                        return IsActive && !IsSignIn && !string.IsNullOrEmpty(UserName) && UserName.Contains('@') && UserName.Contains('.');
                    }
                    ));
            }
        }

        /// <summary>
        /// Sends SetSignIn built by RequestFactoryiHeartRadio from the raw, unescaped name and
        /// password.
        /// </summary>
        private void LoginExecute()
        {
            SendRequest(RequestFactoryiHeartRadio.SetSignIn(_userName, _userPassword), ActionPriority.Normal);
            IsBusy = true;
        }

        /// <summary>
        /// Asks for confirmation first; the sign-out request is sent only from the Yes callback.
        /// </summary>
        private void LogoutExecute()
        {
            string message = string.Format(Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.SignOut, message),
                                                       EPopUpActions.Yes | EPopUpActions.No, () =>
                                                       {
                                                           SendRequest(RequestFactoryiHeartRadio.SetSignOut(), ActionPriority.Normal);
                                                           IsBusy = true;
                                                       }, null);
        }

        private string _userName = string.Empty;
        /// <summary>
        /// Assigning an equal value does nothing. A new non-empty name also refreshes
        /// Signout_Username.
        /// </summary>
        public string UserName
        {
            get {return _userName;}
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        Signout_Username = string.Format(Resources.Common.HTS_SID_MIX_ACCOUNT, value);
                    }

                    OnPropertyChanged("UserName");
                }
            }
        }

        private string _userPassword = string.Empty;

        private string _actiovationCode = ACTIVATION_CODE_EMPTY;
        /// <summary>
        /// The getter prepends the activation-code label and appends a newline, so the enable check
        /// in ContinueRegistrationCommand compares the raw field rather than this property.
        /// </summary>
        public string ActivationCode
        {
            get {return Resources.Common.Pandora_Register_ActivationCode + _actiovationCode + "\n"; }
            private set
            {
                _actiovationCode = value;
                OnPropertyChanged("ActivationCode");
            }
        }

        /// <summary>
        /// Resets the shown code before requesting a new one, so Continue stays disabled until
        /// RegisterDeviceResponse stores the new code.
        /// </summary>
        private void RegisterViewExecute()
        {
            ServiceState = iHeartRadioServiceState.Registration;
            ActivationCode = ACTIVATION_CODE_EMPTY;
            SendRequest(RequestFactoryiHeartRadio.RegisterDevice(), ActionPriority.Normal);
        }

        private ICommand _logoutCommand;
        /// <summary>
        /// Password box captured from command parameters. The sign-out and registration reply
        /// handlers clear it.
        /// </summary>
        private PasswordBox passBox;
        /// <summary>
        /// A non-null parameter replaces passBox; a parameter that is not a PasswordBox sets it to
        /// null through the as cast. Enabled only while signed in and active.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                if (_logoutCommand == null)
                    _logoutCommand = new RelayCommand((param) =>
                    {
                        if (param != null)
                            passBox = param as PasswordBox;
                        
                        string message = string.Format(Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
                        PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.SignOut, message),
                                                                   EPopUpActions.Yes | EPopUpActions.No, () =>
                                                                   {
                                                                       IsBusy = true;
                                                                       SendRequest(CPMRequestFactory.Get("SetSignOut", null), ActionPriority.Normal);
                                                                   }, null);
                    }, (e) => { return IsSignIn && IsActive; });
                return _logoutCommand;
            }
        }

        private ICommand _showRegisterViewCommand;
        /// <summary>
        /// Does nothing unless a parameter is passed; otherwise it stores the password box, shows
        /// the Registration view and requests a new code.
        /// </summary>
        public ICommand ShowRegisterViewCommand
        {
            get
            {
                if (_showRegisterViewCommand == null)
                    _showRegisterViewCommand = new RelayCommand((param) =>
                    {
                        if (param != null)
                        {
                            passBox = param as PasswordBox;
                            ServiceState = iHeartRadioServiceState.Registration;
                            ActivationCode = ACTIVATION_CODE_EMPTY;
                            SendRequest(RequestFactoryiHeartRadio.RegisterDevice(), ActionPriority.Normal);
                        }
                    });

                return _showRegisterViewCommand;
            }
        }

        /// <summary>
        /// Page size used by every list, search and browse request in this class.
        /// </summary>
        private int _itemsPerPage = 50;
        public int ItemsPerPage
        {
            get { return _itemsPerPage; }
        }


        private ObservableCollection<BaseMenuItem> _serviceItems;
        public ObservableCollection<BaseMenuItem> ServiceItems
        {
            get { return _serviceItems; }
        }

        private ICommand _continueRegistrationCommand;
        /// <summary>
        /// Enabled only after a registration code has arrived and while no request is pending.
        /// </summary>
        public ICommand ContinueRegistrationCommand
        {
            get
            {
                return _continueRegistrationCommand ??
                    (_continueRegistrationCommand = new RelayCommand(e => ContinueRegistrationExecute(), (p) => { return (this._actiovationCode != ACTIVATION_CODE_EMPTY) && (!this.IsBusy); }));
            }
        }

        private ICommand _cancelRegistrationCommand;
        public ICommand CancelRegistrationCommand
        {
            get { return _cancelRegistrationCommand ?? (_cancelRegistrationCommand = new RelayCommand(e => CancelRegistrationExecute())); }
        }

        private void ContinueRegistrationExecute()
        {
            IsBusy = true;
            SendRequest(RequestFactoryiHeartRadio.CheckRegistrationComplete(), ActionPriority.Normal);
        }

        /// <summary>
        /// Returns to the login view without contacting the speaker.
        /// </summary>
        private void CancelRegistrationExecute()
        {
            this.ServiceState = iHeartRadioServiceState.Login;
            IsBusy = false;
        }

        private ICommand _createNewStationCommand;
        public ICommand CreateNewStationCommand
        {
            get { return _createNewStationCommand ?? (_createNewStationCommand = new RelayCommand(e => CreateNewStationExecute(e))); }
        }

        /// <summary>
        /// Sends a search query for the current search text, first page, and ignores the command
        /// parameter. The QueryList reply is routed by RadioListResponse. Empty or null text sends
        /// nothing.
        /// </summary>
        private void CreateNewStationExecute(object p)
        {
            if (!string.IsNullOrEmpty(this._searchString))
            {
                IsBusy = true;
                SendRequest(RequestFactoryiHeartRadio.SearchQuery(this._searchString, 0, this._itemsPerPage), ActionPriority.Normal);
            }
        }

        private string _currentCategory = string.Empty;
        /// <summary>
        /// True only when _currentCategory equals "Search".
        /// </summary>
        public bool UseGroups
        {
            get
            {
                return this._currentCategory == "Search";
            }
        }

        private string _searchString = string.Empty;
        public string SearchString
        {
            get { return this._searchString; }
            set
            {
                this._searchString = value;
                this.OnPropertyChanged("SearchString");
            }
        }

        private ICommand _browseGenresCommand;
        public ICommand BrowseGenresCommand
        {
            get { return _browseGenresCommand ?? (_browseGenresCommand = new STARelayCommand(e => BrowseGenresExecute())); }
        }

        private ICommand _browseMainCommand;
        public ICommand BrowseMainCommand
        {
            get { return this._browseMainCommand ?? (this._browseMainCommand = new RelayCommand(e => this.BrowseMainExecute())); }
        }

        /// <summary>
        /// The GenreStations reply goes to GenreStationsResponse, which needs CurrentServiceItem to
        /// be set.
        /// </summary>
        private void BrowseGenresExecute()
        {
            IsBusy = true;
            SendRequest(RequestFactoryiHeartRadio.GetGenreStations(), ActionPriority.Normal);
        }

        /// <summary>
        /// Runs BrowseMain through the synchronous dispatcher wrapper, so the ServiceItems
        /// collection is cleared there rather than on the calling thread.
        /// </summary>
        private void BrowseMainExecute()
        {
            Action action = (() => this.BrowseMain());
            WirelessAudio.Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke((Delegate)action);
        }

        /// <summary>
        /// Clears the search text and runs Activate again, so the service is reselected and the
        /// SelectCpService reply browses the main menu once more.
        /// </summary>
        private void BrowseClearExecute()
        {
            Action action = (() =>
            {
                this.SearchString = string.Empty;
                this.Activate();
            });
            WirelessAudio.Helpers.DispatcherWrapper.DispatcherWrapper.STASyncInvoke((Delegate)action);
        }

        /// <summary>
        /// The base setter stores the value that the getter reads from _isSignIn. Each assignment
        /// of true while active sends GetCpSubmenu again, even if the value was already true.
        /// </summary>
        public override bool IsSignIn
        {
            get
            {
                return this._isSignIn;
            }
            set
            {
                base.IsSignIn = value;
                if (this.IsActive && this._isSignIn)
                {
                    this.IsBusy = true;
                    SendRequest(CPMRequestFactory.Get("GetCpSubmenu", null), ActionPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Raises a change on every assignment. GetCurrentRadioList resets it to zero.
        /// </summary>
        public int LoadedItemsCount
        {
            get { return _loadedItemsCount; }
            set
            {
                _loadedItemsCount = value;
                OnPropertyChanged("LoadedItemsCount");
            }
        }

        public int TotalItemsCount
        {
            get { return _totalItemsCount; }
            set
            {
                _totalItemsCount = value;
                OnPropertyChanged("TotalItemsCount");
            }
        }

        /// <summary>
        /// Raises a change only when the value differs. It is reset after deletion and by
        /// GetCurrentRadioList.
        /// </summary>
        public bool AllItemsChecked
        {
            get { return _allItemsChecked; }
            set
            {
                if (_allItemsChecked != value)
                {
                    _allItemsChecked = value;
                    OnPropertyChanged("AllItemsChecked");
                }
            }
        }

        private ICommand _getCurrentListCommand;
        public ICommand GetCurrentListCommand
        {
            get { return _getCurrentListCommand ?? (_getCurrentListCommand = new STARelayCommand(e => GetCurrentRadioList(e))); }
        }

   

        /// <summary>
        /// Compared against the name carried by ServiceChanged in OnServiceChanged, and used as the
        /// service name and title.
        /// </summary>
        private const string SERVICE_NAME = "iHeartRadio";
        #endregion
        #region Private methods

        /// <summary>
        /// Acts only when the parameter is an iHeartRadioSortType. It then resets the loaded count
        /// and the select-all flag and sends no request.
        /// </summary>
        private void GetCurrentRadioList(object e)
        {
            if (e != null && e is iHeartRadioSortType)
            {
                LoadedItemsCount = 0;
                AllItemsChecked = false;
            }
        }

        private ICommand _deleteSelectedStationsCommand;
        public ICommand DeleteSelectedStationsCommand
        {
            get { return _deleteSelectedStationsCommand ?? (_deleteSelectedStationsCommand = new STARelayCommand(e => DeleteSelectedStationsExecute(), p => DeleteSelectedStationsCanExecute())); }
        }

        /// <summary>
        /// Always enabled; DeleteSelectedStationsExecute itself skips sending when nothing is
        /// selected.
        /// </summary>
        private bool DeleteSelectedStationsCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Collects ContentID of each selected item in the current menu item. For example, selected
        /// stations 12 and 40 produce a delete for [12, 40] followed at once by a request for the
        /// first list page, so the list reflects the deletion. With no current item or no selection
        /// nothing is sent, but AllItemsChecked is still reset.
        /// </summary>
        private void DeleteSelectedStationsExecute()
        {
            List<int> stationIDs = CurrentServiceItem == null ? new List<int>() : CurrentServiceItem.ListItems.Where(i => i.IsSelected).Select(i => i.ContentID).ToList();
            int stationCount = stationIDs.Count;
            if (stationCount > 0)
            {
                IsBusy = true;
                SendRequest(RequestFactoryiHeartRadio.SetDeleteStations(stationIDs.ToArray()), ActionPriority.Normal);
                SendRequest(RequestFactoryiHeartRadio.GetCurrentRadioList(0, this._itemsPerPage), ActionPriority.Normal);
            }
            AllItemsChecked = false;
        }

        #endregion
    }
}
