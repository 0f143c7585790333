/*
 * Holds the shared state and commands for an Amazon menu that browses two levels: a primary page
 * of entries and a secondary page of songs belonging to the chosen entry. Each page command first
 * resets the target page through SetPrimaryPageConfiguration or SetSecondaryPageConfiguration,
 * which records the page type and clears that list. It then sets IsBusy and queues a request on
 * the communicator. When a reply is passed to ProcessRadioList, the recorded page type selects
 * FillPrimaryPage or FillSecondaryPage, which subclasses override to build items. The reply's
 * totallistcount then drives paging, and IsBusy is cleared.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.Amazon.Models;
using WirelessAudio.Services.Amazon.Types;
using WirelessAudio.Services.Amazon.Views;
using WirelessAudio.Services.Amazon.Views.Menu;

namespace WirelessAudio.Services.Amazon.ViewModels.Menu
{
	public class AmazonBaseMenuItem : WirelessAudio.Models.SourceModels.SourceMenuItem, ILoadableBase, System.IDisposable
	{
		/// <summary>
		/// This is the page size for every list request. Next-page requests advance the offset by
		/// the number of items already loaded, not by this constant.
		/// </summary>
		private const int ITEMS_PER_PAGE = 30;
		protected readonly ISpeakerCommunicator _communicator;

		/// <summary>
		/// Set by the page configuration methods and read by ProcessRadioList. While it is None,
		/// replies are not added to either list; only TotalItems and IsBusy change.
		/// </summary>
		protected PageType _pageType = PageType.None;

		protected ICommand _getPrimaryPageCommand;
		protected ICommand _getSecondaryPageCommand;
		protected ICommand _getBackPageCommand;
		protected ICommand _playCommand;
		protected ICommand _playListCommand;
		protected ICommand _playAllInternalCommand;
		protected ICommand _refreshCommand;
		protected ICommand _getNextPageCommand;

		private string _id = string.Empty;
		private string _name = string.Empty;
		private string _category = string.Empty;
		private string _groupName = string.Empty;
		private bool _isGroup = false;
		/// <summary>
		/// PlayListCommandCanExecute writes this field directly, so recomputing it does not run the
		/// SelectAllItem setter, which would check or uncheck every song.
		/// </summary>
		protected bool _selectAllItem = false;

		private string _searchContent = string.Empty;
		/// <summary>
		/// Serves as the offset for the next page, and together with _totalItems decides whether
		/// more pages remain.
		/// </summary>
		private int _loadedItems = 0;
		private int _totalItems = 0;

		private bool _isReadyToPlay = false;
		/// <summary>
		/// Set after a secondary page request so that the subclass fill plays the songs as soon as
		/// they arrive.
		/// </summary>
		private bool _isPlayAll = false;

		private Visibility _playSearchPanelVisibility = Visibility.Collapsed;
		private Visibility _playPanelVisibility = Visibility.Collapsed;
		private Visibility _searchPanelVisibility = Visibility.Collapsed;
		private Visibility _backPanelVisibility = Visibility.Collapsed;

		protected FrameworkElement _amazonItemControl;
		protected FrameworkElement _amazonContentControl;

		protected ObservableCollection<BaseItem> _primaryItems;
		protected BaseItem _primaryCurrentItem;

		protected ObservableCollection<BaseItem> _secondaryItems;
		protected BaseItem _secondaryCurrentItem;

		private bool _isBusy = false;

		public AmazonBaseMenuItem(ISpeakerCommunicator communicator, string displayName) : base(displayName)
		{
			_communicator = communicator;
			_primaryItems = new ObservableCollection<BaseItem>();
			_secondaryItems = new ObservableCollection<BaseItem>();
		}

		public void Dispose()
		{
			if (_primaryItems != null)
			{
				foreach (BaseItem item in _primaryItems) item.Dispose();
				_primaryItems.Clear();
			}
			if (_secondaryItems != null)
			{
				foreach (BaseItem item in _secondaryItems) item.Dispose();
				_secondaryItems.Clear();
			}
		}

		/// <summary>
		/// Runs after a subclass has added its items. An empty list shows the centred shop view in
		/// place of a list; otherwise the first item becomes current. The loaded count is the whole
		/// list, so across paged replies it grows, for example 30 and then 60.
		/// </summary>
		protected virtual void FillPrimaryPage(XElement e)
		{
			if (_primaryItems.Count == 0)
			{
				AmazonContentControl = new AmazonShopView();
				AmazonContentControl.VerticalAlignment = VerticalAlignment.Center;
				AmazonContentControl.HorizontalAlignment = HorizontalAlignment.Center;
			}
			else
			{
				PrimaryCurrentItem = _primaryItems[0];
			}
			_loadedItems = _primaryItems.Count;
		}
		/// <summary>
		/// Works like the primary fill, but for the song list. Making the first song current here
		/// is what lets a subclass play right after this call.
		/// </summary>
		protected virtual void FillSecondaryPage(XElement e)
		{
			if (_secondaryItems.Count == 0)
			{
				AmazonContentControl = new AmazonShopView();
				AmazonContentControl.VerticalAlignment = VerticalAlignment.Center;
				AmazonContentControl.HorizontalAlignment = HorizontalAlignment.Center;
			}
			else
			{
				SecondaryCurrentItem = _secondaryItems[0];
			}
			_loadedItems = _secondaryItems.Count;
		}

		/// <summary>
		/// Resets flags and counters and swaps in a fresh primary view before any request is
		/// queued, so the reply fills an empty list and is routed to the primary fill.
		/// </summary>
		protected virtual void SetPrimaryPageConfiguration()
		{
			IsGroup = false;
			IsReadyToPlay = false;
			IsPlayAll = false;

			_pageType = PageType.Primary;
			_primaryItems.Clear();
			_loadedItems = 0;
			_totalItems = 0;
			AmazonContentControl = new AmazonPrimaryPageView();
		}
		/// <summary>
		/// Does the same for the song page; subclasses set their heading and panels before calling
		/// this.
		/// </summary>
		protected virtual void SetSecondaryPageConfiguration()
		{
			IsGroup = false;
			IsReadyToPlay = false;
			IsPlayAll = false;

			_pageType = PageType.Secondary;
			_secondaryItems.Clear();
			_loadedItems = 0;
			_totalItems = 0;
			AmazonContentControl = new AmazonSecondaryPageView();
		}

		protected virtual void GetPrimaryPageCommandExecute(object parameter)
		{
			IsBusy = true;
			SetPrimaryPageConfiguration();
			// Requests the first page of this menu's own submenu by its Id.
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetSelectCpSubmenu(Id, 0, ItemsPerPage), ActionPriority.Normal);
		}
		protected virtual void GetSecondaryPageCommandExecute(object parameter)
		{
			IsBusy = true;
			SetSecondaryPageConfiguration();
			// The selected entry's Id must be an integer string, or Convert.ToInt32 throws
			// FormatException; the command cannot execute with no selection.
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.GetSelectRadioList(System.Convert.ToInt32(_primaryCurrentItem.Id), 0, ItemsPerPage), ActionPriority.Normal);
		}
		protected virtual void GetBackPageCommandExecute(object parameter)
		{
			IsBusy = true;
			SetPrimaryPageConfiguration();
			// Going back asks for the upper list from offset 0 instead of reloading this menu by
			// Id.
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.GetUpperRadioList(0, ItemsPerPage), ActionPriority.Normal);
		}
		protected virtual void PlayCommandExecute(object parameter)
		{
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlaySelect(System.Convert.ToInt32(_secondaryCurrentItem.Id)), ActionPriority.Normal);
		}
		protected virtual void PlayListCommandExecute(object parameter)
		{
			// Only checked songs are sent, in list order, as a single play request.
			List<BaseItem> items = _secondaryItems.Where(obj => obj.IsChecked).ToList();
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlaySelect(items.Select(e => System.Convert.ToInt32(e.Id)).ToArray()), ActionPriority.Normal);
		}
		protected virtual void PlayListCommandCanExecute(object parameter)
		{
			// All returns true on an empty list, so SelectAllItem reads as checked when there are
			// no songs.
			_selectAllItem = _secondaryItems.All(obj => obj.IsChecked);
			OnPropertyChanged("SelectAllItem");
		}
		protected virtual void PlayAllInternalCommandExecute(object parameter)
		{
			// The order matters. SetSecondaryPageConfiguration, called inside
			// GetSecondaryPageCommandExecute, resets IsPlayAll, so the flag has to be set
			// afterwards. It is read when the reply later reaches FillSecondaryPage.
			GetSecondaryPageCommandExecute(null);
			IsPlayAll = true;
		}
		protected virtual void SelectAllItemCommandExecute(object parameter)
		{
			// The parameter must be a boxed bool; the SelectAllItem setter supplies it.
			foreach (BaseItem item in _secondaryItems) item.IsChecked = (bool)parameter;
		}

		protected virtual void SearchContentCommandExecute(object parameter)
		{
			// A null or empty category does nothing here. Subclasses override this to pass their
			// own category, which is how SearchContent and RefreshCommand actually reach a search.
			string category = parameter as string;
			if (!string.IsNullOrEmpty(category))
			{
				IsBusy = true;
				SetPrimaryPageConfiguration();
				// Search results go into the primary list, starting at offset 0.
				_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SearchQuery(0, ItemsPerPage, _searchContent, category), ActionPriority.Normal);
			}
		}
		protected virtual void RefreshCommandExecute(object parameter)
		{
			SearchContentCommandExecute(null);
		}
		protected virtual void GetNextPageCommandExecute(object parameter)
		{
			// Skips while a request is outstanding, so repeated calls cannot queue the same offset
			// twice. With 75 items in total, requests go to offsets 30 and 60, then stop once 75
			// are loaded.
			if (_loadedItems < _totalItems && !IsBusy)
			{
				IsBusy = true;
				_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.GetCurrentRadioList(_loadedItems, ItemsPerPage), ActionPriority.Normal);
			}
		}

		/// <summary>
		/// Clears everything without queuing a request. The SearchContent change is raised from the
		/// field, so its setter, which would start a new load, does not run.
		/// </summary>
		public void ResetServiceContent()
		{
			_primaryItems.Clear();
			_secondaryItems.Clear();
			_loadedItems = 0;
			_totalItems = 0;
			_searchContent = string.Empty;
			OnPropertyChanged("SearchContent");
		}
		public void GetServiceContent()
		{
			GetPrimaryPageCommandExecute(null);
		}

		/// <summary>
		/// The fill runs before TotalItems is updated, and IsBusy is cleared last. A next-page
		/// request can therefore start only after both counts are current.
		/// </summary>
		public void ProcessRadioList(XElement e)
		{
			switch (_pageType)
			{
				case PageType.Primary: FillPrimaryPage(e); break;
				case PageType.Secondary: FillSecondaryPage(e); break;
			}
			TotalItems = XmlServiceHelper.GetIntValue(e, "totallistcount");
			IsBusy = false;
		}

		public ICommand GetPrimaryPageCommand
		{
			get { return _getPrimaryPageCommand ?? (_getPrimaryPageCommand = new PrimitivesMVVM.RelayCommand(p => GetPrimaryPageCommandExecute(p), p => true)); }
		}
		public ICommand GetSecondaryPageCommand
		{
			get { return _getSecondaryPageCommand ?? (_getSecondaryPageCommand = new PrimitivesMVVM.RelayCommand(p => GetSecondaryPageCommandExecute(p), p => _primaryCurrentItem != null)); }
		}
		public ICommand GetBackPageCommand
		{
			get { return _getBackPageCommand ?? (_getBackPageCommand = new PrimitivesMVVM.RelayCommand(p => GetBackPageCommandExecute(p), p => true)); }
		}
		public ICommand PlayCommand
		{
			get { return _playCommand ?? (_playCommand = new PrimitivesMVVM.RelayCommand(p => PlayCommandExecute(p), p => _primaryCurrentItem != null || _secondaryCurrentItem != null)); }
		}
		public ICommand PlayListCommand
		{
			// Evaluating CanExecute also refreshes SelectAllItem as a side effect. The command is
			// enabled when any item in either list is checked.
			get { return _playListCommand ?? (_playListCommand = new PrimitivesMVVM.RelayCommand(p => PlayListCommandExecute(p), p => { PlayListCommandCanExecute(null); return _primaryItems.FirstOrDefault(obj => obj.IsChecked) != null || _secondaryItems.FirstOrDefault(obj => obj.IsChecked) != null; })); }
		}
		public ICommand PlayAllInternalCommand
		{
			get { return _playAllInternalCommand ?? (_playAllInternalCommand = new PrimitivesMVVM.RelayCommand(p => PlayAllInternalCommandExecute(p), p => _primaryCurrentItem != null || _secondaryCurrentItem != null)); }
		}
		public ICommand RefreshCommand
		{
			// Refresh is offered only when there is search text to run again.
			get { return _refreshCommand ?? (_refreshCommand = new PrimitivesMVVM.RelayCommand(p => RefreshCommandExecute(p), p => !string.IsNullOrEmpty(_searchContent))); }
		}
		public ICommand GetNextPageCommand
		{
			get { return _getNextPageCommand ?? (_getNextPageCommand = new PrimitivesMVVM.RelayCommand(p => GetNextPageCommandExecute(p), p => true)); }
		}

		public string Id { get { return _id; } set { _id = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string Category { get { return _category; } set { _category = value; OnPropertyChanged("Category"); } }

		public bool IsGroup { get { return _isGroup; } set { _isGroup = value; OnPropertyChanged("IsGroup"); } }
		public string GroupName { get { return _groupName; } set { _groupName = value; OnPropertyChanged("GroupName"); } }

		/// <summary>
		/// Setting this property checks or unchecks every song at once.
		/// </summary>
		public bool SelectAllItem { get { return _selectAllItem; } set { _selectAllItem = value; SelectAllItemCommandExecute(_selectAllItem); OnPropertyChanged("SelectAllItem"); } }

		/// <summary>
		/// Any change to the search text reloads at once: non-empty text runs a search, and empty
		/// text returns to the menu's own first page.
		/// </summary>
		public string SearchContent { get { return _searchContent; } set { _searchContent = value; if (!string.IsNullOrEmpty(_searchContent)) SearchContentCommandExecute(null); else GetPrimaryPageCommandExecute(null); OnPropertyChanged("SearchContent"); } }
		public int ItemsPerPage { get { return ITEMS_PER_PAGE; } }
		public int LoadedItems { get { return _loadedItems; } }
		public int TotalItems { get { return _totalItems; } set { _totalItems = value; OnPropertyChanged("TotalItems"); } }

		public bool IsReadyToPlay { get { return _isReadyToPlay; } set { _isReadyToPlay = value; OnPropertyChanged("IsReadyToPlay"); } }
		public bool IsPlayAll { get { return _isPlayAll; } set { _isPlayAll = value; OnPropertyChanged("IsPlayAll"); } }

		public Visibility PlaySearchPanelVisibility { get { return _playSearchPanelVisibility; } set { _playSearchPanelVisibility = value; OnPropertyChanged("PlaySearchPanelVisibility"); } }
		public Visibility PlayPanelVisibility { get { return _playPanelVisibility; } set { _playPanelVisibility = value; OnPropertyChanged("PlayPanelVisibility"); } }
		public Visibility SearchPanelVisibility { get { return _searchPanelVisibility; } set { _searchPanelVisibility = value; OnPropertyChanged("SearchPanelVisibility"); } }
		public Visibility BackPanelVisibility { get { return _backPanelVisibility; } set { _backPanelVisibility = value; OnPropertyChanged("BackPanelVisibility"); } }

		public FrameworkElement AmazonItemControl { get { return _amazonItemControl; } set { _amazonItemControl = value; OnPropertyChanged("AmazonItemControl"); } }
		public FrameworkElement AmazonContentControl { get { return _amazonContentControl; } set { _amazonContentControl = value; OnPropertyChanged("AmazonContentControl"); } }

		public ObservableCollection<BaseItem> PrimaryItems { get { return _primaryItems; } }
		public BaseItem PrimaryCurrentItem { get { return _primaryCurrentItem; } set { _primaryCurrentItem = value; OnPropertyChanged("PrimaryCurrentItem"); } }
		public ObservableCollection<BaseItem> SecondaryItems { get { return _secondaryItems; } }
		public BaseItem SecondaryCurrentItem { get { return _secondaryCurrentItem; } set { _secondaryCurrentItem = value; OnPropertyChanged("SecondaryCurrentItem"); } }

		public bool IsBusy { get { return _isBusy; } set { _isBusy = value; OnPropertyChanged("IsBusy"); } }
	}
}
