/*
 * A view model for one browsing tab of the Anghami service. It turns XML list replies into typed
 * rows, tracks which track and playlist rows are ticked, and drives the add-to-playlist, create,
 * remove-from-playlist and delete-playlist requests. The constructor registers reply handlers by
 * name on the shared service view model and builds the window commands. Those commands open modal
 * windows whose DataContext is this object; the windows call back the completion and cancel
 * commands, which send requests through _service. Each reply handler checks result="ok", asks for
 * the current list again and shows a toast, reading itemscount and playlistname saved when the
 * request was sent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using WirelessAudio.PrimitivesMVVM;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using System.Windows;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Views.PlayListWindow;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Anghami;


namespace WirelessAudio.Services.Anghami.ViewModels
{
    /// <summary>
    /// A menu item whose rows can be ticked and whose visibility flags for the create, delete and
    /// add buttons are recomputed as rows arrive and as ticks change.
    /// </summary>
    public class ExploreNewMenuItem : BaseMenuItem
    {
        /// <summary>
        /// The same object handed to the base constructor, kept here so reply handlers can be
        /// registered on it.
        /// </summary>
        private ServiceBaseViewModel _serviceBaseViewModel;        
        
        public ExploreNewMenuItem(ServiceBaseViewModel service, int id, string name)
            : base(service, id, name)
        {
            _serviceBaseViewModel = service;
            // Replies named UserPlaylists fill PlaylistItems, which the playlist picker window
            // shows.
            _serviceBaseViewModel.RegisterCallBack("UserPlaylists", new XSTARelayCommand(OnUserPlaylistsResponse));
            RegisterPlaylistCallBacks();
            // These five commands are built eagerly, unlike CheckAllCommand and CheckOneCommand,
            // which are built on first read.
            AddToPlayListCommand = new RelayCommand(OnAddToPlayListCommand);
            AddToPlayListCompletedCommand = new RelayCommand(OnAddToPlayListCompletedCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            CreatePlayListCommand = new RelayCommand(OnCreatePlayListCommand);
            DeleteItemsCommand = new RelayCommand(OnDeleteItemsCommand);
        }

        // The Anghami player registers the same reply names; each request of this tab takes them back, so its reply comes here.
        private void RegisterPlaylistCallBacks()
        {
            _serviceBaseViewModel.RegisterCallBack("PlaylistAdded", new XSTARelayCommand(OnPlaylistAddedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistCreated", new XSTARelayCommand(OnPlaylistCreatedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistDeleted", new XSTARelayCommand(OnPlaylistDeletedResponse));
            _serviceBaseViewModel.RegisterCallBack("PlaylistRemoved", new XSTARelayCommand(OnPlaylistRemovedResponse));
        }

        /// <summary>
        /// True when the list has track rows but does not start with one, for example albums
        /// followed by tracks.
        /// </summary>
        private bool _hasTracks;
        public bool HasTracks
        {
            get { return _hasTracks; }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        /// <summary>
        /// True when the first row is a track, which this class treats as a track list such as the
        /// contents of a playlist.
        /// </summary>
        private bool _isPlayList;
        public bool IsPlayList
        {
            get
            {
                return _isPlayList;
            }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        

        /// <summary>
        /// After base processing, the create and delete buttons are collapsed and then recomputed.
        /// Any visibility that addItem set while rows were added is overwritten here.
        /// </summary>
        public override void ProcessListResponce(XElement root)
        {
            base.ProcessListResponce(root);

            IsCreatePlaylistButtonVisible = Visibility.Collapsed;
            IsDeleteButtonVisible = Visibility.Collapsed;
            // The create button returns only in the Playlists item type, and only when Category is
            // exactly "Playlists".
            if (CurrentItemType == ItemType.Playlists)
            {
                if (Category.Equals("Playlists"))
                {
                    IsCreatePlaylistButtonVisible = Visibility.Visible;
                }
                else
                {
                    IsCreatePlaylistButtonVisible = Visibility.Collapsed;
                }
            }

            // Grouping is judged from the second row's Category, where non-empty means grouped.
            // With zero or one row, UseGroups keeps its previous value.
            if (_listItems.Count > 1)
            {
                UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
            }
            // For example, [Album, Track, Track] gives IsPlayList false and HasTracks true.
            // [Track, Track] gives IsPlayList true and HasTracks false. An empty list gives false
            // for both.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
            HasTracks = (!IsPlayList && _listItems.Any(i => i is TrackListItem));
        }

        /// <summary>
        /// Maps the itemType code to a row class: 0 default, 1 track, 2 radio, 3 artist, 4 album, 7
        /// playlist. Other codes, such as 5 and 6, fall to a default row. IsTrackListItem ends up
        /// describing the last row added, and OnCheckOne and OnDeleteItemsCommand rely on it.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            // Each added row clears the select-all box and hides the create and delete buttons.
            // Case 7 turns the create button back on.
            IsAllSelected = false;
            IsCreatePlaylistButtonVisible = Visibility.Hidden;
            IsDeleteButtonVisible = Visibility.Hidden;
            switch (itemType)
            {
                case 0:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    IsTrackListItem = false;
                    break;
                case 1:
                    _listItems.Add(new TrackListItem(item, SetPlaySelectCommand, CheckOneCommand, RightClickPlayCommand));
                    IsTrackListItem = true;
                    break;
                case 2:
                    _listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand, CheckOneCommand));
                    IsTrackListItem = false;
                    break;
                case 3:
                    _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
                    IsTrackListItem = false;
                    break;
                case 4:
                    // Album numbers are shown only in categories listed in _albumNumeration.
                    _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand, null) { ShowNumber = _albumNumeration.Contains(Category) });
                    IsTrackListItem = false;
                    break;
                case 7:
                    _listItems.Add(new PlaylistItem(item, GetSelectRadioListCommand, CheckOneCommand, true));
                    IsTrackListItem = false;
                    IsCreatePlaylistButtonVisible = Visibility.Visible;
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    IsTrackListItem = false;
                    break;
            }
        }

        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get
            {
                return this._isAllSelected;
            }
            set
            {
                this._isAllSelected = value;
                this.OnPropertyChanged("IsAllSelected");
            }
        }

        private RelayCommand _checkAllCommand;
        public RelayCommand CheckAllCommand
        {
            get
            {
                if (this._checkAllCommand == null)
                {
                    this._checkAllCommand = new RelayCommand(OnCheckAll);
                }
                return this._checkAllCommand;
            }
            set
            {
                this._checkAllCommand = value;
            }
        }

        /// <summary>
        /// param is unboxed to bool, so the binding must pass a boolean. Only TrackListItem rows
        /// change. Playlists, albums and other rows keep their ticks.
        /// </summary>
        private void OnCheckAll(object param)
        {
            bool x = (bool)param;
            if (x == true)
            {
                int t = this._listItems.Count();
                for (int i = 0; i < t; i++)
                {
                    if (this._listItems[i] is TrackListItem)
                    {
                        this._listItems[i].IsSelected = true;
                    }
                }
                // Raised on this object under the name IsSelected, not on the individual rows.
                OnPropertyChanged("IsSelected");
            }
            if (x == false)
            {
                int t = this._listItems.Count();
                for (int i = 0; i < t; i++)
                {
                    if (this._listItems[i] is TrackListItem)
                    {
                        this._listItems[i].IsSelected = false;
                    }
                }
                OnPropertyChanged("IsSelected");
            }            
        }

        private RelayCommand _checkOneCommand;
        public RelayCommand CheckOneCommand
        {
            get
            {
                if (this._checkOneCommand == null)
                {
                    this._checkOneCommand = new RelayCommand(OnCheckOne);
                }
                return this._checkOneCommand;
            }
            set
            {
                this._checkOneCommand = value;
            }
        }

        /// <summary>
        /// The three checks together set IsAllSelected to true only when every track row is ticked.
        /// Any unticked track row clears it.
        /// </summary>
        private void OnCheckOne(object param)
        {
            if (this._listItems.OfType<TrackListItem>().All(x => x.IsSelected == true))
            {
                this.IsAllSelected = true;
            }
            else if (this._listItems.OfType<TrackListItem>().All(x => x.IsSelected == false))
            {
                this.IsAllSelected = false;
            }
            else if (this._listItems.OfType<TrackListItem>().Any(x => x.IsSelected == false))
            {
                this.IsAllSelected = false;
            }

            // In the Playlists view, the add button is hidden and delete targets either ticked
            // playlists or, inside a playlist, ticked tracks. Elsewhere, only the add-to-playlist
            // button can appear, and only while a track row is ticked.
            if (CurrentItemType == ItemType.Playlists)
            {
                IsAddPlaylistButtonVisible = Visibility.Hidden;
                // IsTrackListItem reflects the last row added, so it tells a list of playlists
                // from the tracks of one playlist.
                if (!IsTrackListItem)
                {
                    if (this._listItems.OfType<PlaylistItem>().Any(x => x.IsSelected == true))
                    {
                        IsDeleteButtonVisible = Visibility.Visible;
                    }
                    else
                    {
                        IsDeleteButtonVisible = Visibility.Hidden;
                        // With no playlist ticked, the create button is offered again in place of
                        // delete.
                        IsCreatePlaylistButtonVisible = Visibility.Visible;
                    }
                }
                else
                {
                    IsCreatePlaylistButtonVisible = Visibility.Hidden;
                    if (this._listItems.OfType<TrackListItem>().Any(x => x.IsSelected == true))
                    {
                        IsDeleteButtonVisible = Visibility.Visible;
                    }
                    else
                    {
                        IsDeleteButtonVisible = Visibility.Hidden;
                    }
                }
            }
            else
            {
                IsDeleteButtonVisible = Visibility.Hidden;
                IsCreatePlaylistButtonVisible = Visibility.Hidden;
                if (this._listItems.OfType<TrackListItem>().Any(x => x.IsSelected == true))
                {
                    IsAddPlaylistButtonVisible = Visibility.Visible;
                }
                else
                {
                    IsAddPlaylistButtonVisible = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The user's playlists for the picker window. OnUserPlaylistsResponse replaces the
        /// contents, and being observable lets the open window refresh.
        /// </summary>
        private ObservableCollection<_7DigitalPlaylist> _playlistItems = new ObservableCollection<_7DigitalPlaylist>();
        public ObservableCollection<_7DigitalPlaylist> PlaylistItems
        {
            get
            {
                return _playlistItems;
            }
        }

        /// <summary>
        /// param, when present, is a window to close first, such as the picker. A fresh
        /// NewPlaylistItem is set before the create dialog binds to it. ShowDialog blocks until
        /// that dialog closes.
        /// </summary>
        private void OnCreatePlayListCommand(object param)
        {
            if (param != null)
            {
                (param as Window).Close();
            }
            NewPlaylistItem = new _7DigitalPlaylist();
            CreatePlayListWindow createPlaylist = new CreatePlayListWindow { DataContext = this };
            createPlaylist.ShowDialog();
        }

        /// <summary>
        /// The request goes out before the modal picker opens, so its reply can fill PlaylistItems
        /// while the window is on screen.
        /// </summary>
        private void OnAddToPlayListCommand(object param)
        {
            _service.SendRequest(CPMRequestFactory.Get(
                    "GetMyPlaylists", 0, 25), ActionPriority.Normal, false);

            _7DigitalPlayListWindow playlistWindow = new _7DigitalPlayListWindow
            {
                DataContext = this
            };
            playlistWindow.ShowDialog();
        }

        /// <summary>
        /// A null root is ignored. The list is cleared and rebuilt only when the response element's
        /// result attribute is "ok". Every menuitem descendant becomes one playlist entry.
        /// </summary>
        private void OnUserPlaylistsResponse(XElement root)
        {
            if (root == null)
                return;

            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (result)
            {
                _playlistItems.Clear();
                var topmenu = root.Descendants("menuitem").Select(el => el).AsEnumerable();
                foreach (XElement item in topmenu)
                {
                    _playlistItems.Add(new _7DigitalPlaylist(item));
                }
                OnPropertyChanged("PlaylistItems");
            }
            else
                PopUpFactory.ToastMessage("Error in getting playlists.", 6000, 440, 160);
        }

        /// <summary>
        /// State passed from the command that sends a request to the reply handler's toast.
        /// </summary>
        string playlistname = string.Empty;
        int itemscount;
        /// <summary>
        /// multiparam is an object array. Element 0 is the target or new playlist, and element 1 is
        /// the window that raised the command, which chooses the request. The ContentID of every
        /// ticked row, not only tracks, becomes one "item" fragment. For example, two ticked rows
        /// give itemscount 2 and two fragments in str.
        /// </summary>
        private void OnAddToPlayListCompletedCommand(object multiparam)
        {
            RegisterPlaylistCallBacks();
            object[] parameter = multiparam as object[];
            object[] params2 = _listItems.Where(n => n.IsSelected == true).Select(n => (object)n.ContentID).ToArray();
            StringBuilder str = new StringBuilder();
            itemscount = 0;
            playlistname = string.Empty;
            foreach (var t in params2)
            {
                str.Append(CPMRequestFactory.Get("item", t));
                itemscount++;
            }
            if (parameter[1] != null && parameter[1] is _7DigitalPlayListWindow)
            {
                // The template comes back with placeholders, and string.Format fills them with the
                // playlist's ContentId and the item fragments.
                _service.SendRequest(string.Format(CPMRequestFactory.Get(
                    "AddToPlaylist", null), (parameter[0] as _7DigitalPlaylist).ContentId, str.ToString()), ActionPriority.Normal, false);
                playlistname = (parameter[0] as _7DigitalPlaylist).PlaylistName;
            }
            else if (parameter[1] != null && parameter[1] is CreatePlayListWindow)
            {
                // With nothing ticked, the create window sends CreatePlaylistWithoutItems with
                // just the name. In that case playlistname stays empty.
                if (params2.Count() > 0)
                {
                    _service.SendRequest(string.Format(CPMRequestFactory.Get(
                        "CreatePlaylist", null), (parameter[0] as _7DigitalPlaylist).PlaylistName, str.ToString()), ActionPriority.Normal, false);
                    playlistname = (parameter[0] as _7DigitalPlaylist).PlaylistName;
                }
                else
                    _service.SendRequest(CPMRequestFactory.Get(
                        "CreatePlaylistWithoutItems", (parameter[0] as _7DigitalPlaylist).PlaylistName), ActionPriority.Normal, false);
            }
            // The window in element 1 is closed whichever branch ran, including when it matched
            // neither window type.
            if (parameter[1] != null)
            {
                (parameter[1] as Window).Close();
            }
        }

        private void OnCancelCommand(object param)
        {
            if (param != null)
            {
                (param as Window).Close();
            }
        }

        /// <summary>
        /// itemscount is taken now for the later toast. IsTrackListItem decides between removing
        /// tracks from a playlist and deleting whole playlists. The request is sent only on Yes,
        /// and No does nothing.
        /// </summary>
        private void OnDeleteItemsCommand(object param)
        {
            RegisterPlaylistCallBacks();
            itemscount = _listItems.Where(n => n.IsSelected == true).Select(n => (object)n.ContentID).ToArray().Count();
            if (IsTrackListItem)
            {
                PopUpModel popUp = new PopUpModel(Resources.Common.Base_DELETE, "Delete selected Playlist(s)?");
                PopUpFactory.CreateQuestionDialogPopUp(popUp, EPopUpActions.Yes | EPopUpActions.No, () =>
                    {
                        // The ticked rows are read again here when Yes is chosen, so they reflect
                        // the selection at the moment of confirmation.
                        _service.SendRequest(
                            CPMRequestFactory.Get("RemoveFromPlaylist", _listItems.Where(n => n.IsSelected == true).Select(n => (object)n.ContentID).ToArray(), "item"),
                            ActionPriority.Normal, false);
                    }, () => { });
            }
            else
            {
                PopUpModel popUp = new PopUpModel(Resources.Common.Base_DELETE, Resources.Common.MyPC_PlaylistDeleteMsgAll);
                PopUpFactory.CreateQuestionDialogPopUp(popUp, EPopUpActions.Yes | EPopUpActions.No, () =>
                    {
                        _service.SendRequest(
                            CPMRequestFactory.Get("DeletePlaylist", _listItems.Where(n => n.IsSelected == true).Select(n => (object)n.ContentID).ToArray(), "item"),
                            ActionPriority.Normal, false);
                    }, () => { });
            }
        }

        /// <summary>
        /// On success, ItemsLoaded is set to the current row count and the current list is
        /// requested again. For example, 3 items added to a playlist named Road give "3 item(s)
        /// added to &lt;&lt;Road&gt;&gt;".
        /// </summary>
        private void OnPlaylistAddedResponse(XElement root)
        {
            if (root == null)
                return;

            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (result)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(CPMRequestFactory.Get(
                    "GetCurrentRadioList", 0, 30), ActionPriority.Normal, false);
                string toastMsg = "{0} item(s) added to <<{1}>>";
                PopUpFactory.ToastMessage(string.Format(toastMsg, itemscount, playlistname), 6000, 440, 160);
            }
            else
                PopUpFactory.ToastMessage("Failed to add items in playlist", 6000, 440, 160);
        }

        /// <summary>
        /// Same flow as the added reply, but the list is requested again with 200 in place of 30.
        /// The count in the toast comes from OnDeleteItemsCommand.
        /// </summary>
        private void OnPlaylistRemovedResponse(XElement root)
        {
            if (root == null)
                return;

            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (result)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(CPMRequestFactory.Get(
                    "GetCurrentRadioList", 0, 200), ActionPriority.Normal, false);
                string toastMsg = "{0} item(s) removed from playlist(s)";
                PopUpFactory.ToastMessage(string.Format(toastMsg, itemscount), 6000, 440, 160);
            }
            else
                PopUpFactory.ToastMessage("Failed to remove from playlist", 6000, 440, 160);
        }

        /// <summary>
        /// Same flow as the other replies, with a fixed toast that uses neither itemscount nor
        /// playlistname.
        /// </summary>
        private void OnPlaylistDeletedResponse(XElement root)
        {
            if (root == null)
                return;
            
            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (result)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(CPMRequestFactory.Get(
                    "GetCurrentRadioList", 0, 30), ActionPriority.Normal, false);
                PopUpFactory.ToastMessage("Playlist(s) deleted", 6000, 440, 160);
            }
            else
                PopUpFactory.ToastMessage("Failed to delete playlist", 6000, 440, 160);
        }

        /// <summary>
        /// Same flow as the deleted reply, with a fixed toast.
        /// </summary>
        private void OnPlaylistCreatedResponse(XElement root)
        {
            if (root == null)
                return;

            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
            if (result)
            {
                ItemsLoaded = ListItems.Count;
                _service.SendRequest(CPMRequestFactory.Get(
                    "GetCurrentRadioList", 0, 30), ActionPriority.Normal, false);
                PopUpFactory.ToastMessage("Playlist created", 6000, 440, 160);
            }
            else
                PopUpFactory.ToastMessage("Failed to create playlist", 6000, 440, 160);
        }
    }
}
