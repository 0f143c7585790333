/*
 * Runs one search across the chosen music sources and fills a result list for each category: song,
 * artist, album and station. EnqueueSearchQuery sorts the sources into local-PC, nearby-device and
 * content-provider groups on a background STA thread. It then searches the local PC in-process, or
 * queues request strings from GetCPQueryString and GetNerbyDevicesQueryString on the speaker's
 * request queue. Replies come back through the "GlobalSearch" and "Browse" callbacks or the
 * universal-search event, and each one goes to the menu item whose name matches its category
 * value. Every handler sets IsResponseArr, which the search thread waits on, and a ten-second
 * timer also sets it so the overlay closes even without a reply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.GlobalSearch.ViewModels;
using WirelessAudio.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Devices;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Services._ChiefViewModels {
	public class GlobalSearchViewModel : ServiceBaseViewModel {

		private const string ACTIVATION_CODE_EMPTY = " . . .";
		/// <summary>
		/// Used as the service name and title, as the callback key for search replies, and as the
		/// command name inside provider queries.
		/// </summary>
		private const string SERVICE_NAME = "GlobalSearch";
		/// <summary>
		/// A ten-second timeout for each search; its Elapsed handler is attached only while a
		/// search runs.
		/// </summary>
		private System.Timers.Timer _timer;
		/// <summary>
		/// Held while the local-PC sources are searched on the multi-source path.
		/// </summary>
		private readonly object _lockMusic = new object();
		private string _userName = string.Empty;
		private string _userPassword = string.Empty;
		private bool _isBrowsingService = false;
		/// <summary>
		/// Set by each reply handler and by the timeout; the search thread waits on it and resets
		/// it to false at the end, so the next search waits for its own reply.
		/// </summary>
		private bool IsResponseArr = false;
		private string _currentCategory = string.Empty;
		/// <summary>
		/// The menu item that the last reply or local search was routed to; every handler reassigns
		/// it before using it.
		/// </summary>
		private GlobalSearchBaseMenuItem _category;
		private readonly BackgroundWorker WaitCursorworker = new BackgroundWorker();
		private bool _isBusyWait;
		private ObservableCollection<GlobalSearchBaseMenuItem> _serviceItems;
		private GlobalSearchBaseMenuItem _currentServiceItem;
		/// <summary>
		/// The sources of the current search, sorted by kind and filled by EnqueueSearchQuery.
		/// </summary>
		public List<IServiceBase> myPC = new List<IServiceBase>();
		public List<IServiceBase> nearbyDevices = new List<IServiceBase>();
		public List<IServiceBase> cpServices = new List<IServiceBase>();
		/// <summary>
		/// Sent as the filter value of nearby-device queries.
		/// </summary>
		private string FILTER = "folder",
						_searchStringBase = string.Empty;

		private ObservableCollection<IDevice> _speakers = new ObservableCollection<IDevice>();
		private static bool isServiceAdded = false;
		private static bool isStations = true;
		#region Constructor

		/// <summary>
		/// Uses service id 0; the timer has to exist before Initialize, and Initialize builds the
		/// category items that CurrentServiceItem is set from.
		/// </summary>
		public GlobalSearchViewModel(ISpeakerCommunicator communicator, bool isDefault = false)
			: base(communicator, 0, isDefault) {

			_serviceName = SERVICE_NAME;
			_serviceTitle = SERVICE_NAME;
			_serviceIcon = "/Resources/Images/icon_s_service_pandora.png";

			_timer = new System.Timers.Timer(10000);
			Initialize();
		}

		/// <summary>
		/// Timeout path: clears the busy flag, stops the timer, closes the overlay on the UI thread
		/// and sets IsResponseArr so the waiting search thread can leave its loop.
		/// </summary>
		private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
			IsBusyWait = false;
			_timer.Enabled = false;
			while (WaitCursorworker.IsBusy) {
				WaitCursorworker.CancelAsync();
			}
			Application.Current.Dispatcher.Invoke(new Action(()=>{
				PopUpFactory.TransparentWindowClose();
			}));
			IsResponseArr = true;

		}

		private void Initialize() {
			_serviceItems = new ObservableCollection<GlobalSearchBaseMenuItem>();

			// Replies tagged with the service name go to GlobalSearchResponse, and browse replies
			// go to GlobalBrowseResponse.
			RegisterCallBack(SERVICE_NAME, new RelayCommand(GlobalSearchResponse));
			RegisterCallBack("Browse", new RelayCommand(GlobalBrowseResponse));

			communicator.SpeakerResponseEventProvider.OnUniversalSearchResponse += OnUniversalSearchResponse;

			WaitCursorworker.DoWork += WaitCursor_DoWork;
			WaitCursorworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WaitCursor_Completed);

			// Category.all is 4, so this adds song, artist, album and station in that order, which
			// makes each list index equal its enum value; SearchStringBase and EnqueueSearchQuery
			// index 0 to 3 on that basis.
			for (int i = 0; i < (int)Category.all; i++)
				addServiceItem(i);

			// The song list, at index 0, is shown first.
			CurrentServiceItem = _serviceItems[0];

		}

		public bool IsBusyWait {
			get {
				return _isBusyWait;
			}
			set {
				_isBusyWait = value;
				OnPropertyChanged("IsBusyWait");
			}
		}

		private void WaitCursor_DoWork(object sender, DoWorkEventArgs e) {
			while (IsBusyWait) {
				IsBusyWait = true;
			}
		}

		private void WaitCursor_Completed(object sender, RunWorkerCompletedEventArgs e) {

		}

		public ObservableCollection<GlobalSearchBaseMenuItem> ServiceItems {
			get {
				return _serviceItems;
			}
		}

		/// <summary>
		/// Maps an id to its list item type and passes the enum name as the item's name, which
		/// reply routing compares ItemName against; an id outside 0 to 3 adds nothing.
		/// </summary>
		protected void addServiceItem(int id) {
			switch (id) {
				case (int)Category.song:
					_serviceItems.Add(new GlobalSearchSongsListItem(this, id, Category.song.ToString()));
					break;
				case (int)Category.artist:
					_serviceItems.Add(new GlobalSearchArtistsListItem(this, id, Category.artist.ToString()));
					break;
				case (int)Category.album:
					_serviceItems.Add(new GlobalSearchAlbumsListItem(this, id, Category.album.ToString()));
					break;
				case (int)Category.station:
					_serviceItems.Add(new GlobalSearchStationsListItem(this, id, Category.station.ToString()));
					break;
			}
		}

		public GlobalSearchBaseMenuItem CurrentServiceItem {
			get {
				return _currentServiceItem;
			}
			set {
				_currentServiceItem = value;
				OnPropertyChanged("CurrentServiceItem");
			}
		}

		#endregion

		#region Properties

		public string SearchStringBase {
			get {
				return _searchStringBase;
			}
			// A new query empties all four result lists before the text is passed to each item, so
			// earlier results don't mix into the next search.
			set {
				_searchStringBase = value;

				for (int i = 0; i < 4; i++) {
					_serviceItems[i].ListItems.Clear();
					_serviceItems[i].SearchStringBase = value;
				}

				OnPropertyChanged("SearchStringBase");
			}
		}

		#endregion

		/// <summary>
		/// Universal-search replies call songs "title"; each branch marshals to the UI dispatcher,
		/// and an unknown category is ignored but still counts as an arrived reply.
		/// </summary>
		private void OnUniversalSearchResponse(XElement p) {
			Action mact = new Action(() => {
				var root = p;
				var category = XmlServiceHelper.GetElementValue(root, "category").Trim();

				if (category == "title") {
					UniversalSongListResponse(root);
				} else if (category == "album") {
					UniversalAlbumListResponse(root);
				} else if (category == "artist") {
					UniversalArtistListResponse(root);
				}
				IsResponseArr = true;
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		private void UniversalSongListResponse(XElement root) {
			Application.Current.Dispatcher.Invoke(new Action(() => {
				if (root != null) {
					var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
					// Universal replies say "title" where the list item is named "song".
					if (rootCat == "title")
						rootCat = "song";
					// Picks the list whose name matches the reply's category; if none matches, the
					// reply is dropped.
					_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
					if (_category != null) {
						_category.UniversalProcessResponse(root, this);
					}
				}
			}));
		}

		private void UniversalArtistListResponse(XElement root) {
			Application.Current.Dispatcher.Invoke(new Action(() => {
				if (root != null) {
					var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
					_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
					if (_category != null) {
						_category.UniversalProcessResponse(root, this);
					}
				}
			}));
		}

		private void UniversalAlbumListResponse(XElement root) {
			Application.Current.Dispatcher.Invoke(new Action(() => {
				if (root != null) {
					var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
					_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
					if (_category != null) {
						_category.UniversalProcessResponse(root, this);
					}
				}
			}));
		}

		/// <summary>
		/// A song reply with an empty songs element returns early and leaves IsResponseArr unset;
		/// the other categories set it after their list is filled.
		/// </summary>
		private void GlobalSearchResponse(object p) {
			var root = p as XElement;
			Action mact = new Action(() => {
				var cat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				var cpname = XmlServiceHelper.GetElementValue(root, "cpname").Trim();
				if (cat == "song") {
					var songs = XmlServiceHelper.GetElementValue(root, "songs").Trim();
					if (songs == "")
						return;
					SongListResponse(root);
				} else if (cat == "artist") {
					ArtistListResponse(root);
				} else if (cat == "album") {
					AlbumListResponse(root);
				} else if (cat == "station") {
					StationListResponse(root);
				}
				IsResponseArr = true;
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		/// <summary>
		/// A browse reply replaces the matching list's contents by clearing it first; only artist
		/// and album browse replies fill a list.
		/// </summary>
		private void GlobalBrowseResponse(object p) {
			var root = p as XElement;
			var mact = new Action(() => {
				var cat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == cat);

				if (_category != null) {
					_category.ListItems.Clear();
				}

				if (cat == "artist") {
					ArtistListResponse(root);
				} else if (cat == "album") {
					AlbumListResponse(root);
				}
				IsResponseArr = true;
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		/// <summary>
		/// This handler and the three below it are the same: each routes by the reply's own
		/// category text, so the reply fills whichever item carries that name.
		/// </summary>
		private void SongListResponse(XElement root) {
			if (root != null) {
				var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
				if (_category != null) {
					_category.ProcessListResponse(root);
				}
			}
		}

		private void StationListResponse(XElement root) { 
			if (root != null) {
				var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
				if (_category != null) {
					_category.ProcessListResponse(root);
				}
			}
		}

		private void ArtistListResponse(XElement root) {
			if (root != null) {
				var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
				if (_category != null) {
					_category.ProcessListResponse(root);
				}
			}
		}

		private void AlbumListResponse(XElement root) {
			if (root != null) {
				var rootCat = XmlServiceHelper.GetElementValue(root, "category").Trim();
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == rootCat);
				if (_category != null) {
					_category.ProcessListResponse(root);
				}
			}
		}





		/// <summary>
		/// Runs the whole search on a new STA thread so the caller returns at once; the thread
		/// starts the timeout, shows the overlay, sends requests, waits for a reply, then closes
		/// the overlay and flags empty lists.
		/// </summary>
		public void EnqueueSearchQuery(List<IServiceBase> servicesToSearch) {
			// The lists hold this search's services (the artist items query them again), not every earlier search's.
			myPC.Clear();
			nearbyDevices.Clear();
			cpServices.Clear();
			Thread th = new Thread(() => {
				// Attached here and detached after the wait, so repeated searches leave only one
				// handler on the timer.
				_timer.Elapsed += TimerElapsed;
				_timer.Start();
				Application.Current.Dispatcher.Invoke(new Action(() => {
					PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
				}));
				IsBusyWait = true;
				// A single source is searched by its kind: the local PC directly, nearby devices
				// with one all-category query, and any other source with one provider query per
				// category.
				if (servicesToSearch.Count == 1) {
					if (servicesToSearch[0] is MyPcSourceViewModel) {
						myPC.Add(servicesToSearch[0] as MyPcSourceViewModel);
						SearchExecute(SearchStringBase, this);
						Thread.Sleep(1000);
					} else if (servicesToSearch[0] is DevicesSourceViewModel) {
						nearbyDevices.Add(servicesToSearch[0] as DevicesSourceViewModel);
						communicator.RequestsQueueManager.EnqueueRequest(GetNerbyDevicesQueryString(servicesToSearch, Category.all), ActionPriority.Normal, true);
					} else {
						cpServices.Add(servicesToSearch[0]);
						// Sends the song, artist, album and station queries one second apart.
						for (int i = 0; i < 4; i++) {
							communicator.RequestsQueueManager.EnqueueRequest(GetCPQueryString(servicesToSearch, (Category)i), ActionPriority.Normal, true);
							Thread.Sleep(1000);
						}
					}
				} else {

					for (int i = 1; i < servicesToSearch.Count; i++) {
						if (servicesToSearch[i] is MyPcSourceViewModel) {
							myPC.Add(servicesToSearch[i] as MyPcSourceViewModel);
						} else if (servicesToSearch[i] is DevicesSourceViewModel) {
							nearbyDevices.Add(servicesToSearch[i] as DevicesSourceViewModel);
						} else {
							cpServices.Add(servicesToSearch[i]);
						}
					}

					// All nearby devices share one query that lists every device id.
					if(nearbyDevices.Count > 0)
						communicator.RequestsQueueManager.EnqueueRequest(GetNerbyDevicesQueryString(nearbyDevices, Category.all), ActionPriority.Normal, true);

					if (cpServices.Count > 0) {
						for (int i = 0; i < 4; i++) {
							communicator.RequestsQueueManager.EnqueueRequest(GetCPQueryString(servicesToSearch, (Category)i), ActionPriority.Normal, true);
							Thread.Sleep(1000);
						}
					}

					// The local PC is searched at most once, because the loop breaks after the
					// first PC source.
					if (myPC.Count > 0) {
						lock (_lockMusic) {
							try {
								foreach (var item in myPC) {
									MyPcSourceViewModel mypc = item as MyPcSourceViewModel;
									if (mypc != null) {
										SearchExecute(SearchStringBase, this);
										Thread.Sleep(1000);
										break;
									}
								}
							} catch {
							}
						}
					}
				}
				// Waits until a reply handler or the timeout sets IsResponseArr; when the first
				// source is the local PC there is no wait, since SearchExecute has already filled
				// its lists.
				while (!IsResponseArr && !(servicesToSearch[0] is MyPcSourceViewModel)) {
					
				}

					Application.Current.Dispatcher.Invoke(new Action(() => {
						PopUpFactory.TransparentWindowClose();
					}));

				IsBusyWait = false;
				IsResponseArr = false;
				_timer.Elapsed -= TimerElapsed;
				_timer.Stop();
				// Flags each of the four lists by emptiness; for example, a search that returns
				// only artists leaves song, album and station marked NoResultFound.
				for (int i = 0; i < (int)Category.all; i++) {
					if (_serviceItems[i].ListItems.Count <= 0) {
						_serviceItems[i].NoResultFound = true;
					} else {
						_serviceItems[i].NoResultFound = false;
					}
				}
			});
			th.SetApartmentState(ApartmentState.STA);
			th.Start();
		}

		/// <summary>
		/// Searches with SearchStringBase lowercased, not with the Searchquery argument, and runs
		/// the artist, album and song searches against the given PC source in that order.
		/// </summary>
		public void SearchExecute(string Searchquery, ServiceBaseViewModel mypc) {
			string query = SearchStringBase.ToLower();
			SearchMyPCArtists(query, mypc);
			SearchMyPCAlbums(query, mypc);
			SearchMyPCSong(query, mypc);
		}

		public void SearchMyPCArtists(string Searchquery, ServiceBaseViewModel mypc) {
			var mact = new Action(() => {
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == Category.artist.ToString());
				if (_category != null) {
					_category.ProcessMyPcResponse(Searchquery, mypc);
				}
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		public void SearchMyPCAlbums(string Searchquery, ServiceBaseViewModel mypc) {
			var mact = new Action(() => {
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == Category.album.ToString());
				if (_category != null) {
					_category.ProcessMyPcResponse(Searchquery, mypc);
				}
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		private void SearchMyPCSong(string Searchquery, ServiceBaseViewModel mypc) {
			var mact = new Action(() => {
				_category = _serviceItems.FirstOrDefault(i => i.ItemName == Category.song.ToString());
				if (_category != null) {
					_category.ProcessMyPcResponse(Searchquery, mypc);
				}
			});
			DispatcherWrapper.STASyncInvoke(mact);
		}

		/// <summary>
		/// Builds a CPM command holding every provider name except "All", the escaped query, start
		/// 0, at most 30 results, the category enum name as type and a tick-count timestamp; for
		/// example, album with query a&amp;b gives type album and query a&amp;amp;b.
		/// </summary>
		private string GetCPQueryString(List<IServiceBase> cpServices, Category category) {
			StringBuilder sb = new StringBuilder();

			sb.Append(String.Format("CPM?cmd=<name>{0}</name>", SERVICE_NAME)); // Command Name Tag
			sb.Append("<p type=\"str_arr\" name=\"cpnames\">");
			foreach (IServiceBase item in cpServices)
			{
				if (item.ServiceName != "All")
					sb.Append(String.Format("<item>{0}</item>", item.ServiceName));
			}
			sb.Append("</p>");
			sb.Append(String.Format("<p type=\"str\" name=\"query\" val=\"{0}\"/>", SecurityElement.Escape(SearchStringBase)));
			sb.Append(String.Format("<p type=\"dec\" name=\"startindex\" val=\"{0}\"/>", 0));
			sb.Append(String.Format("<p type=\"dec\" name=\"listcount\" val=\"{0}\"/>", 30));
			sb.Append(String.Format("<p type=\"str\" name=\"type\" val=\"{0}\"/>", category));
			sb.Append(String.Format("<p type=\"str\" name=\"timestamp\" val=\"{0}\"/>", Environment.TickCount));

			return sb.ToString();
		}

		/// <summary>
		/// Builds a SearchUniversalQuery command with the device count followed by one device_udn
		/// per device; every entry must be a DevicesSourceViewModel for the Model.ID read to work.
		/// </summary>
		private string GetNerbyDevicesQueryString(List<IServiceBase> nearByDevices,  Category category = Category.all) {
			StringBuilder sb = new StringBuilder();

			sb.Append(String.Format("UIC?cmd=<name>{0}</name>", "SearchUniversalQuery"));
			sb.Append(String.Format("<p type=\"dec\" name=\"devicecount\" val=\"{0}\"/>", nearByDevices.Count));//Device Count

			foreach (IServiceBase item in nearByDevices) {
				sb.Append(String.Format("<p type=\"str\" name=\"device_udn\" val=\"{0}\"/>", (item as DevicesSourceViewModel).Model.ID)); // Device ID
			}

			sb.Append(String.Format("<p type=\"str\" name=\"filter\" val=\"{0}\"/>", FILTER)); // Filter Metadata
			sb.Append(String.Format("<p type=\"str\" name=\"category\" val=\"{0}\"/>", category)); // Category
			sb.Append(String.Format("<p type=\"str\" name=\"query\" val=\"{0}\"/>", SecurityElement.Escape(SearchStringBase)));
			sb.Append(String.Format("<p type=\"dec\" name=\"liststartindex\" val=\"{0}\"/>", 0));
			sb.Append(String.Format("<p type=\"dec\" name=\"listcount\" val=\"{0}\"/>", 30));
			sb.Append(String.Format("<p type=\"str\" name=\"timestamp\" val=\"{0}\"/>", Environment.TickCount));

			return sb.ToString();
		}


		private ICommand _onHideSearchWindowCommand;
		public ICommand OnHideSearchWindowCommand {
			get {
				// Created on first access and reused after that.
				return _onHideSearchWindowCommand ?? (_onHideSearchWindowCommand = new STARelayCommand(ExecuteHideCommand));
			}
		}

		/// <summary>
		/// Ends search on every speaker that uses this view model's communicator, setting
		/// IsGlobalSearch false and showing the queue; grouped and surround entries are changed
		/// through their master speaker.
		/// </summary>
		private void ExecuteHideCommand(object parameter) {
			_speakers = SpeakerListViewModel.getInstance().Speakers;
			foreach (var speaker in _speakers) {
				if (speaker.Communicator != null && communicator.Equals(speaker.Communicator)) {
					if (speaker is GroupedSpeakerViewModel) {
						(((speaker as GroupedSpeakerViewModel).Master) as BaseSpeakerViewModel).IsGlobalSearch = false;
						(((speaker as GroupedSpeakerViewModel).Master) as BaseSpeakerViewModel).WindowState = SearchWindowState.Queue;
					} else if (speaker is SurroundViewModel) {
						(((speaker as SurroundViewModel).Master) as BaseSpeakerViewModel).IsGlobalSearch = false;
						(((speaker as SurroundViewModel).Master) as BaseSpeakerViewModel).WindowState = SearchWindowState.Queue;
					} else {
						(speaker as BaseSpeakerViewModel).IsGlobalSearch = false;
						(speaker as BaseSpeakerViewModel).WindowState = SearchWindowState.Queue;
					}
				}
			}
		}

		#region Enums
		/// <summary>
		/// Values 0 to 3 serve as indexes into _serviceItems and as the type string in queries,
		/// while all, which is 4, is the count of real categories and the category of nearby-device
		/// queries.
		/// </summary>
		private enum Category {
			song,
			artist,
			album,
			station,
			all
		}

		#endregion

	}
}
