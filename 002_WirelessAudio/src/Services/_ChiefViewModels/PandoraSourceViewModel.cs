/*
 * View model for one streaming radio service on a wireless speaker: it sends XML requests through
 * the speaker communicator and turns the XML responses into item models in Items that the views
 * bind to. Activate or ServiceSignInCommand selects the service on the speaker. The
 * SelectCpService response then reports sign-in status and, while browsing, starts either the
 * station list or the genre view, chosen by the static isStations flag that CurrentServiceItem
 * sets. List responses pass through CreateCategory, which rebuilds the header and tracks
 * _currentCategory, and then ParseRadioList, which appends pages and keeps LoadedItemsCount as the
 * next start index. ServiceState moves between Login, Registration and ShowContent as sign-in,
 * device registration and browse responses arrive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Pandora.Models;
using WirelessAudio.Services.Pandora.ViewModels;
using WirelessAudio.ViewModels;
using System.Windows.Controls;
namespace WirelessAudio.Services._ChiefViewModels
{
	public class PandoraSourceViewModel : ServiceBaseViewModel
	{
        /// <summary>
        /// Static, so it is shared by every instance of this view model. SelectCpService sets it
        /// true after the first signed-in browse, and nothing here resets it.
        /// </summary>
        private static bool isServiceAdded = false;
        /// <summary>
        /// Static and shared across instances. CurrentServiceItem sets it, and SelectCpService
        /// reads it to choose between BrowseMain (true) and the genre view (false).
        /// </summary>
        private static bool isStations = true;
        /// <summary>
        /// Overwritten with the title of each station removed in DeleteSelectedStationsExecute, so
        /// after a multi-delete it holds the last selected station in Items order.
        /// </summary>
        public static string StationName = string.Empty;
        private string _userName = string.Empty;
        /// <summary>
        /// Set true when the stations menu item is chosen. It is set false for the create-station
        /// item, for a root category response matching the service name, and when navigating back
        /// from a category list.
        /// </summary>
        public bool IsNotStations
        {
            get
            {
                return _isnotStations;
            }
            set
            {
                _isnotStations = value;
                OnPropertyChanged("IsNotStations");
            }
        }
        private string _userPassword = string.Empty;
        private string _currentCategory = string.Empty;
        private string _signout_username = string.Empty;

        private bool _isnotStations;
        private bool _isBrowsingService;
        private bool _isAllSelected;
        private RelayCommand _checkAllCommand;
        private bool _isBookmarked;
        private RelayCommand _checkOneCommand;
        private ObservableCollection<BaseMenuItem> _serviceItems;
        private BaseMenuItem _currentServiceItem;
        private PandoraMainItemModel _selectedItem;
        private ObservableCollection<PandoraBaseItem> _items = new ObservableCollection<PandoraBaseItem>();
        /// <summary>
        /// Starts at Login. The Initialize call in the constructor sets it again, which raises no
        /// change notification because the value is the same.
        /// </summary>
        private PandoraServiceState _serviceState = PandoraServiceState.Login;
        private int _loadedItemsCount;
        /// <summary>
        /// Holds the raw activation code. The ActivationCode getter wraps it with a label. It
        /// starts as the same placeholder as ACTIVATION_CODE_EMPTY.
        /// </summary>
        private string _actiovationCode = " . . .";
        private int _totalItemsCount;
        /// <summary>
        /// Page size for every list, search and browse request. It is only read, through
        /// ItemsPerPage.
        /// </summary>
        private int _itemsPerPage = 15;
        private const string ACTIVATION_CODE_EMPTY = " . . .";
        private const string SERVICE_NAME = "Pandora";
        private bool _allItemsChecked;
        private bool _isSearching;
        private string _searchString = string.Empty;
        /// <summary>
        /// Switched between the type-in text and the create-station text whenever IsSearching is
        /// set.
        /// </summary>
        private string _searchWatermark = Resources.Common.Pandora_CreateNewStation;
        private string _itemsCategory = string.Empty;
        /// <summary>
        /// Fills the base class's name, title and icon fields before Initialize registers the
        /// response handlers, so every handler is in place before any request is sent.
        /// </summary>
        public PandoraSourceViewModel(ISpeakerCommunicator communicator, int serviceID, bool isDefault = false)
          : base(communicator, serviceID, isDefault)
        {
            _serviceName = SERVICE_NAME;
            _serviceTitle = Resources.Common.Title_Pandora;
            _serviceIcon = "/Resources/Images/icon_s_service_pandora.png";
            Initialize();
        }
        //Initialize the Radio state
        private void Initialize()
        {
            ServiceState = PandoraServiceState.Login;
            communicator.ServiceChanged += OnServiceChanged;

            _serviceItems = new ObservableCollection<BaseMenuItem>();

            RegisterCallBack("SignInStatus", new RelayCommand(SignInResponse));
            RegisterCallBack("SignOutStatus", new XSTARelayCommand(SignOutResponse, null));
            RegisterCallBack("SelectCpService", new RelayCommand(SelectCpService));
            RegisterCallBack("RegisterStatus", new RelayCommand(RegisterStatusResponse));
            RegisterCallBack("RadioList", new STARelayCommand(RadioListResponse));
            RegisterCallBack("DeviceInfo", new RelayCommand(RegisterDeviceResponse));
            RegisterCallBack("GenreStations", new STARelayCommand(GenreStationsResponse));
            RegisterCallBack("QueryList", new STARelayCommand(CategoryListResponse));
            RegisterCallBack("CreateStationStatus", new STARelayCommand(CreateStationStatusResponse));
            RegisterCallBack("BookmarkSong", new RelayCommand(OnBookMarkSongResponse));
            // DeleteStationStatus is registered on the communicator directly rather than through
            // RegisterCallBack like the other handlers.
            communicator.Register("DeleteStationStatus", new STARelayCommand(OnDeleteStationStatusResponse));
            // Ids 0 and 1 add the Stations and Create Station menu items. The loop never reaches
            // id 2 or the default case.
            for (byte i = 0; i < 2; i++)
                addServiceItem(i);

        }

        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set { _isAllSelected = value; OnPropertyChanged("IsAllSelected"); }
        }

        public RelayCommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null)
                {
                    _checkAllCommand = new RelayCommand(OnCheckAll);
                }
                return _checkAllCommand;
            }
            set
            {
                _checkAllCommand = value;
            }
        }
        /// <summary>
        /// The parameter must be a boxed bool; the unboxing cast throws on null or any other type.
        /// Only station items (PandoraMainItemModel) are changed. Category, header and song items
        /// keep their state.
        /// </summary>
        private void OnCheckAll(object param)
        {
            bool isChecked = (bool)param;
            if (isChecked)
            {
                int itemsCount = Items.Count();

                for (int i = 0; i < itemsCount; i++)
                {
                    if (Items[i] is PandoraMainItemModel)
                        (Items[i] as PandoraMainItemModel).IsSelected = true;
                }

                // Raised on this view model, not on the items, so only bindings to an IsSelected
                // path on this object are refreshed.
                OnPropertyChanged("IsSelected");
            }
            else if (isChecked == false)
            {
                int itemsCount = Items.Count();

                for (int i = 0; i < itemsCount; i++)
                {
                    if (Items[i] is PandoraMainItemModel)
                        (Items[i] as PandoraMainItemModel).IsSelected = false;
                }

                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsBookmarked
        {
            get { return _isBookmarked; }
            set { _isBookmarked = value; OnPropertyChanged("IsBookmarked"); }
        }


        public RelayCommand CheckOneCommand
        {
            get
            {
                if (_checkOneCommand == null)
                {
                    _checkOneCommand = new RelayCommand(OnCheckOne);
                }
                return _checkOneCommand;
            }
            set
            {
                _checkOneCommand = value;
            }
        }
        /// <summary>
        /// Recomputes IsAllSelected from the station items after one checkbox changes. For example,
        /// with three stations and two selected, both All checks fail and the Any check sets it
        /// false. With no station items, All is vacuously true, so IsAllSelected becomes true.
        /// </summary>
        private void OnCheckOne(object param)
        {

            if (Items.OfType<PandoraMainItemModel>().All(x => x.IsSelected))
            {
                IsAllSelected = true;
            }
            else if (Items.OfType<PandoraMainItemModel>().All(x => x.IsSelected == false))
            {
                IsAllSelected = false;
            }
            else if (Items.OfType<PandoraMainItemModel>().Any(x => x.IsSelected == false))
            {
                IsAllSelected = false;
            }
        }

        public ObservableCollection<BaseMenuItem> ServiceItems
        {
            get { return _serviceItems; }
        }

        /// <summary>
        /// Maps a menu id to its menu item type. Only ids 0 and 1 produce the two items used in
        /// this class.
        /// </summary>
        protected void addServiceItem(int id)
        {
            switch (id)
            {
                case 0:
                    ServiceItems.Add(new PandoraPlaylistMenuItem(this, id, "Stations"));
                    break;
                case 1:
                    ServiceItems.Add(new PandoraBGPlaylistMenuItem(this, id, "Create Station"));
                    break;
                case 2:
                    break;
                default:
                    ServiceItems.Add(new PlaylistMenuItem(this, id, "Test"));
                    break;
            }
        }

        /// <summary>
        /// Switching menu items updates isStations before calling Activate. The SelectCpService
        /// response that follows then reads the new flag and opens the matching view.
        /// </summary>
        public BaseMenuItem CurrentServiceItem
        {
            get { return _currentServiceItem; }
            set
            {
                if (_currentServiceItem != value)
                {
                    if (value is PandoraBGPlaylistMenuItem)
                    {
                        isStations = false;
                        IsNotStations = false;
                    }
                    else if (value is PandoraPlaylistMenuItem)
                    {
                        isStations = true;
                        IsNotStations = true;
                    }

                    // The first assignment, when no item was set yet, does not send SetCpService;
                    // only later switches re-select the service.
                    if (_currentServiceItem != null)
                        Activate();

                    _currentServiceItem = value;
                    OnPropertyChanged("CurrentServiceItem");
                }

            }
        }

        /// <summary>
        /// Handles the sign-in reply. On success, signinstatus "1" marks the user as signed in, and
        /// if Activate has started browsing, the station list is requested. On failure, IsBusy is
        /// cleared either way, and only the listed error codes show a popup.
        /// </summary>
        private void SignInResponse(object p)
        {
            var root = p as XElement;

            if (root != null)
            {
                if (IsPositiveResponse(root))
                {
                    IsBusy = false;
                    IsSignIn = XmlServiceHelper.GetElementValue(root, "signinstatus") == "1";
                    if (IsSignIn && _isBrowsingService)
                    {
                        BrowseMain();
                    }
                }
                else
                {
                    // The error code is read from the inner response element, not from the root.
                    string ErrorCode = XmlServiceHelper.GetElementValue(root.Element("response"), "errcode");
                    // Error message is displayed when the account has been deactivated
                    if (ErrorCode == "1002" || ErrorCode == "1003")
                    {
                        PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Pandora_Notice, "Sorry, this account is no longer active. Please contact Pandora listener support at pandora-support@pandora.com"), EPopUpActions.Ok);
                        ServiceState = PandoraServiceState.Login;

                    }
                    IsBusy = false;
                    return;
                }
            }
            else
            {
                IsBusy = false;
                return;
            }
        }

        /// <summary>
        /// A signoutstatus of "1" sets IsSignIn false. The user name, the stored password and the
        /// PasswordBox captured by LogoutCommand are then cleared, and the state returns to Login.
        /// </summary>
        private void SignOutResponse(XElement root)
        {
            if (root != null)
            {
                if (IsPositiveResponse(root))
                {
                    IsSignIn = XmlServiceHelper.GetElementValue(root, "signoutstatus") != "1";
                    if (!IsSignIn)
                    {
                        ServiceState = PandoraServiceState.Login;

                        UserName = string.Empty;
                        _userPassword = string.Empty;
                        PasswordHelper.SetBoundPassword(_passBox, string.Empty);
                    }
                }
            }
            IsBusy = false;
        }

        public string Signout_Username
        {
            get { return _signout_username; }
            set { _signout_username = value; OnPropertyChanged("Signout_Username"); }
        }


        /// <summary>
        /// Handles the reply to SetCpService sent by Activate or ServiceSignInCommand. The reply
        /// carries the sign-in status and user name. Browsing starts only when the user is signed
        /// in and _isBrowsingService is set; otherwise the state returns to Login. Error popups
        /// appear only when errmessage is non-empty and the code is one of those listed.
        /// </summary>
        private void SelectCpService(object p)
        {
            var root = p as XElement;
            if (root != null)
            {
                if (IsPositiveResponse(root))
                {
                    IsSignIn = XmlServiceHelper.GetElementValue(root, "signinstatus") == "1";
                    UserName = XmlServiceHelper.GetElementValue(root, "username");
                    if (IsSignIn && _isBrowsingService)
                    {
                        if (isStations)
                        {
                            BrowseMain();
                        }
                        else if (!isStations)
                        {
                            // The argument is ignored by BrowseGenresExecute; the command only
                            // clears Items and shows the genre entry item.
                            BrowseGenresCommand.Execute(string.Empty);
                        }
                        if (!isServiceAdded)
                        {
                            isServiceAdded = true;
                        }
                    }
                    else
                    {
                        // IsBusy is cleared here because no browse request follows to clear it
                        // later.
                        ServiceState = PandoraServiceState.Login;
                        IsBusy = false;
                    }
                }
                else
                {
                    IsBusy = false;
                    string error = XmlServiceHelper.GetElementValue(root, "errmessage");
                    string errorCode = XmlServiceHelper.GetElementValue(root, "errcode");
                    if (error != string.Empty)
                    {
                        if ((errorCode == "1038") || (errorCode == "1000") || (errorCode == "1001"))
                        {
                            PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", XmlServiceHelper.GetElementValue(root, "errmessage")), EPopUpActions.Ok);
                        }
                        if (errorCode == "1005")
                            PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", "Station limit has been reached. Please delete some stations in order to add more."), EPopUpActions.Ok);
                    }
                }
            }
        }





        /// <summary>
        /// Same handling as CategoryListResponse: the header is always rebuilt from the response's
        /// category before the list is parsed.
        /// </summary>
        private void GenreStationsResponse(object p)
        {
            var root = p as XElement;
            if (root != null && IsPositiveResponse(root))
            {
                CreateCategory(root);
                ParseRadioList(root);
            }
            IsBusy = false;
        }

        private void CategoryListResponse(object p)
        {
            var root = p as XElement;
            if (root != null && IsPositiveResponse(root))
            {
                CreateCategory(root);
                ParseRadioList(root);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Unlike the genre and query handlers, this rebuilds the header only when the category
        /// changes and is not "Search". For example, the first page of a new category differs from
        /// _currentCategory and gets a new header. A second page of the same category skips
        /// CreateCategory and is appended by ParseRadioList.
        /// </summary>
        private void RadioListResponse(object p)
        {

            var root = p as XElement;
            if (root != null && IsPositiveResponse(root))
            {
                string category = XmlServiceHelper.GetElementValue(root.Element("response"), "category");
                IsSearching = category == "Search";
                if (!string.IsNullOrEmpty(category) && category != _currentCategory && category != "Search")
                    CreateCategory(root);

                ParseRadioList(root);
            }
            else
            {
                IsBusy = false;
                var errorCode = XmlServiceHelper.GetElementValue(root, "errcode");
                // Error code "51" is dropped without a popup; IsBusy has already been cleared
                // above.
                if (errorCode == "51")
                    return;

                PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, Resources.Common.Pandora_Netwok_Error), EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// On success, stores the registration code for display and moves to the Registration
        /// state, where ContinueRegistrationCommand polls for completion.
        /// </summary>
        private void RegisterDeviceResponse(object p)
        {
            var root = p as XElement;

            if (root != null)
            {
                if (IsPositiveResponse(root))
                {
                    ActivationCode = XmlServiceHelper.GetElementValue(root.Element("response"), "registrationcode");
                    IsBusy = false;
                    ServiceState = PandoraServiceState.Registration;
                }
                else
                {
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, "Device Registration not Completed.Please contact Pandora"), EPopUpActions.Ok);
                }
            }
        }

        /// <summary>
        /// On success, IsBusy stays set while the first page of the station list is requested. Sort
        /// and save values of -1 apply no sort, and ParseRadioList clears IsBusy when the list
        /// arrives.
        /// </summary>
        private void CreateStationStatusResponse(object p)
        {
            var root = p as XElement;
            if (root != null)
            {
                var response = root.Element("response");
                if (!IsPositiveResponse(root))
                {
                    IsBusy = false;
                    var message = XmlServiceHelper.GetElementValue(response, "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, "Station was not added. Error message: \n\n" + message), EPopUpActions.Ok);
                }
                else
                {
                    IsBusy = true;
                    SendRequest(RequestsFactoryPandora.GetCurrentRadioList(0, _itemsPerPage, -1, -1), ActionPriority.Normal, true);
                }
            }
        }

        /// <summary>
        /// On success, the backing field is flipped directly, so no IsBookmarked change
        /// notification is raised. Both outcomes show a five-second toast.
        /// </summary>
        private void OnBookMarkSongResponse(object parameter)
        {
            var root = parameter as XElement;
            if (root != null)
            {
                var response = root.Element("response");
                if (!IsPositiveResponse(root))
                {
                    IsBusy = false;
                    var message = XmlServiceHelper.GetElementValue(response, "errmessage");
                    PopUpFactory.CreateToastMessagePopUp(new PopUpModel("ERROR", "Bookmarking not allowed"), EPopUpActions.Ok, null, 5000);
                }
                else
                {
                    IsBusy = true;

                    _isBookmarked = !_isBookmarked;
                    PopUpFactory.CreateToastMessagePopUp(new PopUpModel("SUCCESS", "Bookmark has been added."), EPopUpActions.Ok, null, 5000);

                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Completion is accepted only while ServiceState is Registration. It then stores the
        /// account name and calls Activate. The resulting SelectCpService reply leads into
        /// browsing.
        /// </summary>
        private void RegisterStatusResponse(object p)
        {
            var root = p as XElement;

            if (root != null)
            {
                var response = root.Element("response");
                if (IsPositiveResponse(root) && ServiceState == PandoraServiceState.Registration)
                {

                    UserName = XmlServiceHelper.GetElementValue(response, "username");
                    _userPassword = string.Empty;

                    Activate();
                }
                else
                {
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, Resources.Common.Pandora_Activation_Fail), EPopUpActions.Ok);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Builds one list item from a menulist child using its "type" attribute: "0" is a
        /// category, "2" a station and "5" a song. Any other type returns null and is skipped by
        /// ParseRadioList. Each call clears IsAllSelected, and each known type sets IsSearching, so
        /// the last item parsed decides the search mode.
        /// </summary>
        private PandoraBaseItem CreateItem(XElement menuItem)
        {
            IsAllSelected = false;
            string typeName = XmlServiceHelper.GetElementAttrValue(menuItem, "type");
            switch (typeName)
            {
                case "0": //category
                    {
                        #region Load attributes
                        string title = XmlServiceHelper.GetElementValue(menuItem, "title");
                        string contentId = XmlServiceHelper.GetElementValue(menuItem, "contentid");
                        #endregion
                        IsSearching = true;
                        var pandoraCategory = new PandoraCategoryItem(this, title, contentId);
                        return pandoraCategory;
                    }
                case "2": //station
                    {
                        #region Load attributes
                        string title = XmlServiceHelper.GetElementValue(menuItem, "title");
                        string thumbnail = XmlServiceHelper.GetElementValue(menuItem, "thumbnail");
                        string contentId = XmlServiceHelper.GetElementValue(menuItem, "contentid");
                        int shared = XmlServiceHelper.GetAttrIntValue(menuItem, "shared");
                        #endregion
                        IsSearching = false;

                        // A station titled "Shuffle" is left out of the list; ShuffleCommand
                        // separately sends SetPlaySelect(0).
                        if (title == "Shuffle")
                            return null;


                        var itemModel = new PandoraMainItemModel(title, thumbnail, shared, contentId, this, CheckOneCommand);


                        return itemModel;
                    }
                case "5": //songs
                    {
                        #region Load attributes
                        string title = XmlServiceHelper.GetElementValue(menuItem, "title");
                        string thumbnail = XmlServiceHelper.GetElementValue(menuItem, "thumbnail");
                        string contentId = XmlServiceHelper.GetElementValue(menuItem, "contentid");
                        string mediaId = XmlServiceHelper.GetElementValue(menuItem, "mediaid");
                        string cat = XmlServiceHelper.GetElementAttrValue(menuItem, "cat");
                        // A "track" category value is renamed to "song" before the item is built;
                        // other values pass through unchanged.
                        if (cat.Equals("track"))
                            cat = "song";
                        #endregion
                        IsSearching = true;

                        // Highlight takes the current search text, so song results can mark the
                        // matched text.
                        var itemModel = new PandoraCategorySubItem(title, thumbnail, contentId, mediaId, cat, this) { Highlight = _searchString };

                        return itemModel;
                    }
            }

            return null;
        }

        /// <summary>
        /// Switches to the content view and requests the first page, from index 0 with ItemsPerPage
        /// entries. The RadioList reply clears IsBusy.
        /// </summary>
        private void BrowseMain()
        {
            ServiceState = PandoraServiceState.ShowContent;
            IsBusy = true;
            SendRequest(RequestsFactoryPandora.BrowseMain(0, _itemsPerPage), ActionPriority.Normal, false);
        }

        /// <summary>
        /// Only a change to a service whose name equals this view model's name marks it active; any
        /// other name deactivates it.
        /// </summary>
        private void OnServiceChanged(string svcName)
        {
            IsActive = _serviceName == svcName;
        }

        /// <summary>
        /// A reply counts as successful only when the result attribute of its response element is
        /// exactly "ok".
        /// </summary>
        private bool IsPositiveResponse(XElement root)
        {
            string statusResult = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            return statusResult == "ok";
        }

        /// <summary>
        /// The main list is re-requested before the result is checked, so the view reloads from the
        /// speaker whether or not the delete succeeded.
        /// </summary>
        private void OnDeleteStationStatusResponse(object e)
        {
            XElement root = e as XElement;

            SendRequest(RequestsFactoryPandora.BrowseMain(0, _itemsPerPage), ActionPriority.Normal, false);
            if (root != null)
            {
                if (!IsPositiveResponse(root))
                {
                    var message = XmlServiceHelper.GetElementValue(root, "errmessage");
                    PopUpFactory.CreateMessagePopUp(new PopUpModel("Message", message), EPopUpActions.Ok);
                }
            }
        }
        /// <summary>
        /// Records the category that UseGroups and DeleteSelectedStationsCanExecute depend on. It
        /// then resets Items and LoadedItemsCount, so paging starts over. A header item is added
        /// unless the category is empty or equals the service name. For example, a non-root "Browse
        /// Genre Stations" sets ItemsCategory and adds a header with isBrowseGenres true.
        /// </summary>
        private void CreateCategory(XElement root)
        {
            string newCategory = XmlServiceHelper.GetElementValue(root.Element("response"), "category");
            bool isRoot = XmlServiceHelper.GetElementAttrValue(root.Element("response"), "category", "isroot") == "1";
            bool isBrowseGenres = newCategory == "Browse Genre Stations";

            _currentCategory = newCategory;
            if (isRoot && newCategory.Equals(SERVICE_NAME))
            {
                // Writes the backing field rather than the setter, which would call Activate and
                // change isStations. That would send another SetCpService while a list is loading.
                _currentServiceItem = ServiceItems[0];
                IsNotStations = false;
                OnPropertyChanged("CurrentServiceItem");
            }
            else if (!isRoot)
            {
                ItemsCategory = newCategory;
            }
            // UseGroups is computed from _currentCategory and has no setter, so its change must be
            // announced here.
            OnPropertyChanged("UseGroups");
            Items.Clear();
            LoadedItemsCount = 0;
            if (!string.IsNullOrEmpty(newCategory) && newCategory != SERVICE_NAME)
            {
                Items.Add(new PandoraCategoryHeaderItem(this, newCategory, isRoot, isBrowseGenres));
            }
        }

        /// <summary>
        /// Reads the total count and the start index, then appends the menulist children. int.Parse
        /// throws if totallistcount is missing or not numeric. A start index of 0 means a fresh
        /// first page, so Items is cleared. Entries whose ContentId is already present are skipped,
        /// so overlapping pages add no duplicates. For example, after a 15-item page
        /// LoadedItemsCount is 15, which GetCurrentRadioList sends as the next start index.
        /// </summary>
        private void ParseRadioList(XElement root)
        {
            var menuItem = root.Element("response").Element("menulist");
            TotalItemsCount = Int32.Parse(XmlServiceHelper.GetElementValue(root.Element("response"), "totallistcount"));
            var startIndex = XmlServiceHelper.GetIntValue(root, "startindex");
            if (menuItem != null)
            {
                if (startIndex == 0)
                    Items.Clear();

                foreach (var item in menuItem.Elements())
                {
                    var itemModel = CreateItem(item);
                    if (itemModel != null)
                    {
                        if (!Items.Any(e => e.ContentId == itemModel.ContentId))
                            Items.Add(itemModel);
                    }
                }

                LoadedItemsCount = Items.Count;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Sets _isBrowsingService so the SelectCpService and SignIn replies go on to browse.
        /// IsBusy stays set until those replies clear it.
        /// </summary>
        public void Activate()
        {
            _isBrowsingService = true;
            IsBusy = true;
            SendRequest(RequestsFactoryServices.SetCpService(ServiceID), ActionPriority.Normal, false);
        }


        /// <summary>
        /// Sends the stored user name and password unescaped; LoginCommand builds its own escaped
        /// request instead.
        /// </summary>
        private void LoginExecute()
        {
            SendRequest(RequestsFactoryPandora.SetSignIn(_userName, _userPassword), ActionPriority.Normal, false);
            IsBusy = true;
        }

        private void LogoutExecute()
        {
            string msg = string.Format(Resources.Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Resources.Common.SignOut, msg),
                EPopUpActions.Yes | EPopUpActions.No,
                () =>
                {
                    SendRequest(RequestsFactoryPandora.SetSignOut(), ActionPriority.Normal, false);
                    IsBusy = true;
                },
                null);
        }

        /// <summary>
        /// Resets the displayed code to the placeholder before requesting a new one;
        /// RegisterDeviceResponse fills it in.
        /// </summary>
        private void RegisterViewExecute()
        {
            ActivationCode = ACTIVATION_CODE_EMPTY;

            SendRequest(RequestsFactoryPandora.RegisterDevice(), ActionPriority.Normal, false);
            IsBusy = true;
        }

        private void ContinueRegistrationExecute()
        {
            IsBusy = true;
            SendRequest(RequestsFactoryPandora.CheckRegistrationComplete(), ActionPriority.Normal, false);
        }

        /// <summary>
        /// Only returns to the Login view; no request is sent to the speaker.
        /// </summary>
        private void CancelRegistrationExecute()
        {
            ServiceState = PandoraServiceState.Login;
            IsBusy = false;
        }

        /// <summary>
        /// An empty search text sends nothing. Otherwise the first page of results for the text is
        /// requested.
        /// </summary>
        private void CreateNewStationExecute(object p)
        {
            if (!string.IsNullOrEmpty(_searchString))
            {
                IsBusy = true;
                SendRequest(RequestsFactoryPandora.SearchQuery(_searchString, 0, _itemsPerPage), ActionPriority.Normal, false);
            }
        }

        /// <summary>
        /// Needs no request: the list is replaced by a single genre entry item, and IsBusy is
        /// cleared at once.
        /// </summary>
        private void BrowseGenresExecute()
        {
            IsSearching = true;
            Items.Clear();
            Items.Add(new PandoraBrowseGenresItem(this));
            IsBusy = false;
        }

        private void BrowseMainExecute()
        {
            Action act = () =>
            {
                IsSearching = false;
                BrowseMain();
            };
            // The flag and the request are run through DispatcherWrapper.STASyncInvoke rather than
            // on the calling thread.
            DispatcherWrapper.STASyncInvoke(act);
        }

        /// <summary>
        /// Clears the search text and the list, then calls Activate. The service reply then reopens
        /// stations or genres depending on isStations.
        /// </summary>
        private void BrowseClearExecute()
        {
            Action act = () =>
            {
                IsSearching = false;
                Items.Clear();
                SearchString = string.Empty;
                Activate();
            };
            DispatcherWrapper.STASyncInvoke(act);
        }

        /// <summary>
        /// A PandoraSortType argument restarts the list sorted: Date sends save 0, Alphabet sends
        /// save 1, and Items, LoadedItemsCount and AllItemsChecked are reset. Any other argument
        /// requests the next page unsorted. For example, with 15 items loaded and a null argument,
        /// the request is start 15, count 15, sort -1, save -1.
        /// </summary>
        private void GetCurrentRadioList(object e)
        {
            int sort = -1;
            int save = -1;
            if (e != null && e is PandoraSortType)
            {
                PandoraSortType type = (PandoraSortType)e;
                sort = (int)type;
                if (type == PandoraSortType.Date)
                    save = 0;
                else if (type == PandoraSortType.Alphabet)
                    save = 1;

                Items.Clear();
                LoadedItemsCount = 0;
                AllItemsChecked = false;
            }

            IsBusy = true;
            SendRequest(RequestsFactoryPandora.GetCurrentRadioList(_loadedItemsCount, _itemsPerPage, sort, save), ActionPriority.Normal, true);
        }

        /// <summary>
        /// Also syncs the select-all checkbox through the backing field, because the setter would
        /// push the value back onto every station. Deletion is enabled only in the service's root
        /// category and only when at least one station is selected.
        /// </summary>
        private bool DeleteSelectedStationsCanExecute()
        {
            if (Items.Any(i => i is PandoraMainItemModel))
            {
                _allItemsChecked = Items.Where(i => i is PandoraMainItemModel).All(i => (i as PandoraMainItemModel).IsSelected);
                OnPropertyChanged("AllItemsChecked");
            }

            return _currentCategory == SERVICE_NAME ? _items.Where(e => e is PandoraMainItemModel).Any(p => (p as PandoraMainItemModel).IsSelected) : false;
        }

        /// <summary>
        /// After a Yes in the confirmation dialog, selected stations are collected and removed in
        /// place. The i-- keeps the item that shifts into the freed slot from being skipped. For
        /// example, with [A selected, B selected], A is removed at 0, i goes back to 0 and B is
        /// then checked. ContentId must parse as an int, or int.Parse throws.
        /// </summary>
        private void DeleteSelectedStationsExecute()
        {

            Action act = () =>
            {
                List<int> stations = new List<int>();
                for (int i = 0; i < Items.Count; i++)
                {
                    var pandoraStationItem = Items.ElementAt(i) as PandoraMainItemModel;
                    if (pandoraStationItem != null && pandoraStationItem.IsSelected)
                    {
                        StationName = pandoraStationItem.Title;
                        stations.Add(int.Parse(pandoraStationItem.ContentId));
                        _items.RemoveAt(i);
                        i--;
                    }
                }

                if (stations.Count > 0)
                {
                    // Goes straight to the request queue rather than through SendRequest. The
                    // DeleteStationStatus reply then reloads the main list.
                    communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryPandora.SetDeleteStations(stations.ToArray()), ActionPriority.Normal, false);
                    IsAllSelected = false;
                    OnPropertyChanged("Items");
                }
                AllItemsChecked = false;
            };


            PopUpFactory.CreateQuestionDialogPopUp(
                new PopUpModel(Resources.Common.Base_DELETE, "Delete selected station(s)?"),
                EPopUpActions.Yes | EPopUpActions.No, act, null);
        }

        #region Public properties
        public ObservableCollection<PandoraBaseItem> Items
        {
            get { return _items; }
            // Replacing the collection raises Items, but handlers that captured the old instance
            // keep it.
            set { _items = value; OnPropertyChanged("Items"); }
        }

        public PandoraMainItemModel SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }


        public PandoraServiceState ServiceState
        {
            get { return _serviceState; }
            // Private and change-only, so the state changes only through response handlers and
            // commands of this class, and repeated values raise no notification.
            private set
            {
                if (_serviceState != value)
                {
                    _serviceState = value;
                    OnPropertyChanged("ServiceState");
                }
            }
        }


        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    // Clearing the name leaves Signout_Username unchanged; only a non-empty name
                    // rewrites the sign-out text.
                    if (!string.IsNullOrEmpty(value))
                        Signout_Username = string.Format(Resources.Common.HTS_SID_MIX_ACCOUNT, value);
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string ActivationCode
        {
            // Returns the localized label, a space, the raw code and a newline; the setter stores
            // only the raw code.
            get { return Resources.Common.Pandora_Register_ActivationCode + " " + _actiovationCode + "\n"; }
            private set { _actiovationCode = value; OnPropertyChanged("ActivationCode"); }
        }

        public int ItemsPerPage
        {
            get
            {
                return _itemsPerPage;
            }
        }

        public int LoadedItemsCount
        {
            get { return _loadedItemsCount; }
            set { _loadedItemsCount = value; OnPropertyChanged("LoadedItemsCount"); }
        }

        public int TotalItemsCount
        {
            get { return _totalItemsCount; }
            set { _totalItemsCount = value; OnPropertyChanged("TotalItemsCount"); }
        }

        public bool AllItemsChecked
        {
            get { return _allItemsChecked; }
            // Setting a new value copies it onto every station item. Category and song items are
            // left as they are.
            set
            {
                if (_allItemsChecked != value)
                {
                    _allItemsChecked = value;
                    foreach (var i in Items)
                    {
                        var si = i as PandoraMainItemModel;
                        if (si != null)
                            si.IsSelected = _allItemsChecked;
                    }
                    OnPropertyChanged("AllItemsChecked");
                }
            }
        }

        public bool UseGroups
        {
            get
            {
                // True only while the current category is exactly "Search".
                return _currentCategory == "Search";
            }
        }

        public string SearchString
        {
            get { return _searchString; }
            set { _searchString = value; OnPropertyChanged("SearchString"); }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            // Always notifies, even for an unchanged value, and switches the watermark text
            // between the type-in and create-station prompts.
            set
            {
                _isSearching = value;
                SearchWatermark = _isSearching ? Resources.Common.Pandora_TypeIn : Resources.Common.Pandora_CreateNewStation;
                OnPropertyChanged("IsSearching");
            }
        }

        public string SearchWatermark
        {
            get { return _searchWatermark; }
            set { _searchWatermark = value; OnPropertyChanged("SearchWatermark"); }
        }
        #endregion Public properties

        #region Commands

        public override ICommand ServiceSignInCommand
        {
            get
            {
                // Created once and cached. Selecting the service is only requested when it is not
                // already active. ShowDialog blocks until the modal dialog bound to this view
                // model closes, and the transparent overlay is closed only afterwards. This path
                // does not set _isBrowsingService, so a signed-in reply browses only if Activate
                // already ran.
                return _serviceSignInCommand ?? (_serviceSignInCommand = new RelayCommand(p =>
                {
                    if (!IsActive)
                    {
                        IsBusy = true;
                        SendRequest(CPMRequestFactory.Get("SetCpService", ServiceID), ActionPriority.Normal, false);//For initiating cp service on signin call back
                    }
                    DispatcherWrapper.STASyncInvoke(new Action(() =>
                    {
                        PopUpFactory.TransparentWindowOverlay(EPopUpActions.None);
                        var wnd = new ServiceDialogWindow { DataContext = this, Title = ServiceName };
                        wnd.ShowDialog();
                        PopUpFactory.TransparentWindowClose();
                    }));

                }));
            }
        }

        public override ICommand ActivateCommand
        {
            get
            {
                return _activateCommand ?? (_activateCommand = new RelayCommand(e => Activate()));
            }
        }
        #endregion

        #region LogInCommand
        public ICommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new RelayCommand(param =>
                {
                    _userPassword = (string)param;

                    IsBusy = true;
                    SendRequest(CPMRequestFactory.Get("SetSignIn", System.Security.SecurityElement.Escape(_userName), (_userPassword == string.Empty) ? "p" : System.Security.SecurityElement.Escape(_userPassword)), ActionPriority.Normal, false);
                }, e =>
                   {
                       return IsActive && !IsSignIn && !string.IsNullOrEmpty(UserName) && UserName.Contains('@') && UserName.Contains('.');
                   }));
            }
        }
        ICommand _loginCommand;
        /// <summary>
        /// Set by LogoutCommand and cleared by SignOutResponse after a successful sign-out.
        /// </summary>
        PasswordBox _passBox;
        #endregion

        #region LogOut Command
        public ICommand LogoutCommand
        {
            get
            {
                // A non-null parameter replaces the stored PasswordBox. The `as` cast stores null
                // for any other type. The sign-out request is sent only after Yes in the
                // confirmation dialog. The command is enabled only while active, signed in and not
                // busy.
                return _logoutCommand ?? (_logoutCommand = new RelayCommand(param =>
                {
                    if (param != null)
                    {
                        _passBox = param as PasswordBox;
                    }


                    string msg = string.Format(Resources.Common.COM_SID_ARE_U_WANT_SIGN_OUT, _serviceName);
                    PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Resources.Common.SignOut, msg),
                        EPopUpActions.Yes | EPopUpActions.No,
                        () =>
                        {
                            IsBusy = true;
                            SendRequest(CPMRequestFactory.Get("SetSignOut", (object[])null), ActionPriority.Normal, false);
                        },
                        null);
                }, p =>
                    {
                        return IsActive && IsSignIn && !IsBusy;
                    }));
            }
        }
        ICommand _logoutCommand;
        #endregion

        #region Register command
        public ICommand ShowRegisterViewCommand
        {
            get
            {
                return _showRegisterViewCommand ?? (_showRegisterViewCommand = new RelayCommand(e => RegisterViewExecute()));
            }
        }
        ICommand _showRegisterViewCommand;
        #endregion

        #region ContinueRegistrationCommand

        public ICommand ContinueRegistrationCommand
        {
            get
            {
                // Blocked while IsBusy is set, so the completion check is not resent while a
                // request is pending.
                return _continueRegistrationCommand ?? (_continueRegistrationCommand = new RelayCommand(e => ContinueRegistrationExecute(),
                      p => ActivationCode != ACTIVATION_CODE_EMPTY && !IsBusy));
            }
        }
        ICommand _continueRegistrationCommand;
        #endregion

        #region CancelRegistrationCommand

        public ICommand CancelRegistrationCommand
        {
            get
            {
                return _cancelRegistrationCommand ?? (_cancelRegistrationCommand = new RelayCommand(e => CancelRegistrationExecute()));
            }
        }
        ICommand _cancelRegistrationCommand;
        #endregion

        #region CreateNewStationCommand (Search)
        public ICommand CreateNewStationCommand
        {
            get
            {
                return _createNewStationCommand ?? (_createNewStationCommand = new RelayCommand(e => CreateNewStationExecute(e)));
            }
        }
        ICommand _createNewStationCommand;
        #endregion

        #region BrowseGenresCommand
        public ICommand BrowseGenresCommand
        {
            get
            {
                // Wrapped in STARelayCommand because its action rebuilds Items. SelectCpService
                // also calls it when the genre view is selected.
                return _browseGenresCommand ?? (_browseGenresCommand = new STARelayCommand(e => BrowseGenresExecute()));
            }
        }
        ICommand _browseGenresCommand;
        #endregion

        #region BrowseMainCommand
        public ICommand BrowseMainCommand
        {
            get
            {
                return _browseMainCommand ?? (_browseMainCommand = new RelayCommand(e => BrowseMainExecute()));
            }
        }
        ICommand _browseMainCommand;
        #endregion

        #region BrowseClearCommand
        public ICommand BrowseClearCommand
        {
            get
            {
                return _browseClearCommand ?? (_browseClearCommand = new RelayCommand(e => BrowseClearExecute()));
            }
        }
        ICommand _browseClearCommand;
        #endregion

        #region DeleteSelectedStationsCommand
        public ICommand DeleteSelectedStationsCommand
        {
            get
            {
                // Both the delete action and its can-execute check touch Items, so both run
                // through STARelayCommand.
                return _deleteSelectedStationsCommand ?? (_deleteSelectedStationsCommand = new STARelayCommand(e => DeleteSelectedStationsExecute(), p => DeleteSelectedStationsCanExecute()));
            }
        }
        ICommand _deleteSelectedStationsCommand;
        #endregion

        #region GetCurrentListCommand
        public ICommand GetCurrentListCommand
        {
            get
            {
                // Called with a PandoraSortType to restart a sorted list, or with no sort value to
                // load the next page.
                return _getCurrentListCommand ?? (_getCurrentListCommand = new STARelayCommand(e => GetCurrentRadioList(e)));
            }
        }
        ICommand _getCurrentListCommand;
        #endregion

        #region ShuffleCommand
        public ICommand ShuffleCommand
        {
            get
            {
                return _shuffleCommand ?? (_shuffleCommand = new RelayCommand(e => ShuffleExecute()));
            }
        }
        ICommand _shuffleCommand;

        private void ShuffleExecute()
        {
            SendRequest(RequestsFactoryPandora.SetPlaySelect(0), ActionPriority.Normal, false);
        }
        #endregion

        #region Sorting

        #region SortbyAlphabet
        public ICommand SortBtA2ZCommand
        {
            get
            {
                return _ssortByA2ZCommand ?? (_ssortByA2ZCommand = new RelayCommand(e => SortBtA2ZExecute()));
            }
        }
        ICommand _ssortByA2ZCommand;

        private void SortBtA2ZExecute()
        {
            IsBusy = true;
            // Requests the first page with sort and save set to 1. Items is not cleared here; the
            // reply's start index decides whether the list restarts.
            SendRequest(RequestsFactoryPandora.GetCurrentRadioList(0, _itemsPerPage, 1, 1), ActionPriority.Normal, false);
        }
        #endregion

        #region SortbyDate

        public ICommand SortByDateCommand
        {
            get
            {
                return _SortByDateCommand ?? (_SortByDateCommand = new RelayCommand(e => SortByDateExecute()));
            }
        }
        ICommand _SortByDateCommand;

        private void SortByDateExecute()
        {
            IsBusy = true;
            // Same as the alphabetical sort but with sort and save set to 0.
            SendRequest(RequestsFactoryPandora.GetCurrentRadioList(0, _itemsPerPage, 0, 0), ActionPriority.Normal, false);
        }
        #endregion

        #endregion Sorting

        #region NavigatebackCommand
        public ICommand NavigateBackCommand
        {
            get
            {
                return _navigateBackCommand ?? (_navigateBackCommand = new RelayCommand(e => NavigateBackCommandExecute()));
            }
        }
        ICommand _navigateBackCommand;

        public string ItemsCategory
        {
            get { return _itemsCategory; }
            set { _itemsCategory = value; OnPropertyChanged("ItemsCategory"); }
        }

        /// <summary>
        /// When category items are shown, it goes back by calling Activate. That reply reopens
        /// stations or genres depending on isStations. Otherwise, if song results are shown, the
        /// genre stations are requested again. Category items are checked first, so a list with
        /// both kinds re-activates. A list with neither does nothing.
        /// </summary>
        private void NavigateBackCommandExecute()
        {
            if (Items != null)
            {
                if (Items.Any(item => item is PandoraCategoryItem))
                {
                    IsNotStations = false;
                    Activate();
                    return;
                }
            }

            if (Items != null)
            {
                if (Items.Any(item => item is PandoraCategorySubItem))
                {
                    IsBusy = true;
                    SendRequest(RequestsFactoryPandora.GetGenreStations(), ActionPriority.Normal, false);

                }
            }
        }
        #endregion
    }
}
