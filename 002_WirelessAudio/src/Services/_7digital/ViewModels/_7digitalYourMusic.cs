/*
 * Drives the "your music" browsing tab of the 7digital service: it turns list replies into typed
 * rows, tracks which rows are checked, and lets the user add checked items to a playlist, create a
 * playlist, or remove items and delete playlists. Each user action sends a request through the
 * service and opens a modal window or confirmation popup. The reply then comes back by name to one
 * of the callbacks registered here. Those callbacks show a toast and ask the service for the
 * current list again. The count and playlist name saved when a request is sent are the state
 * shared with the reply handlers, which read them to build the toast text.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Views.PlayListWindow;

#endregion

namespace WirelessAudio.Services._7digital.ViewModels {
    public class _7digitalYourMusic : BaseMenuItem {
        #region Services

        /// <summary>
        /// Kept so callbacks can be registered again before each playlist request, not only at
        /// construction.
        /// </summary>
        private ServiceBaseViewModel _serviceBaseViewModel;

        #endregion

        public _7digitalYourMusic(ServiceBaseViewModel service, int id, string name) : base(service, id, name) {
            _serviceBaseViewModel = service;

            // The reply to the "GetMyPlaylists" request sent by OnAddToPlayListCommand arrives
            // under this name and fills PlaylistItems.
            _serviceBaseViewModel.RegisterCallBack("UserPlaylists", new XSTARelayCommand(OnUserPlaylistsResponse));
            RegisterPlaylistCallBacks();

            AddToPlayListCommand = new RelayCommand(OnAddToPlayListCommand);
            AddToPlayListCompletedCommand = new RelayCommand(OnAddToPlayListCompletedCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            CreatePlayListCommand = new RelayCommand(OnCreatePlayListCommand);
            DeleteItemsCommand = new RelayCommand(OnDeleteItemsCommand);
        }

        // The 7digital player registers the same reply names; each request of this tab takes them back, so its reply comes here.
        private void RegisterPlaylistCallBacks() {
            _serviceBaseViewModel.RegisterCallBack("PlaylistAdded", new XSTARelayCommand(OnPlaylistAddedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistCreated", new XSTARelayCommand(OnPlaylistCreatedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistDeleted", new XSTARelayCommand(OnPlaylistDeletedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistRemoved", new XSTARelayCommand(OnPlaylistRemovedResponse));
        }

        #region Props

        /// <summary>
        /// True when the list mixes non-track rows with track rows; set only in
        /// ProcessListResponce.
        /// </summary>
        private bool _hasTracks;

        public bool HasTracks {
            get { return _hasTracks; }
            set {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        /// <summary>
        /// True when the list starts with a track, i.e. the tab is showing the contents of a single
        /// playlist or track list.
        /// </summary>
        private bool _isPlayList;

        public bool IsPlayList {
            get { return _isPlayList; }
            set {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        #endregion


        /// <summary>
        /// The visibility values set here come after the base call, so they overwrite whatever that
        /// call left. The create button is shown only in the Playlists item type when Category is
        /// exactly "Playlists".
        /// </summary>
        public override void ProcessListResponce(XElement root) {
            base.ProcessListResponce(root);
            IsCreatePlaylistButtonVisible = Visibility.Collapsed;
            IsDeleteButtonVisible = Visibility.Collapsed;
            if (CurrentItemType == ItemType.Playlists) {
                if (Category.Equals("Playlists")) {
                    IsCreatePlaylistButtonVisible = Visibility.Visible;
                }
                else {
                    IsCreatePlaylistButtonVisible = Visibility.Collapsed;
                }
            }
            // Grouping is decided from the second row; with 0 or 1 rows UseGroups keeps its
            // previous value. For example, if the row at index 1 has Category "Pop", UseGroups
            // becomes true; if it has an empty Category, it becomes false.
            if (_listItems.Count > 1) {
                UseGroups = ((DefaultListItem)_listItems[1]).Category == string.Empty ? false : true;
            }
            // Example: rows [playlist, track] give IsPlayList false and HasTracks true, while rows
            // [track, track] give IsPlayList true and HasTracks false.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem ? true : false;
            HasTracks = !IsPlayList && _listItems.Any(i => i is TrackListItem);
        }

        /// <summary>
        /// Called once per XML item. It resets the select-all box and hides the create and delete
        /// buttons on every add. It then wraps the element in the list-item class that matches
        /// itemType. IsTrackListItem is overwritten on each add, so after a batch it reflects the
        /// type of the last item added.
        /// </summary>
        protected override void addItem(XElement item, int itemType) {
            IsAllSelected = false;
            IsCreatePlaylistButtonVisible = Visibility.Hidden;
            IsDeleteButtonVisible = Visibility.Hidden;
            switch (itemType) {
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_MENU):
                _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                IsTrackListItem = false;
                break;
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_TRACK):
                _listItems.Add(new TrackListItem(item, SetPlaySelectCommand, CheckOneCommand, RightClickPlayCommand));
                IsTrackListItem = true;
                break;
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_RADIOSTATION):
                _listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand, CheckOneCommand));
                IsTrackListItem = false;
                break;
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_ARTIST):
                _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
                IsTrackListItem = false;
                break;
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_ALBUM):
                // Album rows show their numbers only when the current Category is contained in
                // _albumNumeration.
                _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand, null) {
                    ShowNumber = _albumNumeration.Contains(Category)
                });
                IsTrackListItem = false;
                break;
                case ((int)XSTAListItems.eServiceListItemTypes.XSTA_MENUITEMTYPE_PLAYLIST):
                _listItems.Add(new PlaylistItem(item, GetSelectRadioListCommand, CheckOneCommand, true));
                IsTrackListItem = false;
                // Any playlist row in the batch makes the create button visible again, after
                // earlier adds hid it.
                IsCreatePlaylistButtonVisible = Visibility.Visible;
                break;
                default:
                _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                IsTrackListItem = false;
                break;
            }
        }

        /// <summary>
        /// Bound to the header checkbox. CheckAll writes it from the view, and OnCheckOne
        /// recomputes it after each single-row change.
        /// </summary>
        public bool IsAllSelected {
            get { return _isAllSelected; }
            set {
                _isAllSelected = value;
                OnPropertyChanged(("IsAllSelected"));
            }
        }

        #region CheckOneCommand

        private RelayCommand _checkAllCommand;

        public RelayCommand CheckAllCommand {
            get {
                if (_checkAllCommand == null) {
                    _checkAllCommand = new RelayCommand((param) => this.OnCheckAll(param));
                }

                return _checkAllCommand;
            }
            set { _checkAllCommand = value; }
        }

        /// <summary>
        /// param is the header checkbox state and is cast straight to bool. Only TrackListItem rows
        /// are checked or cleared; menu, album, playlist and other rows keep their selection.
        /// </summary>
        private void OnCheckAll(object param) {
            var checkBoxState = (bool)param;
            if (checkBoxState) {
                for (int i = 0; i < _listItems.Count(); i++) {
                    if (_listItems[i] is TrackListItem) {
                        _listItems[i].IsSelected = true;
                    }
                }
                OnPropertyChanged("IsSelected");
            } else if (!checkBoxState) {
                for (int i = 0; i < _listItems.Count(); i++) {
                    if (_listItems[i] is TrackListItem) {
                        _listItems[i].IsSelected = false;
                    }
                }
                OnPropertyChanged("IsSelected");
            }
        }

        private RelayCommand _checkOneCommand;

        public RelayCommand CheckOneCommand {
            get {
                if (_checkOneCommand == null) {
                    _checkOneCommand = new RelayCommand((param) => this.OnCheckOne(param));
                }

                return _checkOneCommand;
            }
            set { _checkOneCommand = value; }
        }

        /// <summary>
        /// Runs after a row checkbox changes. All() is true on an empty sequence, so with no track
        /// rows IsAllSelected becomes true. With 3 tracks of which 2 are selected, the last branch
        /// sets it false.
        /// </summary>
        private void OnCheckOne(object param) {
            if (_listItems.OfType<TrackListItem>().All(x => x.IsSelected)) {
                IsAllSelected = true;
            } else if (_listItems.OfType<TrackListItem>().All(x => !x.IsSelected)) {
                IsAllSelected = false;
            } else if (_listItems.OfType<TrackListItem>().Any(x => !x.IsSelected)) {
                IsAllSelected = false;
            }
            // In the Playlists view, the add-to-playlist button is always hidden. A list of
            // playlists offers delete when any playlist is checked, and create otherwise. A list
            // of tracks inside a playlist hides create and offers delete when any track is
            // checked.
            if (CurrentItemType == ItemType.Playlists) {
                IsAddPlaylistButtonVisible = Visibility.Hidden;
                if (!IsTrackListItem) {
                    if (_listItems.OfType<PlaylistItem>().Any(x => x.IsSelected)) {
                        IsDeleteButtonVisible = Visibility.Visible;
                    } else {
                        IsDeleteButtonVisible = Visibility.Hidden;
                        IsCreatePlaylistButtonVisible = Visibility.Visible;
                    }
                } else {
                    IsCreatePlaylistButtonVisible = Visibility.Hidden;
                    if (_listItems.OfType<TrackListItem>().Any(x => x.IsSelected)) {
                        IsDeleteButtonVisible = Visibility.Visible;
                    } else {
                        IsDeleteButtonVisible = Visibility.Hidden;
                    }
                }
            } else {
                IsDeleteButtonVisible = Visibility.Hidden;
                IsCreatePlaylistButtonVisible = Visibility.Hidden;
                if (_listItems.OfType<TrackListItem>().Any(x => x.IsSelected)) {
                    IsAddPlaylistButtonVisible = Visibility.Visible;
                } else {
                    IsAddPlaylistButtonVisible = Visibility.Hidden;
                }
            }
        }

        #endregion

        #region PlayLists

        /// <summary>
        /// Target playlists offered in _7DigitalPlayListWindow; rebuilt on each "UserPlaylists"
        /// reply.
        /// </summary>
        private ObservableCollection<_7DigitalPlaylist> _playlistItems = new ObservableCollection<_7DigitalPlaylist>();

        public ObservableCollection<_7DigitalPlaylist> PlaylistItems {
            get { return _playlistItems; }
        }

        /// <summary>
        /// param is a window to close first, so the user can switch from the playlist picker to the
        /// create dialog. A fresh NewPlaylistItem is prepared for the dialog to bind to before it
        /// opens modally.
        /// </summary>
        private void OnCreatePlayListCommand(object param) {
            if (param != null) {
                (param as Window).Close();
            }
            NewPlaylistItem = new _7DigitalPlaylist();
            new CreatePlayListWindow { DataContext = this }.ShowDialog();

        }

        /// <summary>
        /// The request goes out before the modal window opens. Its reply then fills PlaylistItems
        /// while the dialog is showing, and the list refreshes through OnPropertyChanged.
        /// </summary>
        private void OnAddToPlayListCommand(object param) {
            _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("GetMyPlaylists", new object[] { 0, 25 }),
                                 Controllers.Communicators.ActionPriority.Normal, false);
            new _7DigitalPlayListWindow { DataContext = this }.ShowDialog();
        }

        /// <summary>
        /// A missing reply is ignored. A reply whose response result is not "ok" keeps the old list
        /// and shows an error toast.
        /// </summary>
        private void OnUserPlaylistsResponse(XElement root) {
            if (null == root) {
                return;
            }

            bool isOK = Services._Helpers.XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";

            if (isOK) {
                _playlistItems.Clear();
                // Each "menuitem" element anywhere under the reply becomes one playlist entry, in
                // document order.
                var items = from XElement el in root.Descendants("menuitem") select el;
                foreach (var xElement in items) {
                    _playlistItems.Add(new _7DigitalPlaylist(xElement));
                }
                OnPropertyChanged("PlaylistItems");
            } else
            {
                PopUpFactory.ToastMessage("Error in getting playlists.", 6000, 440, 160);
            }
        }

        /// <summary>
        /// multiparam is expected to be an object array: index 0 holds the chosen or new
        /// _7DigitalPlaylist, and index 1 holds the window that raised the command. The window's
        /// type decides whether items go to an existing playlist or a new one.
        /// </summary>
        private void OnAddToPlayListCompletedCommand(object multiparam) {
            RegisterPlaylistCallBacks();
            object[] param = multiparam as object[];
            // Every selected row counts here, not only tracks. Its ContentID becomes one "item"
            // fragment in sb.
            var selected =
                _listItems
                    .Where(n => n.IsSelected)
                    .Select((n) => n.ContentID)
                    .ToArray();
            var sb = new StringBuilder();
            // itemscount and playlistname are reset and then set for this request, so the reply
            // handler's toast describes this request. For example, 2 selected rows added to a
            // playlist named Mix give the toast "2 item(s) added to <<Mix>>".
            itemscount = 0;
            playlistname = string.Empty; 
            foreach (var el in selected) {
                sb.Append(_ServiceBase.CPMRequestFactory.Get("item", el));
                itemscount++;
            }
            if ((param[1] != null) && (param[1] is _7DigitalPlayListWindow)) {
                _service.SendRequest(
                    String.Format(_ServiceBase.CPMRequestFactory.Get("AddToPlaylist"),
                                  (param[0] as _7DigitalPlaylist).ContentId, sb),
                    Controllers.Communicators.ActionPriority.Normal, false);
                // The existing playlist is addressed by its ContentId, but the toast uses its
                // display name.
                playlistname = (param[0] as _7DigitalPlaylist).PlaylistName; 
            } else if ((param[1] != null) && (param[1] is CreatePlayListWindow)) {
                // With nothing selected, the create request takes only the name. In that case
                // playlistname stays empty, and the created-reply toast does not use it.
                if (selected.Count() > 0) {
                    _service.SendRequest(String.Format(_ServiceBase.CPMRequestFactory.Get("CreatePlaylist"),
                        (param[0] as _7DigitalPlaylist).PlaylistName, sb),
                                         Controllers.Communicators.ActionPriority.Normal, false);
                    playlistname = (param[0] as _7DigitalPlaylist).PlaylistName;
                } else {
                    _service.SendRequest(
                        _ServiceBase.CPMRequestFactory.Get("CreatePlaylistWithoutItems", (param[0] as _7DigitalPlaylist).PlaylistName), Controllers.Communicators.ActionPriority.Normal, false);
                }

            }
            // The dialog is closed after the request is queued. The user does not wait for the
            // reply, which arrives later as a toast.
            if (param[1] != null) {
                (param[1] as Window).Close();
            }
        }

        /// <summary>
        /// param is the dialog to close; nothing is sent.
        /// </summary>
        private void OnCancelCommand(object param) {
            if (param != null) {
                (param as Window).Close();
            }
        }

        #endregion

        #region Delete Selected Items

        /// <summary>
        /// itemscount is taken now, for the removed-reply toast. The IDs actually sent are
        /// collected again inside the Yes action, so they reflect the selection at the moment the
        /// user confirms. Choosing No sends nothing.
        /// </summary>
        private void OnDeleteItemsCommand(object param) {
            RegisterPlaylistCallBacks();
            var selected =
                _listItems
                    .Where(n => n.IsSelected)
                    .Select((n) => n.ContentID)
                    .ToArray();
            itemscount = selected.Count();
            // IsTrackListItem tells a playlist's track list from the list of playlists. Tracks are
            // removed from their playlist, and playlist rows are deleted as whole playlists.
            if (IsTrackListItem)
            {
                PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.Base_DELETE, "Delete selected Playlist(s)?"), Models.Enums.EPopUpActions.Yes | Models.Enums.EPopUpActions.No,
                    () => _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("RemoveFromPlaylist",
                        _listItems.Where(n => n.IsSelected).Select((n) => (object)n.ContentID).ToArray(), "item"), Controllers.Communicators.ActionPriority.Normal, false)
                    , () => { });   
            }
            else
            {
                PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.Base_DELETE, Common.MyPC_PlaylistDeleteMsgAll),
                    Models.Enums.EPopUpActions.Yes | Models.Enums.EPopUpActions.No, () => _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("DeletePlaylist",
                        _listItems.Where(n => n.IsSelected).Select((n) => (object)n.ContentID).ToArray(), "item"), Controllers.Communicators.ActionPriority.Normal, false)
                    , () => { }); 
            }
            
        }

        #endregion

        #region Item Added, Deleted to/from PlayList Responses

        /// <summary>
        /// On success, ItemsLoaded is set to the current row count and the current list is
        /// requested again with arguments 0 and 30. The toast uses itemscount and playlistname,
        /// which were saved when the add request was sent.
        /// </summary>
        private void OnPlaylistAddedResponse(XElement root)
        {
            if (null == root)
            {
                return;
            }
            bool isOK = Services._Helpers.XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (isOK)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("GetCurrentRadioList", new object[] { 0, 30 }),
                                     Controllers.Communicators.ActionPriority.Normal, false);
                string toastMessage = "{0} item(s) added to <<{1}>>";
                PopUpFactory.ToastMessage(string.Format(toastMessage, itemscount, playlistname), 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to add items in playlist", 6000, 440, 160);
            }
        }

        /// <summary>
        /// Same flow as the added reply, but the list is requested again with arguments 0 and 200.
        /// The toast reports the count taken before the delete confirmation.
        /// </summary>
        private void OnPlaylistRemovedResponse(XElement root)
        {
            if (null == root)
            {
                return;
            }
            bool isOK = Services._Helpers.XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (isOK)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("GetCurrentRadioList", new object[] { 0, 200 }),
                                Controllers.Communicators.ActionPriority.Normal, false);
                string toastMessage = "{0} item(s) removed from playlist(s)";
                PopUpFactory.ToastMessage(string.Format(toastMessage, itemscount), 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to remove from playlist", 6000, 440, 160);
            }
        }

        /// <summary>
        /// Deleting whole playlists reports no count; success reloads the list with arguments 0 and
        /// 30.
        /// </summary>
        private void OnPlaylistDeletedResponse(XElement root) {
            if (null == root) {
                return;
            }
            bool isOK = Services._Helpers.XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (isOK) {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("GetCurrentRadioList", new object[] { 0, 30 }),
                                     Controllers.Communicators.ActionPriority.Normal, false);
                PopUpFactory.ToastMessage("Playlist(s) deleted", 6000, 440, 160);
            } else {
                PopUpFactory.ToastMessage("Failed to delete playlist", 6000, 440, 160);
            }
        }

        /// <summary>
        /// Covers creation both with and without items; success reloads the list with arguments 0
        /// and 30.
        /// </summary>
        private void OnPlaylistCreatedResponse(XElement root) {
            if (null == root) {
                return;
            }
            bool isOK = Services._Helpers.XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (isOK) {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(_ServiceBase.CPMRequestFactory.Get("GetCurrentRadioList", new object[] { 0, 30 }),
                                     Controllers.Communicators.ActionPriority.Normal, false);
                PopUpFactory.ToastMessage("Playlist created", 6000, 440, 160);
            }                
            else {
                PopUpFactory.ToastMessage("Failed to create playlist", 6000, 440, 160);
            }
        }

        #endregion

        /// <summary>
        /// Backing field for IsAllSelected; starts unchecked.
        /// </summary>
        private bool _isAllSelected = false;

        /// <summary>
        /// Written when an add or delete request is prepared and read by the reply handlers. A
        /// second request sent before the first reply arrives replaces it.
        /// </summary>
        private int itemscount = 0;

        /// <summary>
        /// Name of the playlist the last add or create request targeted; read only by
        /// OnPlaylistAddedResponse.
        /// </summary>
        private string playlistname = string.Empty;

    }
}
