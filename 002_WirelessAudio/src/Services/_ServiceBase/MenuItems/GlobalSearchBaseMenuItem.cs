/*
 * Drives a global-search menu item that sends browse, play and list requests through the shared
 * service and rebuilds an observable list of child items from the XML responses. Commands build
 * requests with CPMRequestFactory, and several also mark the service busy. The Process*Response
 * methods run later: they remove the loading placeholder, update Category and append items through
 * addItem, which picks an item class per type and wires it to a browse or play command. A flag set
 * by GetSelectRadioListCommand makes the next list, station, album or artist response ask for
 * playback of the first item. Paging counters (ItemsLoaded, ItemsPerPage, TotalListCount) persist
 * across responses and are reset whenever Category changes value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.XPath;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models.SourceModels;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public class GlobalSearchBaseMenuItem : SourceMenuItem, IDisposable
    {
        protected IServiceBase _service;
        /// <summary>
        /// Stays -1 until the constructor runs; Activate sends it as a string to select this item's
        /// submenu.
        /// </summary>
        private int _itemID = -1;
        private string _itemName = String.Empty;
        /// <summary>
        /// Process methods append to this collection, but Activate replaces it with a new instance,
        /// so a caller holding the old reference stops seeing updates.
        /// </summary>
        protected ObservableCollection<BaseListItem> _listItems = new ObservableCollection<BaseListItem>();

        private string _searchStringBase = string.Empty;
        protected string _currentParentObject = string.Empty;

        /// <summary>
        /// Only a cache: the ResultFound getter overwrites it on every read from NoResultFound.
        /// </summary>
        private bool _resultFound = true;

        /// <summary>
        /// Set by GetSelectRadioListCommand when it gets a parameter. It is cleared, and
        /// SetPlaySelect 0 is sent, by the next list, station, album or artist response.
        /// ProcessSongsListResponse leaves it set.
        /// </summary>
        private bool _playOnListLoad;

        /// <summary>
        /// Page size used by Activate (request count and trim length) and getCurrentList (request
        /// count).
        /// </summary>
        private int _itemsPerPage = 30;
        private string _category = string.Empty;

        private string _tabname;

        /// <summary>
        /// A single placeholder instance shown at the end of the list while a page is pending.
        /// Process methods find and remove it by reference, so the same instance must be added each
        /// time.
        /// </summary>
        protected BaseListItem _loadingItem = new BaseListItem();


        /// <summary>
        /// Protected and exposed read-only through AlbumNumeration. Nothing in this class adds to
        /// it.
        /// </summary>
        protected HashSet<string> _albumNumeration = new HashSet<string>();

        /// <summary>
        /// The name goes both to the base constructor and to ItemName.
        /// </summary>
        public GlobalSearchBaseMenuItem(IServiceBase service, int id, string name)
            : base(name)
        {
            _itemID = id;
            _itemName = name;
            _service = service;
        }

        public string TabName
        {
            get { return _tabname; }
            set { _tabname = value; OnPropertyChanged("TabName"); }
        }

        /// <summary>
        /// Maps a provider display name to an image path by exact, case-sensitive match, so "Tidal
        /// HiFi" needs its space and capitals. Any other value, including null, falls to default
        /// and yields an empty string.
        /// </summary>
        public string CpIcon(string cpname)
        {
            switch (cpname)
            {
                case "7digital":
                    return @"/Resources/Images/icon_source_7digital_01.png";
                case "BugsMusic":
                    return @"/Resources/Images/icon_source_bugs_01.png";
                case "iHeartRadio":
                    return @"/Resources/Images/icon_source_iheart_01.png";
                case "Deezer":
                    return @"/Resources/Images/icon_source_deezer_01.png";
                case "Murfie":
                    return @"/Resources/Images/icon_source_murfie_01.png";
                case "Napster":
                    return @"/Resources/Images/icon_s_service_napster.png";
                case "Pandora":
                    return @"/Resources/Images/icon_s_service_pandora.png";
                case "Qobuz":
                    return @"/Resources/Images/icon_s_service_qobuz.png";
                case "Rhapsody":
                    return @"/Resources/Images/icon_s_service_rhapsody.png";
                case "MelOn":
                    return @"/Resources/Images/icon_s_service_melon.png";
                case "SiriusXM":
                    return @"/Resources/Images/icon_s_service_sirius.png";
                case "Tidal HiFi":
                    return @"/Resources/Images/icon_s_service_tidal.png";
                case "8tracks":
                    return @"/Resources/Images/icon_source_8tracks_01.png";
                case "Milk Music":
                    return @"/Resources/Images/icon_s_service_milk.png";
                case "TuneIn":
                    return @"/Resources/Images/icon_s_service_tunein.png";
                case "JUKE":
                    return @"/Resources/Images/icon_source_juke_01.png";
                case "Amazon":
                    return @"/Resources/Images/icon_s_service_amazon.png";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// The body is empty, so disposing releases nothing and leaves the service and list
        /// untouched.
        /// </summary>
        public void Dispose()
        {
        }

        #region Members Accessors

        /// <summary>
        /// The ID of this menu item
        /// </summary>
        public int ItemID { get { return _itemID; } }

        /// <summary>
        /// The displayable name for this menu item
        /// </summary>
        public string ItemName { get { return _itemName; } }

        /// <summary>
        /// Typed list for storage of the child items within a menu item
        /// </summary>
        public ObservableCollection<BaseListItem> ListItems
        {
            // Returns whatever collection is current. Activate swaps it out and raises "ListItems"
            // so bindings re-read it.
            get { return _listItems; }
        }

        /// <summary>
        /// The current (last) search string used for search service requests
        /// </summary>
        public string SearchStringBase
        {
            get { return _searchStringBase; }
            set
            {
                _searchStringBase = value;
                OnPropertyChanged("SearchStringBase");
            }
        }

        /// <summary>
        /// The local/global variable for objects used for various features and operations
        /// </summary>
        private BaseListItem _currentItem;
        public BaseListItem CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // Browse and PlayById requests read Category and Mediaid from this item, and their
                // commands are disabled while it is null.
                _currentItem = value; OnPropertyChanged("CurrentItem");
            }
        }

        private MyPcBaseMusicListItem _currItem;
        public MyPcBaseMusicListItem CurrItem
        {
            get { return _currItem; }
            set { _currItem = value; OnPropertyChanged("CurrItem"); }
        }

        public string CurrentParentObject
        {
            get { return _currentParentObject; }
            set
            {
                _currentParentObject = value;
                OnPropertyChanged("CurrentParentObject");
            }
        }

        /// <summary>
        /// Protected so subclasses can read it. PlaySelectedCommand's CanExecute writes the field
        /// directly to avoid the setter's side effect.
        /// </summary>
        protected bool _allSelected;
        public bool AllSelected
        {
            get { return _allSelected; }
            set
            {
                _allSelected = value;
                // Pushes the value to every item currently in the list, including non-track items
                // and the loading placeholder if present.
                foreach (var item in _listItems)
                {
                    item.IsSelected = value;
                }

                OnPropertyChanged("AllSelected");
            }
        }

        private bool _useGroups;
        public bool UseGroups
        {
            get { return _useGroups; }
            set
            {
                _useGroups = value;
                OnPropertyChanged("UseGroups");
            }
        }

        private bool _noResultFound;
        public bool NoResultFound
        {
            get { return _noResultFound; }
            set
            {
                _noResultFound = value;
                OnPropertyChanged("NoResultFound");
                // ResultFound is derived from this flag, so its change is announced here too.
                OnPropertyChanged("ResultFound");
            }
        }
        public bool ResultFound
        {
            get
            {
                // ResultFound is always the negation of NoResultFound. Example: NoResultFound true
                // gives ResultFound false.
                if (NoResultFound == true)
                    _resultFound = false;
                else
                    _resultFound = true;
                return _resultFound;
            }
        }

        private bool _isNotRoot;
        public bool IsNotRoot
        {
            get { return _isNotRoot; }
            set { _isNotRoot = value; OnPropertyChanged("IsNotRoot"); }
        }

        private int _totalListCount;
        public int TotalListCount
        {
            get { return _totalListCount; }
            set { _totalListCount = value; OnPropertyChanged("TotalListCount"); }
        }

        public int ItemsPerPage
        {
            get { return _itemsPerPage; }
            set
            {
                _itemsPerPage = value;
                OnPropertyChanged("ItemsPerPage");
            }
        }

        private int _itemsLoaded;
        public int ItemsLoaded
        {
            get { return _itemsLoaded; }
            set
            {
                _itemsLoaded = value;
                OnPropertyChanged("ItemsLoaded");
            }
        }

        public string Category
        {
            get { return _category; }
            set
            {
                // Only a different value resets paging: it zeroes TotalListCount and ItemsLoaded
                // and clears the list before the new items arrive. Example: 30 "album" items, then
                // a response with category "artist", gives an empty list first. A repeated
                // category keeps the existing items, so new ones are appended.
                if (_category != value)
                {
                    TotalListCount = 0;
                    ItemsLoaded = 0;
                    ListItems.Clear();
                }
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        public HashSet<string> AlbumNumeration
        {
            get { return _albumNumeration; }
        }

        #endregion

        #region Commands

        protected ICommand _getCurrentListCommand;
        public virtual ICommand GetCurrentListCommand
        {
            get
            {
                // Created lazily once and reused. It is virtual so derived menu items can supply
                // their own list command.
                return _getCurrentListCommand ?? (_getCurrentListCommand = new RelayCommand(p => getCurrentList(p)));
            }
        }

        private ICommand _getSelectRadioListCommand;
        public ICommand GetSelectRadioListCommand
        {
            get
            {
                return _getSelectRadioListCommand ?? (_getSelectRadioListCommand = new RelayCommand(p =>
                {
                    // A non-null parameter sets the play-on-load flag even when it is not a
                    // BaseListItem. Only a BaseListItem replaces CurrentItem.
                    if (p != null)
                    {
                        var item = p as BaseListItem;
                        if (item != null) CurrentItem = item;
                        _playOnListLoad = true;
                    }

                    // Compares exact runtime types, so a class derived from either item type gets
                    // an empty type string.
                    string type = String.Empty;
                    if (CurrentItem.GetType() == typeof(GblSrchAlbumListItem))
                    {
                        type = "album";
                    }
                    if (CurrentItem.GetType() == typeof(GblSearchArtistListItem))
                    {
                        type = "artist";
                    }

                    // Browse uses CurrentItem's category, media id and the chosen type. Setting
                    // IsBusy afterwards also makes getCurrentList do nothing until IsBusy is
                    // cleared again.
                    _service.SendRequest(CPMRequestFactory.Get("Browse", CurrentItem.Category, CurrentItem.Mediaid, 0, 200, type, 1451198837), ActionPriority.Normal, false);
                    _service.IsBusy = true;
                }, e => CurrentItem != null));
            }
        }

        private ICommand _setPlaySelectCommand;
        public ICommand SetPlaySelectCommand
        {
            get
            {
                return _setPlaySelectCommand ?? (_setPlaySelectCommand = new RelayCommand(p =>
                {
                    if (p != null)
                    {
                        var item = p as BaseListItem;
                        // Like GetSelectRadioListCommand, a BaseListItem parameter replaces
                        // CurrentItem first; otherwise the existing CurrentItem is played.
                        if (item != null) CurrentItem = item;
                    }
                    _service.SendRequest(CPMRequestFactory.Get("PlayById", CurrentItem.Category, CurrentItem.Mediaid), ActionPriority.Normal, false);
                }, e => CurrentItem != null));
            }
        }

        private ICommand _playSelectedCommand;
        /// <summary>
        /// Plays the selected items of the list
        /// </summary>
        public ICommand PlaySelectedCommand
        {
            get
            {
                return _playSelectedCommand ?? (_playSelectedCommand =
                    new RelayCommand(p =>
                    {
                        // Sends the ContentID of every selected item, in list order, as one object
                        // array. Unselected items are skipped.
                        _service.SendRequest(CPMRequestFactory.Get("SetPlaySelectRange",
                                                                   _listItems.Where(n => n.IsSelected).
                                                                   Select(n => (object)n.ContentID).ToArray(), "item"), ActionPriority.Normal, false);
                    },
                                     e =>
                                     {
                                         // CanExecute has a side effect: it recomputes AllSelected
                                         // as true when every TrackListItem is selected, ignoring
                                         // other item kinds. An empty list also counts as true.
                                         // Example: three selected tracks plus one unselected
                                         // artist gives AllSelected true and the command enabled.
                                         _allSelected = _listItems.All(i => !(i is TrackListItem) || i.IsSelected);
                                         OnPropertyChanged("AllSelected");
                                         // The command is enabled only when at least one item of
                                         // any kind is selected.
                                         return _listItems.Any(i => i.IsSelected);
                                     }));
            }
        }

        private ICommand _getUpperRadioListCommand;
        public virtual ICommand GetUpperRadioListCommand
        {
            get
            {
                return _getUpperRadioListCommand ?? (_getUpperRadioListCommand = new RelayCommand(p =>
                {
                    // Requests start 0 and count 30 as literals, independent of ItemsPerPage.
                    _service.SendRequest(CPMRequestFactory.Get("GetUpperRadioList", 0, 30), ActionPriority.Normal, false);
                    _service.IsBusy = true;
                }));
            }
        }

        #endregion

        #region Methods

        public virtual void Activate()
        {
            // Marks the service busy first, then asks for this item's submenu from index 0 for one
            // page.
            _service.IsBusy = true;
            _service.SendRequest(CPMRequestFactory.Get("SetSelectCpSubmenu", ItemID.ToString(), 0, ItemsPerPage), ActionPriority.Normal, false);
            // Keeps only the first ItemsPerPage items in a new collection. Example: 75 loaded with
            // 30 per page leaves 30 items and sets ItemsLoaded to 30, so the next getCurrentList
            // asks from index 30.
            _listItems = new ObservableCollection<BaseListItem>(_listItems.Where(i => _listItems.IndexOf(i) < ItemsPerPage));
            OnPropertyChanged("ListItems");
            ItemsLoaded = _listItems.Count;
        }

        /// <summary>
        /// Empty hook; derived items override it to parse their own responses.
        /// </summary>
        public virtual void UniversalProcessResponse(XElement root, ServiceBaseViewModel serviceBaseViewModel)
        {

        }

        /// <summary>
        /// Empty hook for derived items that handle a local-PC search string.
        /// </summary>
        public virtual void ProcessMyPcResponse(string searchString, ServiceBaseViewModel serviceBaseViewModel)
        {

        }

        public virtual void ProcessListResponse(XElement root)
        {
            // The placeholder is removed before anything else so real items are not appended after
            // it.
            if (_listItems.Contains(_loadingItem))
                _listItems.Remove(_loadingItem);

            Category = XmlServiceHelper.GetElementValue(root, "category");
            // True only when the category's isroot attribute reads exactly "0"; any other value
            // leaves it false.
            IsNotRoot = XmlServiceHelper.GetElementAttrValue(root, "category", "isroot") == "0";
            int startIndex = XmlServiceHelper.GetIntValue(root, "startindex");

            // Drops pages older than what is already loaded. Example: ItemsLoaded 60 and
            // startindex 30 gives 30 < 59, so the page is ignored; startindex 60 is kept.
            // Category, IsNotRoot and placeholder removal have already taken effect, and a
            // category change will have reset ItemsLoaded to 0 first.
            if (startIndex < _itemsLoaded - 1) // This is prior to our first request
                return;

            AllSelected = false;

            // Grows by the reported listcount, not by the number of menuitem elements actually
            // added.
            ItemsLoaded += XmlServiceHelper.GetIntValue(root, "listcount");
            TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");

            var items = root.Descendants("menuitem").Select(el => el);
            foreach (var e in items)
            {
                // Each menuitem must have a numeric type attribute. First throws when the
                // attribute is missing, and Convert.ToInt32 throws when it is not a number.
                this.addItem(e, System.Convert.ToInt32(e.Attributes("type").First().Value));
            }

            // If Play On List Load requested: do it here!
            if (_playOnListLoad)
            {
                // Cleared before sending so a single selection triggers at most one SetPlaySelect.
                _playOnListLoad = false;
                _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0), ActionPriority.Normal, false);
            }
        }

        /// <summary>
        /// Unlike ProcessListResponse, this does not touch ItemsLoaded or TotalListCount, and it
        /// adds each station element as Station whatever its content.
        /// </summary>
        public virtual void ProcessStationListResponse(XElement root)
        {
            if (_listItems.Contains(_loadingItem))
                _listItems.Remove(_loadingItem);

            Category = XmlServiceHelper.GetElementValue(root, "category");

            AllSelected = false;

            IEnumerable<XElement> elements = root.Descendants("station").Select(el => el);
            foreach (var el in elements)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Station));
            }

            // If Play On List Load requested: do it here!
            if (_playOnListLoad)
            {
                _playOnListLoad = false;
                _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0), ActionPriority.Normal, false);
            }
        }

        public virtual void ProcessSongsListResponse(XElement root)
        {
            if (_listItems.Contains(_loadingItem))
                _listItems.Remove(_loadingItem);

            Category = XmlServiceHelper.GetElementValue(root, "category");

            AllSelected = false;

            // Songs responses never check _playOnListLoad, so the flag survives until a later
            // list, station, album or artist response.
            IEnumerable<XElement> songs = root.Descendants("song").Select(el => el);
            foreach (var el in songs)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Song));
            }
        }

        public virtual void ProcessAlbumListResponse(XElement root)
        {
            if (_listItems.Contains(_loadingItem))
                _listItems.Remove(_loadingItem);

            Category = XmlServiceHelper.GetElementValue(root, "category");

            AllSelected = false;

            // Albums are appended before songs, so the list shows every album ahead of any song
            // from the same response.
            IEnumerable<XElement> albums = root.Descendants("album").Select(el => el);
            foreach (var el in albums)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Album));
            }

            IEnumerable<XElement> songs = root.Descendants("song").Select(el => el);
            foreach (var el in songs)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Song));
            }

            // If Play On List Load requested: do it here!
            if (_playOnListLoad)
            {
                _playOnListLoad = false;
                _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0), ActionPriority.Normal, false);
            }
        }

        public virtual void ProcessArtistListResponse(XElement root)
        {
            if (_listItems.Contains(_loadingItem))
                _listItems.Remove(_loadingItem);

            Category = XmlServiceHelper.GetElementValue(root, "category");

            AllSelected = false;

            // Order in the list is artists, then albums, then songs, regardless of their order in
            // the XML.
            IEnumerable<XElement> artists = root.Descendants("artist").Select(el => el);
            foreach (var el in artists)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Artist));
            }

            IEnumerable<XElement> albums = root.Descendants("album").Select(el => el);
            foreach (var el in albums)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Album));
            }

            IEnumerable<XElement> songs = root.Descendants("song").Select(el => el);
            foreach (var el in songs)
            {
                this.addItem(el, System.Convert.ToInt32(ListItemType.Song));
            }

            // If Play On List Load requested: do it here!
            if (_playOnListLoad)
            {
                _playOnListLoad = false;
                _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0), ActionPriority.Normal, false);
            }
        }

        /// <summary>
        /// Song and station items get SetPlaySelectCommand, so choosing them plays directly.
        /// Default, artist and album items get GetSelectRadioListCommand, so choosing them browses
        /// deeper. Unknown type numbers fall back to DefaultListItem.
        /// </summary>
        protected virtual void addItem(XElement item, int itemType)
        {
            switch (itemType)
            {
                case (int)ListItemType.Default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
                case (int)ListItemType.Song:
                    _listItems.Add(new GblSearchTrackListItem(item, SetPlaySelectCommand));
                    break;
                case (int)ListItemType.Station:
                    _listItems.Add(new GblSearchRadioListItem(item, SetPlaySelectCommand));
                    break;
                case (int)ListItemType.Artist:
                    _listItems.Add(new GblSearchArtistListItem(item, GetSelectRadioListCommand));
                    break;
                case (int)ListItemType.Album:
                    _listItems.Add(new GblSrchAlbumListItem(item, GetSelectRadioListCommand));
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item as XElement, GetSelectRadioListCommand));
                    break;
            }
        }

        private void getCurrentList(object p)
        { 
            // Skips loading while the service is busy. It does not set IsBusy itself, so repeated
            // calls can each send a request.
            if (!_service.IsBusy)
            {
                // Adds the placeholder only once even if called repeatedly.
                if (!ListItems.Contains(_loadingItem))
                    ListItems.Add(_loadingItem);

                // Asks for the next page from the loaded count. Example: ItemsLoaded 30 and
                // ItemsPerPage 30 requests start 30 with count 30.
                _service.SendRequest(CPMRequestFactory.Get("GetCurrentRadioList", ItemsLoaded, ItemsPerPage), ActionPriority.Normal, false);
            }
        }

        #endregion

    }
}
