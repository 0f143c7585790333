/*
 * Represents one submenu of a streaming service as a paged, selectable list and drives it through
 * requests sent on the shared IServiceBase. Activate or a command sends a request, and the reply
 * XML handed to ProcessListResponce (or ProcessResponseCreateStation) updates the paging counters,
 * category and item type, then turns each menuitem element into a list item via addItem. Those
 * items carry this object's own commands, so clicking one drills down through
 * GetSelectRadioListCommand or plays through SetPlaySelectCommand, which starts the cycle again.
 * Paging relies on ItemsLoaded and ItemsPerPage: GetCurrentListCommand asks for the next page, and
 * the response handler drops pages that start before what is already loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Models;
using WirelessAudio.Models.SourceModels;


namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public class BaseMenuItem : SourceMenuItem, IDisposable
    {
		protected IServiceBase _service;

		private int _itemID = -1;
		private string _itemName = string.Empty;

		private bool _playOnListLoad;

		/// <summary>
		/// Item the drill-down and play commands act on; a command parameter that is a BaseListItem
		/// replaces it before the request is sent.
		/// </summary>
		private BaseListItem _currentItem;

		protected ObservableCollection<BaseListItem> _listItems = new ObservableCollection<BaseListItem>();

		/// <summary>
		/// Placeholder appended while a further page is being fetched and removed when any list
		/// response is processed.
		/// </summary>
		protected BaseListItem _loadingItem = new BaseListItem();

		protected bool _allSelected;
		private bool _useGroups;

		private bool _isCreateStation;
		private bool _isNotRoot;

		private int _totalListCount;
		private int _itemsLoaded;
		/// <summary>
		/// Page size used for every list request except GetUpperRadioList, which asks for a fixed
		/// 30.
		/// </summary>
		private int _itemsPerPage = 30;

		private string _category = string.Empty;

		/// <summary>
		/// Category names whose album items are created with ShowNumber set.
		/// </summary>
		protected HashSet<string> _albumNumeration = new HashSet<string>();

		protected ICommand _getCurrentListCommand;
		private ICommand _getSelectRadioListCommand;
		private ICommand _setPlaySelectCommand;
		private ICommand _setCreateNewStationCommand;
		private ICommand _playSelectedCommand;
		/// <summary>
		/// Static, so one flag is shared by every menu item; it is consumed once by
		/// GetUpperRadioListCommand.
		/// </summary>
		private static bool _isCreateNewStationExecuted;
		private ICommand _getUpperRadioListCommand;
		private ICommand _rightClickPlayCommand;

		private ItemType _currentItemType = ItemType.Default;

#region _setToPlayListCommand
		private bool _isTracklistItem;
		private Visibility _isAddPlaylistButtonVisible = Visibility.Hidden;
		private Visibility _isDeleteButtonVisible = Visibility.Hidden;
		private Visibility _isCreatePlaylistButtonVisible = Visibility.Hidden;
		private ICommand _addToPlayListCommand;
		private ICommand _addToPlayListCompletedCommand;
		private ICommand _cancelCommand;
		private ICommand _createPlayListCommand;
		private ICommand _deleteItemsCommand;
		private _7DigitalPlaylist _newPlaylistItem = new _7DigitalPlaylist();
#endregion
		/// <summary>
		/// The base constructor already received the original name, so for the Qobuz Discover case
		/// only ItemName reads Recommendation.
		/// </summary>
		public BaseMenuItem(IServiceBase service, int id, string name) : base(name)
		{
			_itemID = id;
			if (name == "Discover" && service.ServiceName == "Qobuz") name = "Recommendation";
			_itemName = name;
		    _service = service;
		}

		public void Dispose()
		{
			
		}

		public int ItemID
		{
			get { return _itemID; }
		}

		public string ItemName
		{
			get { return _itemName; }
		}

		public ObservableCollection<BaseListItem> ListItems
		{
			get { return _listItems; }
		}

		public BaseListItem CurrentItem
		{
			get { return _currentItem; }
			set { _currentItem = value; OnPropertyChanged("CurrentItem"); }
		}

		public bool AllSelected
		{
			get { return _allSelected; }
			// Pushes the value onto every current item, so setting it selects or clears the whole
			// list, not just the flag.
			set
			{
				_allSelected = value;
				foreach (var item in _listItems)
				{
					item.IsSelected = value;
				}
				OnPropertyChanged("AllSelected");
			}
		}


		public bool UseGroups
		{
			get { return _useGroups; }
			set { _useGroups = value; OnPropertyChanged("UseGroups"); }
		}

		public bool IsCreateStation
		{
			get { return _isCreateStation; }
			set { _isCreateStation = value; OnPropertyChanged("IsCreateStation"); }
		}

		public bool IsNotRoot
		{
			get { return _isNotRoot; }
			set { _isNotRoot = value; OnPropertyChanged("IsNotRoot"); }
		}

		public int TotalListCount
		{
			get { return _totalListCount; }
			set { _totalListCount = value; OnPropertyChanged("TotalListCount"); }
		}

		public int ItemsPerPage
		{
			get { return _itemsPerPage; }
			set { _itemsPerPage = value; OnPropertyChanged("ItemsPerPage"); }
		}

		public int ItemsLoaded
		{
			get { return _itemsLoaded; }
			set { _itemsLoaded = value; OnPropertyChanged("ItemsLoaded"); }
		}

		public string Category
		{
			get { return _category; }
			set
			{
				// A new category starts a fresh list: counters are zeroed and items removed before
				// any of its pages are added.
				if (_category != value)
				{
					TotalListCount = 0;
					ItemsLoaded = 0;
					ListItems.Clear();
				}
				_category = value;
				// Item type and the create-playlist button follow the category only at the root
				// level; deeper levels keep the previous type. Only the Playlists case touches the
				// button.
				if (!IsNotRoot)
				{
					switch (_category)
					{
						case "Artists":
							CurrentItemType = ItemType.Artist;
							break;
						case "Albums":
							CurrentItemType = ItemType.Album;
							break;
						case "Tracks":
							CurrentItemType = ItemType.Tracks;
							break;
						case "Playlists":
							CurrentItemType = ItemType.Playlists;
							IsCreatePlaylistButtonVisible = Visibility.Visible;
							break;
						default:
							CurrentItemType = ItemType.Default;
							break;
					}
					OnPropertyChanged("CurrentItemType");
				}
				OnPropertyChanged("Category");
			}
		}

		public HashSet<string> AlbumNumeration
		{
			get { return _albumNumeration; }
		}

		public virtual ICommand GetCurrentListCommand
		{
			get
			{
				// Created on first read and reused; virtual so a service can supply its own paging
				// command.
				return _getCurrentListCommand ?? (_getCurrentListCommand = new RelayCommand(
				p => { getCurrentList(p); }));
			}
		}

		public ICommand GetSelectRadioListCommand
		{
			get
			{
				return _getSelectRadioListCommand ?? (_getSelectRadioListCommand = new RelayCommand
					(p=>
					 {
						 // Any non-null parameter arms play-on-load, even one that is not a
						 // BaseListItem and so leaves CurrentItem unchanged.
						 if (p != null)
						 {
							 if (p is BaseListItem) CurrentItem = p as BaseListItem;
							 _playOnListLoad = true;
						 }
						 if (CurrentItem.Title.Equals("Create Station")) IsCreateStation = true;
						 else IsCreateStation = false;
						 // Requests the first page of the chosen item's children; the reply's
						 // handler then sends SetPlaySelect 0 if play-on-load was armed.
						 _service.SendRequest(CPMRequestFactory.Get("GetSelectRadioList", CurrentItem.ContentID, 0, ItemsPerPage));
						 _service.IsBusy = true;
					 },
					 e => CurrentItem != null));
			}
		}

		public ICommand SetPlaySelectCommand
		{
			get
			{
				return _setPlaySelectCommand ?? (_setPlaySelectCommand =
					new RelayCommand(p=>
					{
						if (p != null)
							if (p is BaseListItem)
								CurrentItem = p as BaseListItem;
					    _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", CurrentItem.ContentID));
					},
					e => CurrentItem != null));
			}
		}

		public ICommand SetCreateNewStationCommand
		{
			get
			{
				return _setCreateNewStationCommand ?? (_setCreateNewStationCommand = new RelayCommand(
					p =>
					{
						if (p != null)
							if (p is BaseListItem) 
								CurrentItem = p as BaseListItem;
					    _service.SendRequest(RequestsFactoryPandora.SetCreateNewStation(CurrentItem.ContentID));
					},
					e => CurrentItem != null));
			}
		}

		public ICommand PlaySelectedCommand
		{
			get {
			    return _playSelectedCommand ?? (_playSelectedCommand = 
					new RelayCommand(p =>{
					        var arr = _listItems.Where(n => n.IsSelected).Select(n => (object)n.ContentID).ToArray();
					        _service.SendRequest(CPMRequestFactory.Get("SetPlaySelectRange", arr, "item"));
					    },
					    e =>{
					        // Written to the field rather than the setter so the check does not
					        // reselect every item; non-track items are ignored, and an empty list
					        // reports true because All has nothing to fail.
					        _allSelected = _listItems.All(i => !(i is TrackListItem) || i.IsSelected);
					        OnPropertyChanged("AllSelected");
					        // The command is enabled only when at least one selected item is one
					        // of the track types IsSongsTrack accepts.
					        return _listItems.Any(i => i.IsSelected && IsSongsTrack(i));
					    }));
			}
		}

        private bool IsSongsTrack(object param)
        {
            // True for the generic TrackListItem, anything derived from it, and the listed
            // service-specific track item types.
            if(param is TrackListItem || param is BugsMusic.Model.BugsTrackListItem 
                || param is Deezer.Models.DeezerTrackListItem || param is MelOn.Model.MelOnTrackListItem 
                || param is Qobuz.Models.QobuzTrackListItem || param is Qobuz.Models.QobuzPlayTrackListItem
                || param is Qobuz.Models.QobuzFavTrackListItem) return true;
            return false;
        }

		public static void CreateNewStationExecuted(bool value)
		{
			_isCreateNewStationExecuted = value;
		}

		public ICommand GetUpperRadioListCommand
		{
			get
			{
				return _getUpperRadioListCommand ?? (_getUpperRadioListCommand = new RelayCommand
					(p =>
					 {
					     _service.SendRequest(CPMRequestFactory.Get("GetUpperRadioList", 0, 30));
						_service.IsBusy = true;
						// The create-station flag survives one back step: if
						// CreateNewStationExecuted(true) was called, this shows the create-station
						// view once and clears the flag.
						if (!_isCreateNewStationExecuted) IsCreateStation = false;
						else
						{
							IsCreateStation = true;
							_isCreateNewStationExecuted = false;
						}
						CleanSelectedItemOnBackButton();
					}));
			}
		}

		/// <summary>
		/// Virtual so a service can reset extra selection state when the user navigates up; the
		/// base only deselects all items.
		/// </summary>
		public virtual void CleanSelectedItemOnBackButton()
		{
			AllSelected = false;
		}

		public virtual void Activate()
		{
			_service.IsBusy = true;
			// Re-requests the first page of this submenu, identified by ItemID as a string.
			_service.SendRequest(CPMRequestFactory.Get("SetSelectCpSubmenu", ItemID.ToString(), 0, ItemsPerPage));
			// Keeps only the first page already held, e.g. 75 items with ItemsPerPage 30 become
			// 30, and ItemsLoaded drops to 30 to match. A new collection instance is created, so
			// ListItems must be announced for bindings to pick it up.
			_listItems = new ObservableCollection<BaseListItem>(_listItems.Where(i => _listItems.IndexOf(i) < ItemsPerPage));
			OnPropertyChanged("ListItems");
            ItemsLoaded = _listItems.Count;
		}

		/// <summary>
		/// Same handling as ProcessListResponce but only when _searchStation is true, and without
		/// restoring the select-all state on later pages.
		/// </summary>
		public void ProcessResponseCreateStation(XElement root, bool _searchStation) //for create station
	    {
            if (_searchStation)
            {
                string xml = root.ToString();
                if (_listItems.Contains(_loadingItem)) _listItems.Remove(_loadingItem);
                if (XmlServiceHelper.GetIntValue(root, "startindex") == 0) _itemsLoaded = 0;
                IsNotRoot = XmlServiceHelper.GetElementAttrValue(root, "category", "isroot") == "0";
                Category = XmlServiceHelper.GetElementValue(root, "category");
                var startIdx = XmlServiceHelper.GetIntValue(root, "startindex");
                if (startIdx < _itemsLoaded - 1) return;
                if (startIdx == 0)
                {
                    ListItems.Clear();
                    AllSelected = false;
                }
                ItemsLoaded += XmlServiceHelper.GetIntValue(root, "listcount");
                TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");
                IEnumerable<XElement> items = root.Descendants("menuitem").Select(el => el);
                foreach (var item in items)
                {
                    var type = Convert.ToInt32(item.Attributes("type").First().Value);
                    addItem(item, type);
                }
                if (_playOnListLoad)
                {
                    _playOnListLoad = false;
                    _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0));
                }
            }
		}

		/// <summary>
		/// Virtual so a service can parse its own reply format. The placeholder removal and
		/// Category update run before the stale-page check, so they take effect even for a dropped
		/// page.
		/// </summary>
		public virtual void ProcessListResponce(XElement root)
		{
			string xml = root.ToString();
			if (_listItems.Contains(_loadingItem)) _listItems.Remove(_loadingItem);
		    if (XmlServiceHelper.GetIntValue(root, "startindex") == 0) _itemsLoaded = 0;
			// IsNotRoot must be set before Category, because the Category setter reads it to
			// decide whether to change the item type.
			IsNotRoot = XmlServiceHelper.GetElementAttrValue(root, "category", "isroot") == "0";
            Category = XmlServiceHelper.GetElementValue(root, "category");
			var startIdx = XmlServiceHelper.GetIntValue(root, "startindex");
            // Drops pages that overlap what is loaded: with 60 items loaded a page at startindex
            // 30 is ignored (30 < 59), while one at 60 is appended.
            if (startIdx < _itemsLoaded - 1)
            {
                return;
            }
			var oldAllSelected = false;
			if (startIdx == 0)
			{
			    ListItems.Clear();
				AllSelected = false;
			}
			else oldAllSelected = AllSelected;
			ItemsLoaded += XmlServiceHelper.GetIntValue(root, "listcount");
			TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");
			IEnumerable<XElement> items = root.Descendants("menuitem").Select(el => el);
			foreach (var item in items)
			{
				// Convert.ToInt32 throws on a non-numeric type attribute and First throws when the
				// attribute is missing, so each menuitem needs a numeric type.
				var type = Convert.ToInt32(item.Attributes("type").First().Value);
				addItem(item, type);
			}
			if (oldAllSelected) AllSelected = oldAllSelected;
			if (_playOnListLoad)
			{
				_playOnListLoad = false;
				_service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", 0));
			}
		}

		protected virtual void addItem(XElement item, int itemType)
		{
			// 0 and unknown types become drill-down entries; 1 and 2 play on click and on
			// right-click; 3 and 4 drill down. Album numbering uses the Category already set for
			// this response.
			switch (itemType)
			{
				case 0:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
				case 1:
					_listItems.Add(new TrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
					break;
				case 2:
					_listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand));
					break;
				case 3:
					_listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
					break;
				case 4:
					_listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand, null) { ShowNumber = _albumNumeration.Contains(Category) });
					break;
				default:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
			}
		}

		private void getCurrentList(object p)
		{
			// While a request is in flight the call is ignored, so repeated scroll triggers do not
			// request the same page twice.
			if (!_service.IsBusy)
			{
				if (!ListItems.Contains(_loadingItem))
					ListItems.Add(_loadingItem);
				// Asks for the page after what is loaded, e.g. ItemsLoaded 30 and ItemsPerPage 30
				// request items 30 to 59.
				_service.SendRequest(CPMRequestFactory.Get("GetCurrentRadioList", ItemsLoaded, ItemsPerPage));
			}
		}

		/// <summary>
		/// Virtual so a service can play differently; it uses CurrentItem, so that must be set
		/// before the right-click command runs.
		/// </summary>
		protected virtual void PlayExecute()
		{
		    _service.SendRequest(CPMRequestFactory.Get("SetPlaySelect", CurrentItem.ContentID));
		}

		public ICommand RightClickPlayCommand
		{
			get
			{
			    // The command parameter is ignored and no can-execute check is given.
			    return _rightClickPlayCommand ?? (_rightClickPlayCommand = new RelayCommand(e => PlayExecute())); ;
			}
		}
        #region _toPlayListCommand
		public ItemType CurrentItemType
		{
			get { return _currentItemType; }
			set { _currentItemType = value; OnPropertyChanged("CurrentItemType"); }
		}

		public bool IsTrackListItem
		{
			get { return _isTracklistItem; }
			set { _isTracklistItem = value; OnPropertyChanged("IsTrackListItem"); }
		}

		public Visibility IsAddPlaylistButtonVisible
		{
			get { return _isAddPlaylistButtonVisible; }
			set { _isAddPlaylistButtonVisible = value; OnPropertyChanged("IsAddPlaylistButtonVisible"); }
		}

		public Visibility IsDeleteButtonVisible
		{
			get { return _isDeleteButtonVisible; }
			set { _isDeleteButtonVisible = value; OnPropertyChanged("IsDeleteButtonVisible"); }
		}

		public Visibility IsCreatePlaylistButtonVisible
		{
			get { return _isCreatePlaylistButtonVisible; }
			set { _isCreatePlaylistButtonVisible = value; OnPropertyChanged("IsCreatePlaylistButtonVisible"); }
		}

		/// <summary>
		/// These playlist commands are assigned from outside and raise no change notification, so
		/// they must be set before the view binds to them for the binding to see them.
		/// </summary>
		public virtual ICommand AddToPlayListCommand
		{
			get { return _addToPlayListCommand; }
			set { _addToPlayListCommand = value; }
		}

		public ICommand AddToPlayListCompletedCommand
		{
			get { return _addToPlayListCompletedCommand; }
			set { _addToPlayListCompletedCommand = value; }
		}

		public ICommand CancelCommand
		{
			get { return _cancelCommand; }
			set { _cancelCommand = value; }
		}

		public ICommand CreatePlayListCommand
		{
			get { return _createPlayListCommand; }
			set { _createPlayListCommand = value; }
		}

		public ICommand DeleteItemsCommand
		{
			get { return _deleteItemsCommand; }
			set { _deleteItemsCommand = value; }
		}

		public _7DigitalPlaylist NewPlaylistItem
		{
			get { return _newPlaylistItem; }
			set { _newPlaylistItem = value; OnPropertyChanged("NewPlaylistItem"); } }
#endregion
	}
}
