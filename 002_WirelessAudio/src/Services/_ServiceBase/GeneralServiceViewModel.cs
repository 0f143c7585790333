/*
 * Holds the sign-in, activation and menu logic shared by the streaming-source view models. A
 * derived constructor sets the link and name fields and then calls Init, which creates the menu
 * collection, maps reply keys such as SignInStatus and SubMenu to handlers, and subscribes to the
 * communicator's ServiceChanged event. Commands build XML requests with CPMRequestFactory, set
 * IsBusy and send them through SendRequest. The speaker's XML replies come back to the registered
 * handlers, which update IsSignIn, IsActive and Username and clear IsBusy. A sign-in makes the
 * IsSignIn setter request the submenu, whose reply fills ServiceItems through the overridable
 * addServiceItem; later list replies go to the menu item with the matching name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Views.UserControls.WebBrowserWindow;

namespace WirelessAudio.Services._ServiceBase
{
    public abstract class GeneralServiceViewModel : ServiceBaseViewModel
    {
        /// <summary>
        /// Modal sign-in dialog opened by ServiceSignInCommand; signInResponse closes it and sets
        /// it back to null once sign-in succeeds.
        /// </summary>
        protected ServiceDialogWindow _serviceDialogWindow;
        /// <summary>
        /// Static, so one flag is shared by every source view model; subMenuResponse sets it and
        /// the IsSignIn setter clears it before requesting a new submenu.
        /// </summary>
        private static bool isSubMenuResponseCalled;
        /// <summary>
        /// Browser window opened by RegisterDeviceResponse; it is closed when a DeviceInfo reply
        /// arrives with an empty registration URL.
        /// </summary>
        private WebBrowserWnd _webDialogWindow;
        private ObservableCollection<BaseMenuItem> _serviceItems;
        protected ICommand _signInMilkCommand;
        protected ICommand _signInCommand;
        protected ICommand _joinCommand;
        protected ICommand _resetpwdCommand;
        /// <summary>
        /// Password box passed to SignOutCommand and kept so that signOutResponse can clear its
        /// bound password once sign-out succeeds.
        /// </summary>
        private PasswordBox _passBox;
        protected ICommand _signOutCommand;
        /// <summary>
        /// Link opened by JoinCommand; each derived constructor sets it before calling Init.
        /// </summary>
        protected string _url = string.Empty;
        private string _registrationurl = string.Empty;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _signout_username = string.Empty;

        public GeneralServiceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator, serviceId, isDefault)
        {
        }

        /// <summary>
        /// Must run at the end of the derived constructor and before ServiceItems is used, because
        /// the collection is created here. Each handler is keyed by the reply name that the
        /// communicator dispatches on, and RadioList and QueryList share one handler.
        /// </summary>
        protected virtual void Init()
        {
            _serviceItems = new ObservableCollection<BaseMenuItem>();
            RegisterCallBack("SignInStatus", new XSTARelayCommand(signInResponse, null));
            RegisterCallBack("SignOutStatus", new XSTARelayCommand(signOutResponse, null));
            RegisterCallBack("SelectCpService", new XRelayCommand(selectCPServiceResponse, null));
            RegisterCallBack("SubMenu", new XSTARelayCommand(subMenuResponse, null));
            RegisterCallBack("DeviceInfo", new RelayCommand(RegisterDeviceResponse));
            RegisterCallBack("RadioList", new XSTARelayCommand(radioListResponse, null));
            RegisterCallBack("QueryList", new XSTARelayCommand(radioListResponse, null));
            RegisterCallBack("Equalizer", new XSTARelayCommand(OnEqualizerResponse));
            RegisterCallBack("FavoriteRemoved", new XSTARelayCommand(OnFavoriteRemovedResponse));
            RegisterCallBack("FavoriteAdded", new XSTARelayCommand(OnFavoriteAddedResponse));
            // Every instance subscribes, so each source view model hears about a service change
            // and sets its own IsActive.
            communicator.ServiceChanged += activateResponse;
        }

        /// <summary>
        /// Detaches from ServiceChanged so the communicator's event stops reaching this instance,
        /// and removes the reply handlers named below.
        /// </summary>
        public virtual void Dispose()
        {
            UnRegisterCallBack("SignInStatus");
            UnRegisterCallBack("SignOutStatus");
            UnRegisterCallBack("SelectCpService");
            UnRegisterCallBack("SubMenu");
            UnRegisterCallBack("RadioList");
            UnRegisterCallBack("QueryList");
            communicator.ServiceChanged -= activateResponse;
        }

        /// <summary>
        /// Every set runs one action through DispatcherWrapper.STASyncInvoke. The action stores the
        /// value, empties the menu and, for the active signed-in source, asks the speaker for a new
        /// submenu.
        /// </summary>
        public override bool IsSignIn
        {
            get { return _isSignIn; }
            set
            {
                Action action = () =>
                {
                    base.IsSignIn = value;
                    // The menu is emptied on any sign-in change, in either direction; errors from
                    // Clear are swallowed so they do not stop the reload below.
                    if (_serviceItems.Count > 0)
                    {
                        try
                        {
                            ServiceItems.Clear();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // The SubMenu handler is registered again because subMenuResponse removes its
                    // own handler after filling the list. IsBusy stays set until the GetCpSubmenu
                    // reply clears it.
                    if (IsActive && _isSignIn)
                    {
                        // Resets the shared flag that subMenuResponse sets before the new request
                        // goes out.
                        if (isSubMenuResponseCalled)
                        {
                            isSubMenuResponseCalled = false;
                        }
                        IsBusy = true;
                        RegisterCallBack("SubMenu", new XSTARelayCommand(subMenuResponse, null));
                        SendRequest(CPMRequestFactory.Get("GetCpSubmenu", null), ActionPriority.Normal, false);
                    }
                };
                DispatcherWrapper.STASyncInvoke(action);
            }
        }

        public string Registrationurl
        {
            get { return _registrationurl; }
            set
            {
                _registrationurl = value;
                OnPropertyChanged("Registrationurl");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                // A non-empty name is formatted into the sign-out account text with
                // Common.HTS_SID_MIX_ACCOUNT; an empty name leaves Signout_Username at its
                // previous value.
                if (!string.IsNullOrEmpty(value))
                {
                    Signout_Username = string.Format(Common.HTS_SID_MIX_ACCOUNT, value);
                }
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Null until Init runs. subMenuResponse fills it through addServiceItem, and it is emptied
        /// on sign-in changes and on sign-out.
        /// </summary>
        public ObservableCollection<BaseMenuItem> ServiceItems
        {
            get { return _serviceItems; }
        }

        /// <summary>
        /// Created once and cached. If this source is not active, SetCpService is sent first. The
        /// dialog is then shown modally over a transparent overlay, and the overlay is closed only
        /// after ShowDialog returns.
        /// </summary>
        public override ICommand ServiceSignInCommand
        {
            get
            {
                return _serviceSignInCommand ?? (_serviceSignInCommand = new RelayCommand(p =>
                {
                    if (!IsActive)
                    {
                        IsBusy = true;
                        SendRequest(CPMRequestFactory.Get("SetCpService", ServiceID), ActionPriority.Normal, false);
                    }
                    _serviceDialogWindow = new ServiceDialogWindow { DataContext = this, Title = ServiceTitle };
                    PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                    _serviceDialogWindow.ShowDialog();
                    PopUpFactory.TransparentWindowClose();
                }));
            }
        }

        /// <summary>
        /// Sends SetCpService for this ServiceID; selectCPServiceResponse handles the reply and
        /// clears IsBusy.
        /// </summary>
        public override ICommand ActivateCommand
        {
            get
            {
                return _activateCommand ?? (_activateCommand = new RelayCommand(p =>
                {
                    IsBusy = true;
                    SendRequest(CPMRequestFactory.Get("SetCpService", ServiceID), ActionPriority.Normal, false);
                }));
            }
        }

        /// <summary>
        /// Enabled only while signed out and active. It sends the device-registration request and
        /// registers the SubMenu handler again so that a later submenu reply is handled.
        /// </summary>
        public virtual ICommand SignInMilkCommand
        {
            get
            {
                return _signInMilkCommand ?? (_signInMilkCommand = new RelayCommand(p =>
                {
                    SendRequest(CPMRequestFactory.Get("RegisterDeviceMilk", null), ActionPriority.Normal, false);
                    RegisterCallBack("SubMenu", new XSTARelayCommand(subMenuResponse, null));
                }, e => !IsSignIn && IsActive));
            }
        }

        /// <summary>
        /// Enabled only while signed out, active and with a non-empty Username. The command
        /// parameter is cast directly to string, so it must be the password text.
        /// </summary>
        public virtual ICommand SignInCommand
        {
            get
            {
                return _signInCommand ?? (_signInCommand = new RelayCommand(p =>
                {
                    string password = (string)p;
                    IsBusy = true;
                    // For ServiceID 17 the SetSignIn request is cut right after its first closing
                    // name tag, and everything after it is dropped. For example, if the tag starts
                    // at index 30, the first 37 characters are kept.
                    if (ServiceID == 17)
                    {
                        string request = CPMRequestFactory.Get("SetSignIn", null);
                        string nameEnd = "</name>";
                        int index = request.IndexOf(nameEnd);
                        request = request.Substring(0, index + nameEnd.Length);
                        SendRequest(request, ActionPriority.Normal, false);
                    }
                    else
                    {
                        // The username and password are XML-escaped because they are placed inside
                        // an XML request; an empty password is sent as the literal "p".
                        SendRequest(CPMRequestFactory.Get("SetSignIn", System.Security.SecurityElement.Escape(_username), password == string.Empty ? "p" : System.Security.SecurityElement.Escape(password)), ActionPriority.Normal, false);
                    }
                    // Registered after sending, so the submenu reply that follows sign-in is
                    // handled even if an earlier reply had removed the handler.
                    RegisterCallBack("SubMenu", new XSTARelayCommand(subMenuResponse, null));
                }, e => !IsSignIn && IsActive && Username != string.Empty));
            }
        }

        /// <summary>
        /// Opens _url with Process.Start, which hands the link to the system's default handler. Any
        /// failure is shown as a notice popup instead of propagating.
        /// </summary>
        public virtual ICommand JoinCommand
        {
            get
            {
                return _joinCommand ?? (_joinCommand = new RelayCommand(p =>
                {
                    try
                    {
                        System.Diagnostics.Process.Start(_url);
                    }
                    catch (Exception ex)
                    {
                        PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, ex.Message), EPopUpActions.Cancel);
                    }
                }));
            }
        }

        /// <summary>
        /// Opens a fixed password-reset link the same way as JoinCommand and shows any failure in a
        /// notice popup.
        /// </summary>
        public virtual ICommand ResetpwdCommand
        {
            get
            {
                return _resetpwdCommand ?? (_resetpwdCommand = new RelayCommand(p =>
                {
                    try
                    {
                        System.Diagnostics.Process.Start("https://xw.7digital.com/resetpasswordsendemail");
                    }
                    catch (Exception ex)
                    {
                        PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, ex.Message), EPopUpActions.Cancel);
                    }
                }));
            }
        }

        /// <summary>
        /// Enabled only while signed in and active. A non-null parameter is kept as the password
        /// box; a null parameter keeps the previous one. SetSignOut is sent only after the user
        /// confirms the question dialog.
        /// </summary>
        public virtual ICommand SignOutCommand
        {
            get
            {
                return _signOutCommand ?? (_signOutCommand = new RelayCommand(param =>
                {
                    if (param != null)
                    {
                        _passBox = param as PasswordBox;
                    }
                    string question = string.Format(Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
                    PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.SignOut, question), EPopUpActions.Yes | EPopUpActions.No, () =>
                    {
                        IsBusy = true;
                        SendRequest(CPMRequestFactory.Get("SetSignOut", null), ActionPriority.Normal, false);
                        // For the source named here, every file in the current user's Cookies
                        // folder is deleted one at a time. A file that cannot be deleted shows its
                        // error in a message box, and the loop continues with the next file.
                        if (_serviceName.Equals("Milk Music"))
                        {
                            string[] cookieFiles = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Cookies));
                            foreach (string cookieFile in cookieFiles)
                            {
                                try
                                {
                                    File.Delete(cookieFile);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show(ex.Message);
                                }
                            }
                        }
                    }, null);
                }, e => IsSignIn && IsActive));
            }
        }

        /// <summary>
        /// ServiceChanged handler: the view model whose _serviceName equals the announced name
        /// becomes active, and every other subscriber becomes inactive.
        /// </summary>
        private void activateResponse(string p)
        {
            IsActive = _serviceName == p;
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

        /// <summary>
        /// Handles SignInStatus, where signinstatus "1" means signed in. A reply for the service
        /// name checked below is always treated as signed in and brings the sign-in dialog to the
        /// front. IsBusy is cleared even for a null reply.
        /// </summary>
        private void signInResponse(XElement root)
        {
            if (root != null)
            {
                IsSignIn = _isSignIn = XmlServiceHelper.GetElementValue(root, "signinstatus") == "1";
                if (XmlServiceHelper.GetElementValue(root, "cpname") == "Milk Music")
                {
                    IsSignIn = true;
                    _isSignIn = true;
                    if (_serviceDialogWindow != null)
                    {
                        _serviceDialogWindow.Activate();
                    }
                }
                // After a successful sign-in while the dialog is active, the source is marked
                // temporarily active and the dialog is closed and released. This lets
                // ServiceSignInCommand's ShowDialog return and remove the overlay.
                if (_isSignIn && _serviceDialogWindow != null && _serviceDialogWindow.IsActive)
                {
                    IsTemporaryActive = true;
                    _serviceDialogWindow.Close();
                    _serviceDialogWindow = null;
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Handles SignOutStatus: signoutstatus "1" means signed out, and any other value leaves
        /// the state signed in. On sign-out the menu is emptied. For every source except the one
        /// named below, the stored username, password and kept password box are cleared as well.
        /// </summary>
        private void signOutResponse(XElement root)
        {
            if (root != null)
            {
                IsSignIn = _isSignIn = !(XmlServiceHelper.GetElementValue(root, "signoutstatus") == "1");
                if (XmlServiceHelper.GetElementValue(root, "cpname") == "Milk Music")
                {
                    if (!IsSignIn)
                    {
                        ServiceItems.Clear();
                    }
                }
                else if (!IsSignIn)
                {
                    ServiceItems.Clear();
                    Username = string.Empty;
                    Password = string.Empty;
                    if (_passBox != null)
                    {
                        // The local value of the attached BoundPassword property is removed before
                        // it is set to an empty string again.
                        _passBox.ClearValue(PasswordHelper.BoundPassword);
                        PasswordHelper.SetBoundPassword(_passBox, string.Empty);
                    }
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Handles DeviceInfo. An empty registrationurl means the sign-in state is read from the
        /// reply and any open web dialog is closed on the UI dispatcher. For the source named
        /// below, a reply that still leaves it signed out opens the web dialog modally.
        /// </summary>
        private void RegisterDeviceResponse(object p)
        {
            XElement root = p as XElement;
            if (root != null)
            {
                string cpName = XmlServiceHelper.GetElementValue(root, "cpname");
                _registrationurl = XmlServiceHelper.GetElementValue(root, "registrationurl");
                if (_registrationurl == string.Empty)
                {
                    IsSignIn = XmlServiceHelper.GetElementValue(root, "signinstatus") == "1";
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (_webDialogWindow != null)
                        {
                            _webDialogWindow.Close();
                        }
                    }));
                }
                if (cpName.Equals("Milk Music") && !IsSignIn)
                {
                    Action showWebDialog = () =>
                    {
                        _webDialogWindow = new WebBrowserWnd { Title = "Milk Sigin", DataContext = this };
                        _webDialogWindow.ShowDialog();
                    };
                    // ShowDialog blocks inside this STASyncInvoke call until the window is closed.
                    DispatcherWrapper.STASyncInvoke(showWebDialog);
                }
            }
        }

        /// <summary>
        /// Handles the SelectCpService reply sent after SetCpService. It reads the sign-in state
        /// and username, marks this source active and clears IsBusy. Setting Username also
        /// refreshes Signout_Username when the name is non-empty.
        /// </summary>
        protected virtual void selectCPServiceResponse(XElement root)
        {
            if (root != null)
            {
                IsSignIn = XmlServiceHelper.GetElementValue(root, "signinstatus") == "1";
                Username = XmlServiceHelper.GetElementValue(root, "username");
                IsActive = true;
                string cpName = XmlServiceHelper.GetElementValue(root, "cpname");
                // For the source named here, selecting the service immediately sends a SetSignIn
                // request cut after its closing name tag, the same trimming used for ServiceID 17.
                if (cpName.Equals("Milk Music"))
                {
                    string request = CPMRequestFactory.Get("SetSignIn", null);
                    string nameEnd = "</name>";
                    int index = request.IndexOf(nameEnd);
                    request = request.Substring(0, index + nameEnd.Length);
                    SendRequest(request, ActionPriority.Normal, false);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Fills the menu only while it is empty, so a repeated SubMenu reply cannot add duplicate
        /// items. The handler then unregisters itself, and the IsSignIn setter or a sign-in command
        /// must register it again before the next menu load.
        /// </summary>
        public void subMenuResponse(XElement root)
        {
            if (root != null && _serviceItems.Count == 0)
            {
                isSubMenuResponseCalled = true;
                UnRegisterCallBack("SubMenu");
                IEnumerable<XElement> items = from el in root.Descendants("submenuitem") select el;
                foreach (XElement item in items)
                {
                    // Each submenuitem needs an id attribute, because First throws when it is
                    // missing. The name comes from the trimmed text attribute or, if there is
                    // none, from the submenuitem_localized child, which can yield null.
                    int id = Convert.ToInt32(item.Attributes("id").First().Value);
                    IEnumerable<XAttribute> textAttributes = item.Attributes("text");
                    string name = textAttributes.Count() > 0
                        ? textAttributes.First().Value.Trim()
                        : (string)item.Element("submenuitem_localized");
                    addServiceItem(id, name);
                }
                try
                {
                    // selected_id is used as a position in ServiceItems, not matched against item
                    // ids; with three items added, selected_id 2 picks the third. Entries skipped
                    // by addServiceItem are not counted. A missing or out-of-range value is
                    // swallowed and leaves CurrentServiceItem unchanged.
                    CurrentServiceItem = _serviceItems[Convert.ToInt32(XmlServiceHelper.GetElementAttrValue(root, "submenu", "selected_id"))];
                }
                catch (Exception)
                {
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// The default mapping adds a plain BaseMenuItem for every entry; derived classes override
        /// it to pick item types by name or to skip entries.
        /// </summary>
        protected virtual void addServiceItem(int id, string name)
        {
            ServiceItems.Add(new BaseMenuItem(this, id, name));
        }

        /// <summary>
        /// Handles RadioList and QueryList. The trimmed root element text is matched against
        /// ItemName, and only the first matching menu item processes the reply. With no match the
        /// reply is dropped, and IsBusy is cleared either way.
        /// </summary>
        private void radioListResponse(XElement root)
        {
            if (root != null)
            {
                string rootCat = XmlServiceHelper.GetElementValue(root, "root").Trim();
                BaseMenuItem menuItem = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
                if (menuItem != null)
                {
                    menuItem.ProcessListResponce(root);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// A reply counts as positive only when its response element has a result attribute equal
        /// to "ok".
        /// </summary>
        private bool IsPositiveResponse(XElement root)
        {
            return XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
        }

        /// <summary>
        /// A failure shows the response's errmessage and a success shows a confirmation. IsBusy
        /// ends false on both paths, and a parameter that is not XML is ignored without changing
        /// it.
        /// </summary>
        private void OnEqualizerResponse(object parameter)
        {
            XElement root = parameter as XElement;
            if (root != null)
            {
                if (!IsPositiveResponse(root))
                {
                    IsBusy = false;
                    string errorMessage = XmlServiceHelper.GetElementValue(root.Element("response"), "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, "Equalizer Failed. Error message: \n\n" + errorMessage), EPopUpActions.Cancel, null);
                    return;
                }
                IsBusy = true;
                PopUpFactory.CreateMessagePopUp(new PopUpModel("SUCCESS", "Equalizer Success.\n\n"), EPopUpActions.Cancel, null);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the saved-preset notice only for an ok reply; a reply that is not ok, or not XML,
        /// is ignored without any message.
        /// </summary>
        private void OnFavoriteAddedResponse(object e)
        {
            XElement root = e as XElement;
            if (root == null || XmlServiceHelper.GetElementAttrValue(root, "response", "result") != "ok")
            {
                return;
            }
            PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, Common.SavePresetStation_Content), EPopUpActions.Cancel, null);
        }

        /// <summary>
        /// Follows the same pattern as OnFavoriteAddedResponse but shows the removed-from-favorites
        /// notice.
        /// </summary>
        private void OnFavoriteRemovedResponse(object e)
        {
            XElement root = e as XElement;
            if (root == null || XmlServiceHelper.GetElementAttrValue(root, "response", "result") != "ok")
            {
                return;
            }
            PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, Common.COM_TV_SID_REMOVED_FROM_FAVORITES), EPopUpActions.Cancel, null);
        }
    }
}
