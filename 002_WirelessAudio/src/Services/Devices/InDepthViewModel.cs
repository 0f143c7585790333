/*
 * Drives a paged, searchable list of music items under one media server parent, which is either a
 * device root or a music folder, and turns user actions into playback requests. Requests go
 * through the communicator's queue. Every list response, whether from browsing, paging or search,
 * lands in OnMusicListResponse, which rebuilds or extends VisualItemsList on the UI dispatcher.
 * Handlers are removed before being added, so repeated requests never attach them twice, and
 * Dispose detaches them. Item checks feed IsAllSelected and HasCheckedItems, and PlayButtonCommand
 * uses HasCheckedItems to choose between playing one item and playing the checked set.
 */
namespace WirelessAudio.Services.Devices {
	#region Using Directives

	using ExtensionMethods;
	using MVVM.Base;
	using PrimitivesMVVM;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using Controllers.Communicators;
	using WirelessAudio.Controllers.Communicators.UicCpm;

	#endregion

	public class InDepthViewModel : BasePageViewModel {

		#region Profecnes

		private readonly ISearchService _searchService;

		private readonly IViewModelDesigner _viewModelDesigner;
		/// <summary>
		/// Total item count reported by the last list response. Paging stops once the list holds
		/// this many, and Refresh resets it to 0.
		/// </summary>
		private int listtotalcount;
		/// <summary>
		/// Start index of the last list response. A value of 0 marks a fresh first page, which
		/// clears the list.
		/// </summary>
		private int liststartindex;
		/// <summary>
		/// Holds either a MusicModel (a folder opened in depth) or a DeviceModel (a server root).
		/// Its runtime type picks the page size and the request that Refresh sends.
		/// </summary>
		private BaseDeviceModel _parent;
		/// <summary>
		/// ObjectID of the folder or DeviceID of the device, fixed at construction. It is passed as
		/// the parent in paging and folder playback requests.
		/// </summary>
		private readonly string _parentID;
		/// <summary>
		/// Set while OnCheckAll changes every item, so that OnCheckOne returns without acting until
		/// the loop is done.
		/// </summary>
		private bool isParentCheck;
		/// <summary>
		/// The item last marked as playing. It is kept so its flag can be cleared when another song
		/// starts, and re-linked after the list reloads.
		/// </summary>
		private AudioListViewItem _currentPlaying;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for a folder view: the title shows the server icon and search is always
		/// enabled. Only this constructor subscribes to music info responses, so the now-playing
		/// highlight is tracked only in folder views.
		/// </summary>
		public InDepthViewModel(
				MusicModel model,
				ISpeakerCommunicator communicator,
				IDeviceNavigationService navigationService,
				ISearchService searchService,
				IViewModelDesigner viewModelDesigner)
				: base(model, communicator, navigationService) {
			_parent = model;
			ShowDMSIconInTitle = true;
			_parentID = model.ObjectID;

			_searchService = searchService;
			_searchService.OnSearchQueryChanged += OnSearchQueryChanged;

			_viewModelDesigner = viewModelDesigner;

			SupportsSearch = true;

			registerListItemCommand(EDevicesCommands.Play, PlayCommand);
			registerListItemCommand(EDevicesCommands.PlayFolder, PlayFolderCommand);
			registerListItemCommand(EDevicesCommands.PlayItemOnDifferentDevice, PlayItemOnDifferentDeviceCommand);

			ItemCheckedCallback = onItemCheckedCallback;

			_communicator.SpeakerResponseEventProvider.OnMusicInfoResponse += OnMusicInfoResponse;
		}

		/// <summary>
		/// On an ok result, clears the previous playing flag, then marks the item whose ObjectID
		/// matches the response's objectid. If no visible item matches, _currentPlaying becomes
		/// null and no item is flagged. A non-ok result changes nothing.
		/// </summary>
		private void OnMusicInfoResponse(System.Xml.Linq.XElement xmlObj) {
			if (_Helpers.XmlServiceHelper.GetElementAttrValue(xmlObj, "response", "result") != "ok") {
				return;
			}

			if (_currentPlaying != null) {
				_currentPlaying.IsPlaying = false;
			}

			string currentSongId = _Helpers.XmlServiceHelper.GetElementValue(xmlObj, "objectid");

			_currentPlaying = VisualItemsList.OfType<AudioListViewItem>().FirstOrDefault(item => item.ObjectID == currentSongId);

			if (_currentPlaying != null) {
				_currentPlaying.IsPlaying = true;
			}
		}

		/// <summary>
		/// Constructor for a device root. The parent ID is the DeviceID, and search is offered
		/// unless the server's DeviceType is "rspk".
		/// </summary>
		public InDepthViewModel(
						DeviceModel model,
						ISpeakerCommunicator communicator,
						IDeviceNavigationService navigationService,
						ISearchService searchService,
						IViewModelDesigner viewModelDesigner)
						: base(model, communicator, navigationService) {

			_parent = model;
			ShowDMSIconInTitle = false;
			_parentID = model.DeviceID;

			_searchService = searchService;
			_searchService.OnSearchQueryChanged += OnSearchQueryChanged;

			_viewModelDesigner = viewModelDesigner;

			SupportsSearch = Model.DMS.DeviceType != "rspk";

			registerListItemCommand(EDevicesCommands.Play, PlayCommand);
			registerListItemCommand(EDevicesCommands.PlayFolder, PlayFolderCommand);
			registerListItemCommand(EDevicesCommands.PlayItemOnDifferentDevice, PlayItemOnDifferentDeviceCommand);

			ItemCheckedCallback = onItemCheckedCallback;
		}

		#endregion

		/// <summary>
		/// An empty query reloads the normal browse list through Refresh. Otherwise a search
		/// request is queued, and its response goes to the same OnMusicListResponse, so results
		/// take the place of the browse items.
		/// </summary>
		private void OnSearchQueryChanged(object sender, EventArgs e) {
			if (string.IsNullOrEmpty(_searchService.SearchQuery)) {
				Refresh();
			} else {
				IsBusy = true;

				_communicator.RequestsQueueManager. EnqueueRequest(
					RequestsFactoryDms.SearchQuery(
						_parent.DMS.ID,
						_parent.Filter,
						_parent.Category,
						_searchService.SearchQuery,
						0,
						100),                     // one list from the first result (no paging while searching), as My PC's search asks
					ActionPriority.Normal);

				// Removing before adding keeps a single subscription, however many times the query
				// changes.
				_communicator.SpeakerResponseEventProvider.OnSearchMusicListResponse -= OnMusicListResponse;
				_communicator.SpeakerResponseEventProvider.OnSearchMusicListResponse += OnMusicListResponse;
			}
		}

		#region Properties

		public int ListTotalCount { get; set; }

		/// <summary>
		/// Page size for browse requests: 30 for a folder, 20 for a device root, 40 for any other
		/// parent type, 0 with no parent. For example, a folder with 75 items loads 30 items, and
		/// later pages start at 30 and then 60.
		/// </summary>
		public int ItemsPerPage {
			get {
				if (_parent != null) {
					if (_parent is MusicModel) {
						return 30;
					}
					if (_parent is DeviceModel) {
						return 20;
					}

					return 40;
				}
				return 0;
			}
		}

		private ObservableCollection<BaseListItem> _visualItemsList;
		private string PLAYER_TYPE = "allshare";
		private List<string> validFolderList = new List<string>() { "music", "songs", "song" };

		public ObservableCollection<BaseListItem> VisualItemsList {
			get {
				// Created lazily, so bindings and the LINQ queries below never see a null list.
				return _visualItemsList ?? (_visualItemsList = new ObservableCollection<BaseListItem>());
			}
			set {
				_visualItemsList = value;
				OnPropertyChanged("VisualItemsList");
			}
		}

		public bool ShowDMSIconInTitle { get; private set; }

		private bool _showGridView;

		public bool ShowGridView {
			get { return _showGridView; }
			set {
				_showGridView = value;
				OnPropertyChanged("ShowGridView");
			}
		}

		private bool _selectAll;

		/// <summary>
		/// Pushes the value to every audio item through SetChecked, then raises the HasCheckedItems
		/// notification so the view re-reads it.
		/// </summary>
		public bool SelectAll {
			get { return _selectAll; }
			set {
				_selectAll = value;

				foreach (AudioListViewItem item in VisualItemsList.OfType<AudioListViewItem>()) {
					item.SetChecked(value);
				}

				OnPropertyChanged("HasCheckedItems");
			}
		}

		private bool _isAllSelected;

		public bool IsAllSelected {
			get {
				return _isAllSelected;
			}
			set {
				_isAllSelected = value;
				OnPropertyChanged("IsAllSelected");
			}
		}

		private RelayCommand _checkAllCommand;

		public RelayCommand CheckAllCommand {
			get {
				if (_checkAllCommand == null) {
					_checkAllCommand = new RelayCommand(OnCheckAll);
				}
				return _checkAllCommand;
			}
			set {
				_checkAllCommand = value;
			}
		}

		/// <summary>
		/// The param must be a bool; the cast throws on null or any other type. Only
		/// AudioListViewItem entries change, and folder entries keep their state. Each loop is
		/// wrapped in isParentCheck.
		/// </summary>
		private void OnCheckAll(object param) {
			var isChecked = (bool)param;
			if (isChecked == true) {
				isParentCheck = true;
				foreach (var item in _visualItemsList) {
					if (item is AudioListViewItem) {
						(item as AudioListViewItem).IsChecked = true;
					}
				}
				isParentCheck = false;
				OnPropertyChanged("VisualItemsList");
			} else if (isChecked == false) {
				isParentCheck = true;
				foreach (var item in _visualItemsList) {
					if (item is AudioListViewItem) {
						(item as AudioListViewItem).IsChecked = false;
					}
				}
				isParentCheck = false;
				OnPropertyChanged("VisualItemsList");
			}
		}

		private RelayCommand _checkOneCommand;

		public RelayCommand CheckOneCommand {
			get {
				if (_checkOneCommand == null) {
					_checkOneCommand = new RelayCommand(OnCheckOne);
				}
				return _checkOneCommand;
			}
			set {
				_checkOneCommand = value;
			}
		}

		/// <summary>
		/// Derives IsAllSelected from the audio items: it becomes true only when all of them are
		/// checked. With no audio items at all, All returns true, so IsAllSelected becomes true.
		/// </summary>
		private void OnCheckOne(object param) {
			if (isParentCheck) {
				return;
			}
			if (_visualItemsList.OfType<AudioListViewItem>().All(x => x.IsChecked == true)) {
				IsAllSelected = true;
			} else if (_visualItemsList.OfType<AudioListViewItem>().All(x => x.IsChecked == false)) {
				IsAllSelected = false;
			} else if (_visualItemsList.OfType<AudioListViewItem>().Any(x => x.IsChecked == false)) {
				IsAllSelected = false;
			}
		}

		private RelayCommand _sortCommand;

		public RelayCommand SortCommand {
			get {
				if (_sortCommand == null) {
					_sortCommand = new RelayCommand(OnSortSongs);
				}
				return _sortCommand;
			}
			set {
				_sortCommand = value;
			}
		}

		private RelayCommand _sortTimeCommand;

		public RelayCommand SortTimeCommand {
			get {
				if (_sortTimeCommand == null) {
					_sortTimeCommand = new RelayCommand(OnSortTime);
				}
				return _sortTimeCommand;
			}
		}

		private RelayCommand _sortArtistCommand;

		public RelayCommand SortArtistCommand {
			get {
				if (_sortArtistCommand == null) {
					_sortArtistCommand = new RelayCommand(OnSortArtist);
				}
				return _sortArtistCommand;
			}
		}

		private RelayCommand _sortGenresCommand;

		public RelayCommand SortGenresCommand {
			get {
				if (_sortGenresCommand == null) {
					_sortGenresCommand = new RelayCommand(OnSortGenres);
				}
				return _sortGenresCommand;
			}
		}

		private RelayCommand _sortAlbumsCommand;

		public RelayCommand SortAlbumsCommand {
			get {
				if (_sortAlbumsCommand == null) {
					_sortAlbumsCommand = new RelayCommand(OnSortAlbum);
				}
				return _sortAlbumsCommand;
			}
		}

		/// <summary>
		/// The five sort handlers share one pattern. A bool param picks descending (true) or
		/// ascending order through the DescendingSort or Sort extension. Each compares one
		/// MusicModel field of the items' models, then announces VisualItemsList so the view
		/// re-reads the reordered list.
		/// </summary>
		private void OnSortSongs(object param) {
			bool Descending = (bool)param;

			if (Descending) {
				_visualItemsList.DescendingSort((x, y) => (x.Model as MusicModel).Name.CompareTo((y.Model as MusicModel).Name));
			} else {
				_visualItemsList.Sort((x, y) => (x.Model as MusicModel).Name.CompareTo((y.Model as MusicModel).Name));
			}

			OnPropertyChanged("VisualItemsList");
		}

		private void OnSortTime(object param) {
			bool Descending = (bool)param;

			if (Descending) {
				_visualItemsList.DescendingSort((x, y) => (x.Model as MusicModel).Timelength.CompareTo((y.Model as MusicModel).Timelength));
			} else {
				_visualItemsList.Sort((x, y) => (x.Model as MusicModel).Timelength.CompareTo((y.Model as MusicModel).Timelength));
			}

			OnPropertyChanged("VisualItemsList");
		}
		private void OnSortArtist(object param) {
			bool Descending = (bool)param;

			if (Descending) {
				_visualItemsList.DescendingSort((x, y) => (x.Model as MusicModel).Artist.CompareTo((y.Model as MusicModel).Artist));
			} else {
				_visualItemsList.Sort((x, y) => (x.Model as MusicModel).Artist.CompareTo((y.Model as MusicModel).Artist));
			}

			OnPropertyChanged("VisualItemsList");
		}

		private void OnSortGenres(object param) {
			bool Descending = (bool)param;

			if (Descending) {
				_visualItemsList.DescendingSort((x, y) => (x.Model as MusicModel).Genre.CompareTo((y.Model as MusicModel).Genre));
			} else {
				_visualItemsList.Sort((x, y) => (x.Model as MusicModel).Genre.CompareTo((y.Model as MusicModel).Genre));
			}

			OnPropertyChanged("VisualItemsList");
		}

		private void OnSortAlbum(object param) {
			bool Descending = (bool)param;
			if (Descending) {
				_visualItemsList.DescendingSort((x, y) => (x.Model as MusicModel).Album.CompareTo((y.Model as MusicModel).Album));
			} else {
				_visualItemsList.Sort((x, y) => (x.Model as MusicModel).Album.CompareTo((y.Model as MusicModel).Album));
			}

			OnPropertyChanged("VisualItemsList");
		}
		#endregion

		#region Commands

		private ICommand _loadNextDataCommand;
		public ICommand LoadNextDataCommand {
			get { return _loadNextDataCommand ?? (_loadNextDataCommand = new Command(OnExecuteLoadNextDataCommand)); }
		}
		/// <summary>
		/// Loads the next page while browsing. It does nothing during a search, where results come
		/// as a single list, or once the list already holds listtotalcount items. The start index
		/// is the current count: with 30 of 75 items loaded in a folder, it requests 30 items
		/// starting at 30.
		/// </summary>
		private void OnExecuteLoadNextDataCommand(object obj) {
			if (_searchService.SearchQuery.Length > 0) {
				return;
			}
			if (VisualItemsList.Count >= listtotalcount) {
				return;
			}
			IsBusy = true;
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetMusicListByID(
				_parent.DMS.ID,
				_parent.Filter,
				_parentID,
				VisualItemsList.Count,
				ItemsPerPage), ActionPriority.Normal);

			_communicator.SpeakerResponseEventProvider.OnMusicListResponse -= OnMusicListResponse;
			_communicator.SpeakerResponseEventProvider.OnMusicListResponse += OnMusicListResponse;
		}

		private ICommand _playCommand;

		public ICommand PlayCommand {
			get { return _playCommand ?? (_playCommand = new Command(OnExecutePlayCommand)); }
		}

		/// <summary>
		/// Starts a new playlist holding just this item, identified by its ObjectID on the parent's
		/// server. Arguments that are not an AudioListViewItem are ignored.
		/// </summary>
		private void OnExecutePlayCommand(object model) {
			AudioListViewItem _model = model as AudioListViewItem;

			if (_model == null) {
				return;
			}

			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetNewPlaylistPlaybackControl(
				"play",
				"myphone",
				0,
				0,
				1,
				_parent.DMS.ID,
				_model.ObjectID,
				_parent.DMS.Name,
				_model.Title,
				_model.Thumbnail,
				_model.Artist),
				ActionPriority.Normal);
		}

		private ICommand _playButtonCommand;

		public ICommand PlayButtonCommand {
			get { return _playButtonCommand ?? (_playButtonCommand = new Command(OnExecutePlayButtonCommand)); }
		}

		/// <summary>
		/// With any checked items, plays them all. Otherwise plays SelectedListItem, which is
		/// ignored if it is not an audio item.
		/// </summary>
		private void OnExecutePlayButtonCommand(object obj) {
			if (HasCheckedItems) {
				OnExecutePlayCheckedItemsCommand(obj);
				return;
			}

			OnExecutePlayCommand(SelectedListItem);
		}

		private ICommand _playCheckedItemsCommand;

		public ICommand PlayCheckedItemsCommand {
			get { return _playCheckedItemsCommand ?? (_playCheckedItemsCommand = new Command(OnExecutePlayCheckedItemsCommand)); }
		}

		/// <summary>
		/// Collects the checked audio items in list order and queues them as one new playlist, with
		/// listItems.Count as the count. listItems is passed by ref, so SetQueueList receives
		/// whatever list the factory leaves in that variable.
		/// </summary>
		private void OnExecutePlayCheckedItemsCommand(object obj) {
			List<object> listItems = new List<object>();

			foreach (AudioListViewItem item in VisualItemsList.OfType<AudioListViewItem>()) {
				if (item.IsChecked) {
					listItems.Add(item);
				}
			}

			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetNewPlaylistPlaybackControl(
				"play",
				PLAYER_TYPE,
				0,
				0,
				listItems.Count,
				_model.DMS.ID,
				ref listItems,
				_parent.DMS.Name),
				ActionPriority.Normal);

			MyPC.ViewModels.MyPcPlaylists.Instance.SetQueueList(listItems, _model.DMS.ID);
		}

		private ICommand _playItemOnDifferentDeviceCommand;

		public ICommand PlayItemOnDifferentDeviceCommand {
			get { return _playItemOnDifferentDeviceCommand ?? (_playItemOnDifferentDeviceCommand = new Command(OnExecutePlayItemOnDifferentDeviceCommand)); }
		}

		/// <summary>
		/// Sends a folder playback request through the target device's own communicator rather than
		/// this page's. The request names the chosen object within this page's parent. A missing
		/// argument object, target device or ObjectID cancels it without a request.
		/// </summary>
		private void OnExecutePlayItemOnDifferentDeviceCommand(object CommandArgs) {
			var commandArgs = CommandArgs as SelectSpeakerMenuItemCommandArgs;

			if (commandArgs == null) {
				return;
			}
			if (commandArgs.TargetDevice == null) {
				return;
			}
			if (commandArgs.ObjectID == null) {
				return;
			}

			commandArgs.TargetDevice.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetFolderPlaybackControl(
				_parent.DMS.ID,
				_parentID,
				commandArgs.ObjectID,
				0,
				PLAYER_TYPE,
				_parent.DMS.Name),
				ActionPriority.Normal);
		}

		private ICommand _playFolderCommand;

		public ICommand PlayFolderCommand {
			get { return _playFolderCommand ?? (_playFolderCommand = new Command(OnExecutePlayFolderCommand)); }
		}

		/// <summary>
		/// Plays a folder on this page's device. The argument is turned to text with ToString, and
		/// a null argument is ignored.
		/// </summary>
		private void OnExecutePlayFolderCommand(object FolderID) {
			if (FolderID == null) {
				return;
			}

			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetFolderPlaybackControl(
				_parent.DMS.ID,
				_parentID,
				FolderID.ToString(),
				0,
				PLAYER_TYPE,
				_parent.DMS.Name),
				ActionPriority.Normal);
		}
		#endregion

		/// <summary>
		/// Handles both browse and search list responses. IsBusy is cleared first, so a failed
		/// response still ends the busy state. The count and start index are stored before the UI
		/// work.
		/// </summary>
		private void OnMusicListResponse(System.Xml.Linq.XElement xmlObj) {
			IsBusy = false;

			if (_Helpers.XmlServiceHelper.GetElementAttrValue(xmlObj, "response", "result") != "ok") {
				return;
			}

			listtotalcount = _Helpers.XmlServiceHelper.GetIntValue(xmlObj, "listtotalcount");
			ListTotalCount = listtotalcount;
			OnPropertyChanged("ListTotalCount");

			liststartindex = _Helpers.XmlServiceHelper.GetIntValue(xmlObj, "liststartindex");

			string parentID = _Helpers.XmlServiceHelper.GetElementValue(xmlObj, "parentid");

			// Runs on the UI dispatcher because it changes the bound collection. A start index of
			// 0 resets the items and check state. A later page instead reapplies the select-all
			// state through SelectAll.
			var action = new Action(() => {
				if (liststartindex == 0) {
					VisualItemsList.Clear();                    // clear list only on very first response

					IsAllSelected = false;
					HasCheckedItems = false;
				} else {
					SelectAll = IsAllSelected;
				}

				// Search results replace the whole list every time, whatever start index they
				// report.
				if (_searchService.SearchQuery.Length > 0) {
					VisualItemsList.Clear();
				}

				// add new items from response
				foreach (System.Xml.Linq.XElement childs in xmlObj.Descendants("music")) {
					string itemObjectID = _Helpers.XmlServiceHelper.GetElementValue(childs, "title");

					var childItemModel = new MusicModel(childs) {
						Parent = _model
					};

					// Only containers and audio entries are shown, compared case-insensitively;
					// other types are dropped.
					if (childItemModel.Type.ToUpper().Equals("CONTAINER") || childItemModel.Type.ToUpper().Equals("AUDIO")) {
						VisualItemsList.Add(_viewModelDesigner.CreateListItem(childItemModel));
					}
				}

				// Grid view is on only when at least one audio item is present, so a list holding
				// only folders keeps it off.
				ShowGridView = VisualItemsList.Count > 0 && VisualItemsList.Any(item => item is AudioListViewItem);

				// Setting SelectAll again also checks the items this page just added.
				if (IsAllSelected) {
					SelectAll = IsAllSelected;
				}

				// The reloaded list holds new item objects, so the playing marker moves to the new
				// item with the same ObjectID.
				if (_currentPlaying != null) {
					foreach (AudioListViewItem item in VisualItemsList.OfType<AudioListViewItem>()) {
						if (item.ObjectID == _currentPlaying.ObjectID) {
							_currentPlaying = item;
							_currentPlaying.IsPlaying = true;
						}
					}
				}
			});
			Application.Current.Dispatcher.Invoke(action);
		}

		/// <summary>
		/// Recomputed from the items each time, so HasCheckedItems stays true while any audio item
		/// remains checked.
		/// </summary>
		private void onItemCheckedCallback() {
			HasCheckedItems = VisualItemsList.OfType<AudioListViewItem>().Any(item => item.IsChecked);
		}

		private bool _hasCheckedItems;

		public bool HasCheckedItems {
			get { return _hasCheckedItems; }
			set {
				_hasCheckedItems = value;
				OnPropertyChanged("HasCheckedItems");
			}
		}

		private object _selectedListItem;

		public object SelectedListItem {
			get { return _selectedListItem; }
			set {
				_selectedListItem = value;
				OnPropertyChanged("SelectedListItem");
			}
		}

		#region Base Methods Implementation

		#region List Page Implementation

		/// <summary>
		/// Restarts browsing at index 0. A device root asks by category, passing its Filter for
		/// both filter arguments, while a folder asks by its own ID. The counters are reset so the
		/// next first-page response starts from 0.
		/// </summary>
		public override void Refresh() {
			IsBusy = true;

			if (_parent is DeviceModel) {
				_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetMusicListByCategory(
					_model.DMS.ID,
					_model.Filter,
					_model.Filter,
					0,
					ItemsPerPage),
					ActionPriority.Normal);
			} else if (_parent is MusicModel) {
				_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetMusicListByID(
						_model.DMS.ID,
						_model.Filter,
						_parentID,
						0,
						ItemsPerPage),
						ActionPriority.Normal);
			}

			_communicator.SpeakerResponseEventProvider.OnMusicListResponse -= OnMusicListResponse;
			_communicator.SpeakerResponseEventProvider.OnMusicListResponse += OnMusicListResponse;

			listtotalcount = 0;
			ListTotalCount = listtotalcount;
			OnPropertyChanged("ListTotalCount");
			liststartindex = 0; //  if user refresh (e.g. through search) the page then start at item 0
		}

		/// <summary>
		/// Position of the item in the visible list, or -1 when IndexOf does not find it.
		/// </summary>
		public override int playIndex(BaseListItem listItem) {
			return VisualItemsList.IndexOf(listItem);
		}

		#endregion
		#endregion

		/// <summary>
		/// Detaches both list handlers and the search handler, so this page stops reacting to
		/// responses and query changes once closed.
		/// </summary>
		public override void Dispose() {
			_communicator.SpeakerResponseEventProvider.OnMusicListResponse -= OnMusicListResponse;
			_communicator.SpeakerResponseEventProvider.OnSearchMusicListResponse -= OnMusicListResponse;

			_searchService.OnSearchQueryChanged -= OnSearchQueryChanged;
		}
	}
}
