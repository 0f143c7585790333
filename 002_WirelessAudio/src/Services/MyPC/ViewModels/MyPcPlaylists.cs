/*
 * Keeps the app's My PC music playlists. User playlists and a favorites list are stored in one XML
 * file under the user's application-data folder. Each speaker also has an in-memory play queue,
 * which is mirrored to that speaker through DMS requests. One shared instance owns the XDocument,
 * builds playlist objects from its playlist elements, and saves the whole document after each
 * edit. Commands bound by the views call private handlers that open modal windows, ask for
 * confirmation through PopUpFactory, and send queue changes to the current speaker's DMS source
 * services, found through the SpeakerLocator application resource. Queue contents reported by a
 * speaker arrive in OnQueueListResponse, which rebuilds that speaker's queue on the Dispatcher
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.IO;
using WirelessAudio.Models;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.PlayListWindow;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Helpers;
using WirelessAudio.DMS.Controller;
using DMSLibWrapper;
using WirelessAudio.DMS.Helpers;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Models.Enums;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Services.Devices;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    /// <summary>
    /// Used as a singleton through Instance. The same object serves as DataContext for the playlist
    /// selection, creation and add-songs windows, so their bindings reach these commands and
    /// properties directly.
    /// </summary>
    public class MyPcPlaylists : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Static number appended to "New Playlist" to build default names, with no space between
        /// them: a value of 3 gives "New Playlist3". OnPLaylistCommand advances it until the name
        /// is free, AddSongsToPlay uses it for the queue's name, and AddFavoritesSongsToPlay also
        /// increments it.
        /// </summary>
        private static int _counter = 0;
        private string _appDataFolder = string.Empty;
        /// <summary>
        /// Full path of the playlists XML file. Every _xDoc.Save call in this class rewrites the
        /// whole document at this path.
        /// </summary>
        private string _playlistFilePath = string.Empty;
        private static string oldplaylistobjid = string.Empty;
        /// <summary>
        /// In-memory copy of the playlists file. Playlist objects are built from its playlist
        /// elements, and changes reach the disk only when a method here calls _xDoc.Save.
        /// </summary>
        private XDocument _xDoc;
        /// <summary>
        /// Queue size limit checked by ObjectDropExecute. When QueueSongCount has reached this
        /// value, a drop is refused and the toast shows this number.
        /// </summary>
        int MAX_QUEUE_SONGS = 20000;
        private PlayListWindow _selectPlaylistWindow;
        /// <summary>
        /// Songs waiting for the user to choose a target playlist. AddSongsToPlaylist and
        /// SaveQueueAsPlayListExecute set it. AddSongsToPlaylistExecute and OnPLaylistCommand read
        /// it once a playlist is picked.
        /// </summary>
        private List<MyPcBaseMusicListItem> _songsToAdd;
        private ICommand _addToPlayListCompletedCommand;
        /// <summary>
        /// Created lazily by Instance on first access; the constructor is private.
        /// </summary>
        private static MyPcPlaylists _instance = null;
        /// <summary>
        /// Set to true by both AddToQueueExecuteFromSearch overloads after they queue a search
        /// result. SetQueueListSearch sets it back to false once its call returns.
        /// </summary>
        private bool _isAddtoQueueFromSearch = false;
        private int itemscount = 0;
        public ServiceBaseViewModel _serviceBaseViewModel;
        private ICommand _cancelCommand;
        private ICommand _createPlaylistCommand;
        private ICommand _showPlaylistDetailsCommand;
        private ICommand _addSongsToPlaylistCommand;
        /// <summary>
        /// One queue per speaker, keyed by the speaker MAC string. ChangeQueueView chooses which
        /// entry is shown as QueuePlaylist, and OnQueueListResponse refills an entry from the
        /// speaker's reply.
        /// </summary>
        private Dictionary<string, MyPcQueuelist> songsQueueDictionary = new Dictionary<string, MyPcQueuelist>();
        /// <summary>
        /// Guards songsQueueDictionary. OnQueueListResponse takes it before switching to the
        /// Dispatcher for UI work, so that method may be called from a non-UI thread.
        /// </summary>
        private object dictLockObject = new object();
        public void Dispose()
        {
        }
        private string playlistname = string.Empty;

        /// <summary>
        /// Field initializers, such as the one for _playlistItems further down, run before this
        /// body. That is why LoadPlaylists can add to the collection from here.
        /// </summary>
        private MyPcPlaylists()
        {
            // Subscribes for the lifetime of the singleton, so thumbnails are refreshed whenever
            // the local media server moves to Running.
            DmsServerController.Instance.OnServerStatusChanged += new Action<DMSServerStatus, DMSServerStatus>(OnServerStatusChanged);

            // get the location of the playlist
            _appDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor Multiroom\\";
            // Both the folder and the file are created on demand below, so the first start finds a
            // valid document.
            _playlistFilePath = _appDataFolder + "MyPcPlaylists.xml";

            // check if the playlists file exists
            if (!Directory.Exists(_appDataFolder))
            {
                Directory.CreateDirectory(_appDataFolder);
            }
            // A new file gets an empty "playlists" root, so later Element("playlists") lookups
            // succeed. An existing file is parsed by LoadPlaylists, which loads it because _xDoc
            // is still null at this point.
            if (!File.Exists(_playlistFilePath))
            {
                _xDoc = new XDocument(new XElement("playlists"));
                _xDoc.Save(_playlistFilePath);
            }
            else
            {
                // load the playlists
                LoadPlaylists();
            }
        }

        /// <summary>
        /// Runs when the local media server's status changes; only the move to Running is handled.
        /// It asks the server for fresh item info for every song in the user playlists, the
        /// favorites and the current queue, and stores a new thumbnail name for each item found.
        /// Songs the server does not return as LMC_ItemInfo keep their old thumbnail.
        /// </summary>
        private void OnServerStatusChanged(DMSServerStatus oldStatus, DMSServerStatus newStatus)
        {
            if (newStatus == DMSServerStatus.Running)
            {
                if (_playlistItems != null)
                {
                    foreach (MyPcPlaylist pl in _playlistItems)
                    {
                        foreach (MyPcBaseMusicListItem obj in pl.SongList)
                        {
                            // The first six characters of a stored ObjectID are dropped before the
                            // lookup; the rest is the id the server's LMC_GetObjectInfo is queried
                            // with.
                            string oid = obj.ObjectID.Substring(6);
                            if (DmsServerController.Instance.LMC_GetObjectInfo(oid) is LMC_ItemInfo mytest)
                            {
                                // Only the last path segment of the decoded album-art URI is kept.
                                // For example, ".../art/41.jpg" becomes "41.jpg". If the URI has
                                // no '/', the whole decoded string is kept.
                                obj.Thumbnail = EncodingHelper.ToNormalEncoding(mytest.albumArtUri).Split('/').ToList().LastOrDefault();
                            }
                        }
                    }
                }
                if (_favoritePlaylist != null)
                {
                    foreach (MyPcBaseMusicListItem obj in _favoritePlaylist.SongList)
                    {
                        string oid = obj.ObjectID.Substring(6);
                        if (DmsServerController.Instance.LMC_GetObjectInfo(oid) is LMC_ItemInfo mytest)
                        {
                            obj.Thumbnail = EncodingHelper.ToNormalEncoding(mytest.albumArtUri).Split('/').ToList().LastOrDefault();
                        }
                    }
                }
                if (_queuePlaylist != null)
                {
                    foreach (MyPcBaseMusicListItem obj in _queuePlaylist.SongList)
                    {
                        string oid = obj.ObjectID.Substring(6);
                        if (DmsServerController.Instance.LMC_GetObjectInfo(oid) is LMC_ItemInfo mytest)
                        {
                            obj.Thumbnail = EncodingHelper.ToNormalEncoding(mytest.albumArtUri).Split('/').ToList().LastOrDefault();
                        }
                    }
                }

                // The song items were changed in place, so these notifications prompt bound views
                // to read the three lists again.
                OnPropertyChanged("PlaylistItems");
                OnPropertyChanged("FavoritePlaylist");
                OnPropertyChanged("QueuePlaylist");
            }
        }

        /// <summary>
        /// Builds the playlist objects from the file. The element recognized as favorites becomes
        /// FavoritePlaylist; every other playlist element goes into _playlistItems, so favorites
        /// never count toward HasNoPlaylists.
        /// </summary>
        private void LoadPlaylists()
        {
            if (_xDoc == null)
            {
                _xDoc = XDocument.Load(_playlistFilePath);
            }

            IEnumerable<XElement> plist = _xDoc.Element("playlists").Elements("playlist");
            foreach (var el in plist)
            {
                // Only the value of the element's last attribute is checked. Elements created in
                // this class list objectid first and name second, so this tests the name. An
                // element whose name is "FavoritesPlaylist" is treated as favorites.
                if (!el.LastAttribute.Value.Equals("FavoritesPlaylist"))
                {
                    _playlistItems.Add(new MyPcPlaylist(el, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand));
                }
                else
                {
                    FavoritePlaylist = new MyPcPlaylist(el, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);
                }
            }

            HasNoPlaylists = (_playlistItems.Count == 0);
        }

        public string SturtUpPlaylist { get; set; }

        /// <summary>
        /// Writes the backing fields directly and raises both notifications itself, so
        /// SelectedPlaylist's setter notification is not triggered a second time.
        /// </summary>
        private void ShowPlaylist(MyPcPlaylist playlist)
        {
            if (playlist != null)
            {
                _selectedPlaylist = playlist;
                _isRoot = false;

                OnPropertyChanged("SelectedPlaylist");
                OnPropertyChanged("IsRoot");
            }
        }

        #region Select Playlist

        /// <summary>
        /// A new PlayListWindow is created on every call and bound to this instance. ShowDialog
        /// blocks, so the caller continues only after the user closes the window.
        /// </summary>
        private void ShowSelectPlaylistWindow()
        {
            _selectPlaylistWindow = new PlayListWindow();
            _selectPlaylistWindow.DataContext = this;
            _selectPlaylistWindow.ShowDialog();
        }

        /// <summary>
        /// Accepts any Window passed as the command parameter. A null parameter does nothing.
        /// </summary>
        private void CloseSelectPlaylistWindow(object param)
        {
            if (param != null)
            {
                (param as Window).Close();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if there are not playlists to display
        /// </summary>
        private bool _hasNoPlaylists = true;
        /// <summary>
        /// True while the list of playlists is shown rather than one playlist's songs. ShowPlaylist
        /// clears it, and ShowPlaylistDetailsExecute or RemoveFromFavlistExecute set it again.
        /// </summary>
        private bool _isRoot = true;

        /// <summary>
        /// Collection of all the playlists
        /// </summary>
        private ObservableCollection<MyPcPlaylist> _playlistItems = new ObservableCollection<MyPcPlaylist>();

        public bool IsAddtoQueueFromSearch
        {
            get { return _isAddtoQueueFromSearch; }
            set
            {
                _isAddtoQueueFromSearch = value;
                OnPropertyChanged("IsAddtoQueueFromSearch");
            }
        }

        /// <summary>
        /// Songs to put into the next playlist created through the create dialog.
        /// CreateListForItemsToBeAddedInPLaylist and SaveQueueAsPlayListExecute fill it.
        /// OnAddToPlayListCompletedCommand or AddSelectedSongsToPlaylist drain it.
        /// </summary>
        private List<MyPcBaseMusicListItem> selectedItemsToBeAddedInPlaylist = new List<MyPcBaseMusicListItem>();
        /// <summary>
        /// Bound to the create-playlist dialog. CreatePlaylistExecute and
        /// AddSelectedSongsToPlaylist replace it with a fresh object so the dialog opens empty.
        /// </summary>
        private BasePlaylist _newPlaylistItem = new BasePlaylist();

        /// <summary>
        /// Handles confirmation in the create-playlist dialog. The parameter is an object array:
        /// the BasePlaylist holding the typed name, then the dialog window. The window is closed
        /// first, then a new playlist element with a fresh GUID is added to the document.
        /// </summary>
        private void OnAddToPlayListCompletedCommand(object multiparam)
        {
            if (multiparam != null)
            {
                var param = multiparam as object[];

                if (param[1] != null) (param[1] as Window).Close();
                BasePlaylist pl = param[0] as WirelessAudio.Models.BasePlaylist;
                // CheckNameAvailable returns true when the name is already taken, so a duplicate
                // name ends the command with nothing created.
                if (CheckNameAvailable(pl.PlaylistName))
                {
                    return;
                }
                XElement root = _xDoc.Element("playlists");
                XElement playlist = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", pl.PlaylistName));
                if (root != null)
                {
                    root.Add(playlist);
                }

                MyPcPlaylist playlist1 = new MyPcPlaylist(playlist, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);
                SelectedPlaylist = playlist1;
                if (_addToPlaylistMenuItems != null)
                {
                    _addToPlaylistMenuItems.Add(playlist1);
                }

                // A fresh MyPcSourceViewModel is built here only to look at
                // CurrentSelectedItem.ListItems.Count.
                MyPcSourceViewModel audioSrv = new WirelessAudio.Services._ChiefViewModels.MyPcSourceViewModel(this.CurrentCommunicator, false);
                // When songs are already pending, or the source has nothing listed, the playlist
                // is added to PlaylistItems, filled from the pending list and saved at once.
                // Otherwise an add-songs window is opened so the user can pick songs.
                if (selectedItemsToBeAddedInPlaylist.Count > 0 || audioSrv.CurrentSelectedItem.ListItems.Count == 0)
                {
                    PlaylistItems.Add(playlist1);
                    OnPropertyChanged("PlaylistItems");
                    // The pending items are added as they are, not cloned, and the list is then
                    // cleared for the next use.
                    selectedItemsToBeAddedInPlaylist.ForEach(e => playlist1.AddSong(e));
                    string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                    selectedItemsToBeAddedInPlaylist.Clear();
                    _xDoc.Save(_playlistFilePath);
                    WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
                }
                else
                {
                    // On this path the new playlist is stored only in SelectedPlaylist and the
                    // menu. AddSelectedSongsToPlaylist is the method here that later puts
                    // SelectedPlaylist into PlaylistItems and saves the document.
                    MyPcSourceViewModel src = new WirelessAudio.Services._ChiefViewModels.MyPcSourceViewModel(this.CurrentCommunicator, false);
                    WirelessAudio.Views.PlayListWindow.AddSongsWindow _addSongsWindows = new WirelessAudio.Views.PlayListWindow.AddSongsWindow();
                    _addSongsWindows.Owner = Application.Current.MainWindow;
                    _addSongsWindows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    _addSongsWindows.DataContext = src;
                    _addSongsWindows.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Adds clones of the given songs to the favorites list. The favorites element is created
        /// on first use. The parameter named playlist only serves as a local for the new list; a
        /// value passed in is overwritten. Editing mode of every user playlist is switched off
        /// first.
        /// </summary>
        public void AddFavoritesSongsToPlay(List<MyPcBaseMusicListItem> songs, MyPcPlaylist playlist = null)
        {
            foreach (var pl in PlaylistItems)
            {
                pl.IsEditing = false;
            }
            XElement root = _xDoc.Element("playlists");
            if (FavoritePlaylist == null)
            {
                string nameOld = "FavoritesPlaylist";
                string name = nameOld;

                // The name "FavoritesPlaylist" is what LoadPlaylists looks for to recognize this
                // element after a restart.
                XElement playlistElement = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", name));

                if (root != null)
                {
                    root.Add(playlistElement);
                }
                _counter++;

                playlist = new MyPcPlaylist(playlistElement, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);
                FavoritePlaylist = playlist;

            }

            // Favorites are not in PlaylistItems, but they are offered in the add-to-playlist
            // menu. The Contains check avoids listing them twice.
            if (_addToPlaylistMenuItems != null && !_addToPlaylistMenuItems.Contains(FavoritePlaylist))
            {
                _addToPlaylistMenuItems.Add(FavoritePlaylist);
            }
            HasNoPlaylists = _playlistItems.Count == 0;

            // Clones are stored, so the favorites list and the caller's items do not share
            // objects.
            songs.ForEach(e => FavoritePlaylist.AddSong((MyPcBaseMusicListItem)e.Clone()));

            _xDoc.Save(_playlistFilePath);

            if (songs != null && songs.Count > 0)
            {
                string addedToMessage = Common.SavePresetStation_Content;
                WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);


            }
        }
        /// <summary>
        /// Appends songs to the current queue and sends the new ones to the speaker. If no queue
        /// exists yet, one is created for the local media server (DeviceUDN = DmsHelper.DmsUid).
        /// Its element is not attached to the playlists root, so the queue is never written to the
        /// file. The caller's list is modified: songs already in the queue are removed from it.
        /// </summary>
        public void AddSongsToPlay(List<MyPcBaseMusicListItem> songs, MyPcQueuelist playlist = null)
        {
            foreach (var pl in PlaylistItems)
            {
                pl.IsEditing = false;
            }
            XElement root = _xDoc.Element("playlists");

            if (QueuePlaylist == null)
            {
                string name = "New Playlist";
                string countername = _counter.ToString();

                XElement playlistElement = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", name + countername));
                _counter++;

                playlist = new MyPcQueuelist(playlistElement, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);
                playlist.DeviceUDN = DmsHelper.DmsUid;

                QueuePlaylist = playlist;
            }

            // Duplicates are matched by ObjectID. The inner loop runs backwards so that RemoveAt
            // does not shift items not yet checked. For example, a queue holding A and a list [A,
            // B] leaves [B].
            foreach (MyPcBaseMusicListItem item in QueuePlaylist.SongList)
            {
                for (int i = songs.Count - 1; i >= 0; i--)
                {
                    if (item != null && songs.ElementAt(i).ObjectID.Equals(item.ObjectID))
                    {
                        songs.RemoveAt(i);
                    }
                }
            }
            HasNoPlaylists = _playlistItems.Count == 0;

            songs.ForEach(e => { QueuePlaylist.AddSong(e); });

            IsSongList = true;
            // After the local add, the current player's playlist pane is shown if that player is a
            // MyPcPlayerViewModel.
            SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
            MyPcPlayerViewModel viewModel = locator.CurrentPlayer as MyPcPlayerViewModel;
            if (viewModel != null)
            {
                viewModel.IsPlayListVisible = true;
            }
            // Only the songs that remained after de-duplication are sent, and they are addressed
            // to the local media server's service.
            SetQueueList(songs.ToList<object>(), DmsHelper.DmsUid);
        }
        /// <summary>
        /// The single-argument call resolves to the AddToQueueExecuteFromSearch(Object) overload,
        /// which sets IsAddtoQueueFromSearch to true. The flag is then reset here.
        /// </summary>
        public void SetQueueListSearch(WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem song)
        {

            AddToQueueExecuteFromSearch(song);
            IsAddtoQueueFromSearch = false;
        }
        /// <summary>
        /// With no target playlist, the songs are kept in _songsToAdd and the selection window
        /// opens, where AddSongsToPlaylistExecute or OnPLaylistCommand finish the job. With a
        /// target, clones are added, saved, the playlist is opened, and a toast confirms.
        /// </summary>
        public void AddSongsToPlaylist(List<MyPcBaseMusicListItem> songs, MyPcPlaylist playlist = null)
        {
            if (playlist == null)
            {
                // no playlist selected, ask user to create one
                _songsToAdd = songs;
                ShowSelectPlaylistWindow();
            }
            else
            {
                songs.ForEach(e => playlist.AddSong((MyPcBaseMusicListItem)e.Clone()));

                _xDoc.Save(_playlistFilePath);
                ShowPlaylist(playlist);
                string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
            }
        }

        public bool HasNoPlaylists
        {
            get { return _hasNoPlaylists; }
            set
            {
                _hasNoPlaylists = value;
                OnPropertyChanged("HasNoPlaylists");
            }
        }

        /// <summary>
        /// Computed from PlaylistItems on each read and never notified. Bindings that need updates
        /// use HasNoPlaylists, which methods here set after adding or removing playlists.
        /// </summary>
        public bool NoPlaylists
        {
            get
            {
                if (this.PlaylistItems.Count == 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsRoot
        {
            get { return _isRoot; }
            set
            {
                _isRoot = value;
                OnPropertyChanged("IsRoot");
            }
        }

        #region New Playlist

        /// <summary>
        /// Creates a playlist with the first free default name. It adds the new playlist to the
        /// document, PlaylistItems and the menu, selects it, puts it in editing mode so the user
        /// can rename it, and saves. With openAndRename, it also closes the selection window and
        /// fills the playlist with the given song or, if none is given, with _songsToAdd.
        /// </summary>
        private MyPcPlaylist OnPLaylistCommand(bool openAndRename = false, MyPcSongListItem song = null)
        {
            // stop editing other playlists
            foreach (var pl in PlaylistItems)
            {
                pl.IsEditing = false;
            }

            XElement root = _xDoc.Element("playlists");

            string name = "New Playlist";
            string countername = _counter.ToString();

            // Loops while the name is taken. For example, with _counter 0 and "New Playlist0"
            // existing, the counter goes to 1 and "New Playlist1" is tried. Because _counter is
            // static, the next call starts from the last number used.
            while (CheckNameAvailable(name + countername))
            {
                _counter++;
                name = "New Playlist";
                countername = _counter.ToString();
            }

            XElement playlist = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", name + countername));
            if (root != null)
            {
                root.Add(playlist);
            }


            MyPcPlaylist myPlaylist = new MyPcPlaylist(playlist, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);
            PlaylistItems.Add(myPlaylist);
            SelectedPlaylist = myPlaylist;
            if (_addToPlaylistMenuItems != null)
            {
                _addToPlaylistMenuItems.Add(myPlaylist);
            }

            if (openAndRename)
            {
                // close playlist selection window
                if (_selectPlaylistWindow != null && _selectPlaylistWindow.IsLoaded)
                {
                    // Setting DialogResult on a window shown with ShowDialog closes it and returns
                    // false to the ShowSelectPlaylistWindow caller.
                    _selectPlaylistWindow.DialogResult = false;
                }
                CloseSelectPlaylistWindow(null);

                // Songs from _songsToAdd are added without cloning, unlike in
                // AddSongsToPlaylistExecute.
                if (song == null)
                {
                    _songsToAdd.ForEach(e => myPlaylist.AddSong(e));
                }
                else
                {
                    myPlaylist.AddSong(song);
                }
                myPlaylist.IsEditing = true;
            }
            else
            {
                myPlaylist.IsEditing = true;
            }

            HasNoPlaylists = _playlistItems.Count == 0;

            _xDoc.Save(_playlistFilePath);
            return myPlaylist;
        }

        #endregion

        #region Create playlist

        public ICommand AddToPlayListCompletedCommand
        {
            get
            {
                return _addToPlayListCompletedCommand ?? (_addToPlayListCompletedCommand = new RelayCommand(this.OnAddToPlayListCompletedCommand));
            }
        }

        /// <summary>
        /// The first access runs the constructor, which subscribes to server status events and
        /// reads or creates the playlists file.
        /// </summary>
        public static MyPcPlaylists Instance
        {
            get
            {
                return _instance ?? (_instance = new MyPcPlaylists());
            }
        }

        ICommand _createPlaylistFromMenuSearchCommand;
        public ICommand CreatePlaylistFromMenuSearchCommand
        {
            get
            {
                return _createPlaylistFromMenuSearchCommand ?? (_createPlaylistFromMenuSearchCommand = new RelayCommand((e) => { CreatePlaylistSearchExecute(e); }));
            }
        }
        /// <summary>
        /// Handles "add to playlist" from a search result menu. The parameter is an array: the
        /// target (a MyPcPlaylist, or any other non-null object meaning "new playlist") and the
        /// search song. The search song is converted into a MyPcBaseMusicListItem tied to the local
        /// media server.
        /// </summary>
        private void CreatePlaylistSearchExecute(Object param)
        {
            object[] songlist = param as object[];
            MyPcBaseMusicListItem _item = null;
            if (songlist != null)
            {
                object target = songlist[0];
                WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem searchSong = songlist[1] as WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem;
                if (target == null || searchSong == null)
                {
                    return;
                }
                if (target != null && searchSong != null)
                {
                    string OBJECT_ID = searchSong.ObjectID;
                    string Title = searchSong.Title;
                    string Artist = searchSong.Artist;
                    string Thumbnail = searchSong.Thumbnail;
                    string TimeLength = searchSong.TimeLength;
                    string Album = searchSong.Album;
                    string Dmsuid = DmsHelper.DmsUid;
                    // The item's select command points at the queue's play command when a queue
                    // exists, so choosing the item later plays it from the queue.
                    _item = new MyPcBaseMusicListItem(null, searchSong.ObjectID, Dmsuid) { Title = Title, Artist = Artist, ItemSelectCommand = QueuePlaylist != null ? QueuePlaylist.PlayPlaylistCommand : null, Thumbnail = Thumbnail, TimeLength = TimeLength, Album = Album };

                }
                List<MyPcBaseMusicListItem> playlist = new List<MyPcBaseMusicListItem>();
                if (playlist != null)
                {
                    playlist.Add(_item);
                }

                if (target is MyPcPlaylist)
                {
                    MyPcPlaylists.Instance.AddSongsToPlaylist(playlist, target as MyPcPlaylist);
                }
                else
                {

                    if (playlist.Count > 0)
                    {
                        // The item is staged as pending first; the create dialog opened next then
                        // lets OnAddToPlayListCompletedCommand add it to the new playlist.
                        MyPcPlaylists.Instance.CreateListForItemsToBeAddedInPLaylist(playlist);
                        MyPcPlaylists.Instance.CreatePlayListCommand.Execute(null);
                    }
                }

            }
        }

        private ObservableCollection<object> _addToPlaylistMenuItems;

        /// <summary>
        /// Filled from _playlistItems on first read only. After that, methods here keep it in step
        /// by hand when they create or remove playlists, and favorites are added to it as well.
        /// </summary>
        public ObservableCollection<object> AddToPlaylistMenuItems
        {

            get
            {
                if (_addToPlaylistMenuItems == null)
                {
                    _addToPlaylistMenuItems = new ObservableCollection<object>();

                    foreach (var pl in _playlistItems)
                    {
                        _addToPlaylistMenuItems.Add(pl);
                    }

                }

                return _addToPlaylistMenuItems;
            }
        }

        public ICommand SaveQueueAsPlayListCommand
        {
            get
            {
                return _saveQueueAsPlayListCommand ?? (_saveQueueAsPlayListCommand = new RelayCommand((e) => { SaveQueueAsPlayListExecute(); }));
            }
        }

        /// <summary>
        /// Initializes a playlist from the queue's song list
        /// </summary>
        public void SaveQueueAsPlayListExecute()
        {
            if (QueuePlaylist != null)
            {
                _songsToAdd = QueuePlaylist.SongList.ToList();
                foreach (MyPcBaseMusicListItem obj in _songsToAdd)
                {
                    if(string.IsNullOrWhiteSpace(obj.TimeLength))
                    {
                        // Durations and albums the queue did not carry are read from the local
                        // media server, again using the ObjectID without its first six characters.
                        string oid = obj.ObjectID.Substring(6);
                        if (DmsServerController.Instance.LMC_GetObjectInfo(oid) is LMC_ItemInfo mytest)
                        {
                            obj.TimeLength = ServiceHelper.MillisecondsToPlaytime(mytest.duration);
                            obj.Album = EncodingHelper.ToNormalEncoding(mytest.album);
                        }
                    }
                }
                // The same list object is now held by _songsToAdd and
                // selectedItemsToBeAddedInPlaylist.
                selectedItemsToBeAddedInPlaylist = _songsToAdd;
                ShowSelectPlaylistWindow();
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(CloseSelectPlaylistWindow));
            }
        }

        /// <summary>
        /// Clear empties the old list object itself before the field is replaced. Any other field
        /// still holding that object, such as _songsToAdd after SaveQueueAsPlayListExecute, sees it
        /// empty afterwards.
        /// </summary>
        public void CreateListForItemsToBeAddedInPLaylist(List<MyPcBaseMusicListItem> selectedList)
        {
            selectedItemsToBeAddedInPlaylist.Clear();
            selectedItemsToBeAddedInPlaylist = selectedList;

        }

        public ICommand CreatePlayListCommand
        {
            get
            {
                return _createPlaylistCommand ?? (_createPlaylistCommand = new RelayCommand(CreatePlaylistExecute));
            }
        }

        public BasePlaylist NewPlaylistItem
        {
            get { return _newPlaylistItem; }
            set { _newPlaylistItem = value; OnPropertyChanged("NewPlaylistItem"); }
        }

        /// <summary>
        /// If called from the playlist selection window, that window is closed first. Then the
        /// create dialog opens modally with a fresh NewPlaylistItem. HasNoPlaylists is refreshed
        /// after the dialog returns, because a playlist may have been created while it was open.
        /// </summary>
        public void CreatePlaylistExecute(object param)
        {
            if (param != null && param is PlayListWindow)
            {
                (param as Window).Close();
            }

            CreatePlayListWindow creatPlaylist = new CreatePlayListWindow();
            creatPlaylist.DataContext = this;
            NewPlaylistItem = new BasePlaylist();
            creatPlaylist.ShowDialog();
            HasNoPlaylists = _playlistItems.Count == 0;
        }

        /// <summary>
        /// Returns true when a user playlist already has this exact name. Favorites are not
        /// searched because they are not in PlaylistItems.
        /// </summary>
        private bool CheckNameAvailable(string name)
        {
            foreach (var item in this.PlaylistItems)
            {
                if (item.Name == name)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        public ICommand ShowPlaylistDetailsCommand
        {
            get
            {
                return _showPlaylistDetailsCommand ?? (_showPlaylistDetailsCommand = new RelayCommand(e => ShowPlaylistDetailsExecute(e)));
            }
        }

        /// <summary>
        /// The parameter must be a boxed bool, since it is cast directly. Leaving the details view
        /// also clears the select-all state of the playlist that was open.
        /// </summary>
        public void ShowPlaylistDetailsExecute(object param)
        {
            IsRoot = (bool)param;
            if (SelectedPlaylist != null)
            {
                SelectedPlaylist.IsAllSelected = false;
            }
        }
        #region Properties
        private bool _isSelectedPlaylistEditing = false;

        public bool IsSelectedPlaylistEditing
        {
            get
            {
                return _isSelectedPlaylistEditing;
            }
            set
            {
                _isSelectedPlaylistEditing = value;
                OnPropertyChanged("IsSelectedPlaylistEditing");
            }
        }

        private MyPcPlaylist _selectedPlaylist;

        /// <summary>
        /// Set from outside this class. SendSongsMoveRequest enqueues on it, and a new
        /// MyPcSourceViewModel receives it in OnAddToPlayListCompletedCommand.
        /// </summary>
        public WirelessAudio.Controllers.Communicators.ISpeakerCommunicator CurrentCommunicator { get; set; }
        public MyPcPlaylist SelectedPlaylist
        {
            get { return _selectedPlaylist; }
            set { _selectedPlaylist = value; OnPropertyChanged("SelectedPlaylist"); }
        }

        private MyPcQueuelist _queuePlaylist;

        /// <summary>
        /// The queue shown for the current speaker. ChangeQueueView and OnQueueListResponse replace
        /// it with that speaker's entry from songsQueueDictionary.
        /// </summary>
        public MyPcQueuelist QueuePlaylist
        {
            get { return _queuePlaylist; }
            set
            {
                _queuePlaylist = value;
                OnPropertyChanged("QueuePlaylist");
            }
        }
        private bool _isSongList = false;

        public bool IsSongList
        {
            get { return _isSongList; }
            set
            {
                _isSongList = value;
                OnPropertyChanged("IsSongList");
            }
        }
        private MyPcPlaylist _favoritePlaylist;

        public MyPcPlaylist FavoritePlaylist
        {
            get { return _favoritePlaylist; }
            set { _favoritePlaylist = value; OnPropertyChanged("FavoritePlaylist"); }
        }


        public ObservableCollection<MyPcPlaylist> PlaylistItems
        {
            get { return _playlistItems; }
            set
            {
                _playlistItems = value;
                OnPropertyChanged("PlaylistItems");
            }
        }

        public ICommand AddSongsToPlaylistCommand
        {
            get
            {
                return _addSongsToPlaylistCommand ?? (_addSongsToPlaylistCommand = new STARelayCommand((e) => { AddSongsToPlaylistExecute(e); }));
            }
        }

        /// <summary>
        /// Runs when a playlist is chosen in the selection window. Clones of _songsToAdd go into
        /// that playlist and are saved. The window is closed whether or not anything was added.
        /// </summary>
        public void AddSongsToPlaylistExecute(object param)
        {
            MyPcPlaylist playlist = param as MyPcPlaylist;
            if (playlist != null && _songsToAdd != null)
            {
                _songsToAdd.ForEach(e => playlist.AddSong((MyPcBaseMusicListItem)e.Clone()));

                _xDoc.Save(_playlistFilePath);

                string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
            }

            CloseSelectPlaylistWindow(_selectPlaylistWindow);

        }

        /// <summary>
        /// Completes the add-songs path of OnAddToPlayListCompletedCommand. Clones of the pending
        /// items go into SelectedPlaylist, which is then listed in PlaylistItems. The pending list
        /// and the selection are cleared, and the document is saved even when nothing was selected.
        /// </summary>
        public void AddSelectedSongsToPlaylist()
        {
            if (SelectedPlaylist != null)
            {

                selectedItemsToBeAddedInPlaylist.ForEach(e => SelectedPlaylist.AddSong((MyPcBaseMusicListItem)e.Clone()));
                PlaylistItems.Add(SelectedPlaylist);
                OnPropertyChanged("PlaylistItems");

                string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                selectedItemsToBeAddedInPlaylist.Clear();
                SelectedPlaylist = null;
                WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);

            }

            _xDoc.Save(_playlistFilePath);
            NewPlaylistItem = new BasePlaylist();

        }

        #endregion

        #region HideQueueCommand

        private ICommand _hideQueueCommand;

        public ICommand HideQueueCommand
        {
            get
            {
                return _hideQueueCommand ?? (_hideQueueCommand = new RelayCommand((e) => { HideQueueFunction(); }));
            }
        }

        private void HideQueueFunction()
        {
            // the pane beside the sources shows while the current speaker's Queue toggle is on
            var speaker = (Application.Current.FindResource("SpeakerLocator") as SpeakerLocator).CurrentSpeaker as BaseSpeakerViewModel;
            // The "as" casts leave the toggle unchanged when the current speaker is not a
            // BaseSpeakerViewModel.
            if (speaker != null) speaker.IsToggleChecked = false;
        }

        #endregion

        #region ClearCommand

        private ICommand _clearPlaylistCommand;

        public ICommand ClearPlaylistCommand
        {
            get
            {
                return _clearPlaylistCommand ?? (_clearPlaylistCommand = new RelayCommand((e) => { ClearAllPlaylist(); }));
            }
        }
        /// <summary>
        /// Removes the given songs, matched by ObjectID, from favorites and saves. The loop stops
        /// at the first matching favorite and returns right after changing SongList, so the foreach
        /// never continues over a changed collection.
        /// </summary>
        public void RemoveFromFavorite(List<MyPcBaseMusicListItem> songs)
        {

            if (FavoritePlaylist == null)
            {
                return;
            }
            if (FavoritePlaylist.SongList.Count <= 0)
            {
                return;
            }
            foreach (MyPcBaseMusicListItem item in FavoritePlaylist.SongList)
            {

                if (songs.Count > 0 && songs.Any(s => s.ObjectID.Equals(item.ObjectID)))
                {
                    FavoritePlaylist.SongList.Remove(item);

                    if (_addToPlaylistMenuItems != null && !_addToPlaylistMenuItems.Contains(FavoritePlaylist))
                    {
                        _addToPlaylistMenuItems.Add(FavoritePlaylist);
                    }

                    // All favorites matching any given song go through RemoveSong. The ToList
                    // snapshot lets RemoveSong change SongList while this runs.
                    FavoritePlaylist.SongList.Where(s => songs.Any(e => e.ObjectID.Equals(s.ObjectID))).ToList().ForEach(s => FavoritePlaylist.RemoveSong(s));
                    FavoritePlaylist.RemoveSong(item);

                    _xDoc.Save(_playlistFilePath);

                    string addedToMessage = Common.COM_TV_SID_REMOVED_FROM_FAVORITES;
                    WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);

                    return;
                }
            }

        }
        /// <summary>
        /// After the user confirms, every queue song is removed through OnSongRemove in removeAll
        /// mode. The first song is passed only because that method needs some song for its index
        /// and server lookups. IsSongList turns false once the queue is empty.
        /// </summary>
        private void ClearAllPlaylist()
        {
            if (QueuePlaylist == null)
            {
                return;
            }
            if (QueuePlaylist.SongList.Count == 0)
            {
                return;
            }
            Action action = new Action(() =>
            {
                OnSongRemove(QueuePlaylist.SongList.ElementAt(0), true);
                if (QueuePlaylist.SongList.Count <= 0)
                {
                    IsSongList = false;
                }
            });
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.MyPC_PlaylistDelete, Common.HTS_SID_REMOVE_ALL_SELECTED_SOGNS), EPopUpActions.Yes | EPopUpActions.No, action, null);
        }

        #endregion

        #region RemovePlaylistCommand

        private ICommand _removePlaylistCommand;

        public ICommand RemovePlaylistCommand
        {
            get
            {
                return _removePlaylistCommand ?? (_removePlaylistCommand = new RelayCommand((e) => { RemovePlaylistExecute(); }));
            }
        }

        /// <summary>
        /// After confirmation, every playlist marked IsSelected is removed from the document,
        /// PlaylistItems and the menu. The document is then saved and the selection cleared.
        /// </summary>
        private void RemovePlaylistExecute()
        {
            Action action = new Action(() =>
            {
                // ToList takes a snapshot first, because PlaylistItems is the collection being
                // filtered and is changed inside the loop.
                _playlistItems.Where(pl => pl.IsSelected).ToList().ForEach(delegate(MyPcPlaylist x)
                {
                    x.RemovePlaylist();
                    PlaylistItems.Remove(x);
                    if (_addToPlaylistMenuItems != null)
                    {
                        _addToPlaylistMenuItems.Remove(x);
                    }
                });
                _xDoc.Save(_playlistFilePath);
                HasNoPlaylists = _playlistItems.Count == 0;
                SelectedPlaylist = null;
            });
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.MyPC_PlaylistDelete, Common.MyPC_PlaylistDeleteMsgAll), EPopUpActions.Yes | EPopUpActions.No, action, null);

        }

        #endregion

        #region EditPlaylistNameCommand

        private ICommand _editPlaylistNameCommand;

        public ICommand EditPlaylistNameCommand
        {
            get
            {
                return _editPlaylistNameCommand ?? (_editPlaylistNameCommand = new RelayCommand((e) => { EditNameExecute(e); }));
            }
        }

        private void EditNameExecute(object param)
        {
            MyPcPlaylist playlist = param as MyPcPlaylist;
            if (playlist != null)
            {
                playlist.IsEditing = true;
            }
        }
        #endregion


        #region SongRemoveCommand
        private ICommand _songRemoveCommand;
        public ICommand SongRemoveCommand
        {
            get
            {
                return _songRemoveCommand ?? (_songRemoveCommand = new RelayCommand((e) => { OnSongRemove(e); }));
            }

        }
        /// <summary>
        /// Removes queue songs both on the speaker and locally. With removeAll false, only the
        /// given song's index is sent, with count 1. With removeAll true, the index of every queue
        /// item is collected and sent in one request, and the items are then removed locally. Only
        /// the first DMS service that is a DevicesSourceViewModel or MyPcSourceViewModel acts.
        /// </summary>
        private void OnSongRemove(object song, bool removeAll = false)
        {

            List<int> removeList = new List<int>();
            // The index is taken before any removal; in single mode it is the only entry in
            // removeList.
            int songIndex = QueuePlaylist.SongList.IndexOf(song as MyPcBaseMusicListItem);
            string dmsudn = (song as MyPcBaseMusicListItem).Dmsuid;

            if (!removeAll)
            {
                removeList.Add(songIndex);
            }
            else
            {
                removeList.Clear();
            }
            SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;

            IDevice devPart = (IDevice)((IDevice)locator.CurrentSpeaker);
            BaseSpeakerViewModel src = devPart as BaseSpeakerViewModel;

            if (src != null)
            {
                // The services are those of the current speaker from SpeakerLocator, and the
                // request carries the queue's last reported sequence count.
                foreach (IServiceBase service in ((IDevice)locator.CurrentSpeaker as BaseSpeakerViewModel).Sources.DMSServices)
                {
                    if (service != null)
                    {
                        if (service is DevicesSourceViewModel)
                        {
                            int index = 0;
                            foreach (var item in QueuePlaylist.SongList)
                            {
                                if (removeAll)
                                {
                                    string udn = item.Dmsuid;
                                    // In removeAll mode, index counts the items visited. When it
                                    // reaches SongList.Count, every index has been collected and
                                    // the batch request is sent.
                                    index++;
                                }
                                if ((service as DevicesSourceViewModel).Model != null)
                                {
                                    if (!removeAll)
                                    {
                                        // In single mode for a DevicesSourceViewModel with a
                                        // model, only the speaker request is sent here, and the
                                        // loop ends after the first item.
                                        service.SendRequest(RequestsFactoryDms.RemoveSongFromMultiQueue(int.Parse(QueuePlaylist.SesquenceCount), 1, removeList), ActionPriority.Normal);
                                        break;
                                    }
                                    else
                                    {
                                        songIndex = QueuePlaylist.SongList.IndexOf(item);
                                        removeList.Add(songIndex);
                                    }
                                }
                                if (index >= QueuePlaylist.SongList.Count)
                                {
                                    if (removeAll)
                                    {
                                        service.SendRequest(RequestsFactoryDms.RemoveSongFromMultiQueue(int.Parse(QueuePlaylist.SesquenceCount), removeList.Count, removeList), ActionPriority.Normal);

                                        // Local removal runs from the highest collected index
                                        // down. For example, with indices [0, 1, 2] it removes 2,
                                        // then 1, then 0, so the earlier indices still point to
                                        // the right items. The break follows at once, so the
                                        // foreach does not continue over the changed list.
                                        for (int i = removeList.Count - 1; i >= 0; i--)
                                        {
                                            QueuePlaylist.SongList.RemoveAt(removeList[i]);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if (service is MyPcSourceViewModel)
                        {
                            // Same flow for the local media server's source, except that single
                            // mode also removes the song locally before returning.
                            int index = 0;
                            foreach (var item in QueuePlaylist.SongList)
                            {
                                if (removeAll)
                                {
                                    string udn = item.Dmsuid;

                                    index++;
                                }
                                if (!removeAll)
                                {
                                    (service as MyPcSourceViewModel).SendRequest(RequestsFactoryDms.RemoveSongFromMultiQueue(int.Parse(QueuePlaylist.SesquenceCount), 1, removeList), ActionPriority.Normal);
                                    QueuePlaylist.SongList.Remove(song as MyPcBaseMusicListItem);
                                    return; // the speaker has one queue: the media servers after My PC send no second delete
                                }
                                else
                                {
                                    songIndex = QueuePlaylist.SongList.IndexOf(item);
                                    removeList.Add(songIndex);
                                }
                                if (index >= QueuePlaylist.SongList.Count)
                                {
                                    if (removeAll)
                                    {
                                        (service as MyPcSourceViewModel).SendRequest(RequestsFactoryDms.RemoveSongFromMultiQueue(int.Parse(QueuePlaylist.SesquenceCount), removeList.Count, removeList), ActionPriority.Normal);

                                        for (int i = removeList.Count - 1; i >= 0; i--)
                                        {
                                            QueuePlaylist.SongList.RemoveAt(removeList[i]);
                                        }
                                        break;
                                    }
                                }
                            }

                        }



                    }
                }
            }
        }

        #endregion
        #region RenamePlaylistCommand

        private ICommand _renamePlaylistCommand;

        public ICommand RenamePlaylistCommand
        {
            get
            {
                return _renamePlaylistCommand ?? (_renamePlaylistCommand = new RelayCommand((e) => { RenamePlaylistExecute(e); }));
            }
        }

        /// <summary>
        /// The parameter is an array: the playlist, the new name, and an optional bool. A third
        /// value of false means editing was cancelled, so editing is closed and nothing is renamed.
        /// </summary>
        private void RenamePlaylistExecute(object param)
        {
            object[] commandParams = (object[])param;

            if (commandParams != null)
            {
                MyPcPlaylist playlist = commandParams[0] as MyPcPlaylist;

                if (commandParams.Count() == 3 && commandParams[2] is bool && (bool)commandParams[2] == false)
                {
                    playlist.IsEditing = false;
                    return;
                }

                string name = commandParams[1].ToString();
                // Names containing "New Playlist" skip the duplicate check. Any other name that
                // already belongs to a user playlist ends the command silently, with editing mode
                // left as it was.
                if (name.IndexOf("New Playlist") == -1)
                {
                    foreach (MyPcPlaylist pl in PlaylistItems)
                        if (pl.Name == name) return;
                }

                if (playlist != null)
                {
                    // Renames only when the name is non-empty and differs from the current one,
                    // then saves. Otherwise editing mode is closed.
                    if (name != playlist.Name && !string.IsNullOrEmpty(name))
                    {
                        playlist.RenamePlaylist(name);
                        _xDoc.Save(_playlistFilePath);
                    }
                    else
                    {
                        playlist.IsEditing = false;
                    }
                }
            }
        }

        #endregion

        #region RenameOpenedPlaylistCommand

        private ICommand _renameOpenedPlaylistCommand;

        public ICommand RenameOpenedPlaylistCommand
        {
            get
            {
                return _renameOpenedPlaylistCommand ?? (_renameOpenedPlaylistCommand = new RelayCommand((e) => { RenameOpenedPlaylistExecute(e); }));
            }
        }

        /// <summary>
        /// Renames the playlist currently open, using the second entry of the parameter array. It
        /// requires only a non-empty name different from the current one. Editing mode of the open
        /// playlist is switched off in either case.
        /// </summary>
        private void RenameOpenedPlaylistExecute(object param)
        {
            object[] commandParams = (object[])param;

            if (commandParams != null)
            {
                string name = commandParams[1].ToString();

                if (!string.IsNullOrEmpty(name) && _selectedPlaylist != null && name != _selectedPlaylist.Name)
                {
                    _selectedPlaylist.RenamePlaylist(name);
                    _xDoc.Save(_playlistFilePath);

                    IsSelectedPlaylistEditing = false;
                }
                else
                {
                    IsSelectedPlaylistEditing = false;
                }
            }
        }

        #endregion

        #region RemoveFromPlaylistCommand

        private ICommand _removeFromPlaylistCommand;

        public ICommand RemoveFromPlaylistCommand
        {
            get
            {
                // This command and the ones below are enabled only while the open playlist, or
                // favorites for the Fav variants, has at least one checked song.
                return _removeFromPlaylistCommand ?? (_removeFromPlaylistCommand = new STARelayCommand((e) => { RemoveFromPlaylistExecute(); },
                (p) => { return _selectedPlaylist != null && _selectedPlaylist.SongList.Any(song => song.IsSelected); }));
            }
        }

        #endregion

        #region AddToPlaylistCommand

        private ICommand _addToPlaylistCommand;

        public ICommand AddToPlaylistCommand
        {
            get
            {
                return _addToPlaylistCommand ?? (_addToPlaylistCommand = new RelayCommand((e) => { AddToPlaylistExecute(e); },
                (p) => { return _selectedPlaylist != null && _selectedPlaylist.SongList.Any(e => e.IsSelected); }));
            }
        }


        /// <summary>
        /// With no target given, AddSongsToPlaylist opens the modal selection window. The checked
        /// songs are unchecked only after that window closes.
        /// </summary>
        private void AddToPlaylistExecute(object param)
        {
            AddSongsToPlaylist(_selectedPlaylist.SongList.Where(e => e.IsSelected).ToList());

            foreach (MyPcBaseMusicListItem item in _selectedPlaylist.SongList)
            {
                item.IsSelected = false;
            }
        }

        #endregion

        #region AddToQueueCommand from menu in Search
        private ICommand _addToQueueCommandFromSearch;

        public ICommand AddToQueueCommandFromSearch
        {
            get
            {
                return _addToQueueCommandFromSearch ?? (_addToQueueCommandFromSearch = new RelayCommand((e) => { AddToQueueExecuteFromSearch(e); }));
            }
        }

        /// <summary>
        /// Queues one search result and then sends the whole queue to the given device's
        /// communicator. When no queue exists, AddSongsToPlay creates it and already sends the new
        /// song, so the final SetQueueList sends the full list again.
        /// </summary>
        public void AddToQueueExecuteFromSearch(object param, IDevice dev=null)
        {
            if (param != null)
            {
                var selectedSong = param as WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem;
                MyPcBaseMusicListItem songToBeAdd = null;

                if (selectedSong != null)
                {
                    string OBJECT_ID = selectedSong.ObjectID;
                    string Title = selectedSong.Title;
                    string Artist = selectedSong.Artist;
                    string Thumbnail = selectedSong.Thumbnail;
                    string TimeLength = selectedSong.TimeLength;
                    string Dmsuid = DmsHelper.DmsUid;
                    // Album is not copied on this path, unlike CreatePlaylistSearchExecute and
                    // AddToFavFromSearchExecute.
                    songToBeAdd = new MyPcBaseMusicListItem(null, OBJECT_ID, Dmsuid) { Title = Title, Artist = Artist, ItemSelectCommand = QueuePlaylist != null ? QueuePlaylist.PlayPlaylistCommand : null, Thumbnail = Thumbnail, TimeLength = TimeLength };
                }

                if (songToBeAdd != null)
                {
                    if (QueuePlaylist != null)
                    {
                        QueuePlaylist.AddSong(songToBeAdd);
                        string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
                    }
                    else
                    {
                        List<MyPcBaseMusicListItem> play = new List<MyPcBaseMusicListItem>();
                        if (play != null)
                        {
                            play.Add(songToBeAdd);
                        }

                        AddSongsToPlay(play);
                        string addedToMessagess = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessagess,1500);
                    }
                }
                IsAddtoQueueFromSearch = true;
                SetQueueList(_queuePlaylist.SongList.ToList<object>(), dev);
            }
        }
        /// <summary>
        /// Same as the overload above, but the whole queue is sent through the local media server's
        /// source service. Both the search command and SetQueueListSearch bind to this overload,
        /// because a call with one argument prefers it over the overload with an optional
        /// parameter.
        /// </summary>
        public void AddToQueueExecuteFromSearch(Object param)
        {
            if (param != null)
            {
                var selectedSong = param as WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem;
                MyPcBaseMusicListItem songToBeAdd = null;

                if (selectedSong != null)
                {
                    string OBJECT_ID = selectedSong.ObjectID;
                    string Title = selectedSong.Title;
                    string Artist = selectedSong.Artist;
                    string Thumbnail = selectedSong.Thumbnail;
                    string TimeLength = selectedSong.TimeLength;
                    string Dmsuid = DmsHelper.DmsUid;
                    songToBeAdd = new MyPcBaseMusicListItem(null, OBJECT_ID, Dmsuid) { Title = Title, Artist = Artist, ItemSelectCommand = QueuePlaylist != null ? QueuePlaylist.PlayPlaylistCommand : null, Thumbnail = Thumbnail, TimeLength = TimeLength };
                }

                if (songToBeAdd != null)
                {
                    if (QueuePlaylist != null)
                    {
                        QueuePlaylist.AddSong(songToBeAdd);
                        string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage,1500);
                    }
                    else
                    {
                        List<MyPcBaseMusicListItem> play = new List<MyPcBaseMusicListItem>();
                        if (play != null)
                        {
                            play.Add(songToBeAdd);
                        }

                        AddSongsToPlay(play);
                        string addedToMessagess = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessagess,1500);
                    }

                }
                IsAddtoQueueFromSearch = true;
                SetQueueList(QueuePlaylist.SongList.ToList<object>(), DmsHelper.DmsUid);
            }
        }

        #endregion

        #region AddtoFavoriteCommand from Search
        private ICommand _addToFavFromSearchCommand;

        public ICommand AddToFavFromSearchCommand
        {
            get
            {
                return _addToFavFromSearchCommand ?? (_addToFavFromSearchCommand = new RelayCommand((e) => { AddToFavFromSearchExecute(e); }));
            }
        }

        /// <summary>
        /// Adds one search result to favorites. When favorites exist, the song is added without
        /// cloning and saved here. Otherwise AddFavoritesSongsToPlay creates the list, adds a clone
        /// and saves.
        /// </summary>
        private void AddToFavFromSearchExecute(object param)
        {
            if (param != null)
            {
                var selectedSong = param as WirelessAudio.Services.GlobalSearch.Models.MyPcBaseMusicListItem;
                MyPcBaseMusicListItem songToBeAdd = null;

                if (selectedSong != null)
                {
                    string OBJECT_ID = selectedSong.ObjectID;
                    string Title = selectedSong.Title;
                    string Artist = selectedSong.Artist;
                    string Thumbnail = selectedSong.Thumbnail;
                    string TimeLength = selectedSong.TimeLength;
                    string Album = selectedSong.Album;
                    string Dmsuid = DmsHelper.DmsUid;
                    songToBeAdd = new MyPcBaseMusicListItem(null, OBJECT_ID, Dmsuid) { Title = Title, Artist = Artist, ItemSelectCommand = QueuePlaylist != null ? QueuePlaylist.PlayPlaylistCommand : null, Thumbnail = Thumbnail, TimeLength = TimeLength, Album = Album };
                }

                if (songToBeAdd != null)
                {
                    if (FavoritePlaylist != null)
                    {
                        FavoritePlaylist.AddSong(songToBeAdd);
                        _xDoc.Save(_playlistFilePath);
                        string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
                    }
                    else
                    {
                        List<MyPcBaseMusicListItem> fav = new List<MyPcBaseMusicListItem>();
                        if (fav != null)
                        {
                            fav.Add(songToBeAdd);
                        }

                        // AddFavoritesSongsToPlay shows its own toast for a non-empty list, so two
                        // toasts are shown on this path.
                        AddFavoritesSongsToPlay(fav);
                        string addedToMessagess = Common.HTS_SID_ADDED_TO_YOUR_PLAYLIST;
                        WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessagess);
                    }

                }
            }
        }

        #endregion

        #region AddtoQueueCommand
        private ICommand _addToQueueCommand;

        public ICommand AddToQueueCommand
        {
            get
            {
                return _addToQueueCommand ?? (_addToQueueCommand = new RelayCommand((e) => { AddToQueueExecute(e); },
                (p) => { return _selectedPlaylist != null && _selectedPlaylist.SongList.Any(x => x.IsSelected); }));
            }
        }


        /// <summary>
        /// AddSongsToPlay may strip songs already queued from the list it gets; the toast is shown
        /// regardless.
        /// </summary>
        private void AddToQueueExecute(object param)
        {
            AddSongsToPlay(_selectedPlaylist.SongList.Where(e => e.IsSelected).ToList());
            string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
            WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
        }

        #endregion
        #region RemoveCommand

        private ICommand _removeCommand;

        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new RelayCommand((e) => { RemoveExecute(e); },
                (p) => { return _selectedPlaylist != null && _selectedPlaylist.SongList.Any(x => x.IsSelected); }));
            }
        }
        /// <summary>
        /// After confirmation, the checked songs of the open playlist are removed and saved. The
        /// ToList snapshot allows RemoveSong to change SongList during the loop.
        /// </summary>
        private void RemoveExecute(object param)
        {
            Action action = new Action(() =>
            {
                _selectedPlaylist.SongList.Where(s => s.IsSelected).ToList().ForEach(e => _selectedPlaylist.RemoveSong(e));
                _xDoc.Save(_playlistFilePath);
                OnPropertyChanged("PlaylistItems");
                OnPropertyChanged("SelectedPlaylist");
            });
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.MyPC_PlaylistDelete, Common.HTS_SID_REMOVE_ALL_SELECTED_SOGNS), EPopUpActions.Yes | EPopUpActions.No, action, null);
        }


        #endregion

        #region PlayCheckedCommand
        private ICommand _playCheckedCommand;
        public ICommand PlayCheckedCommand
        {
            get
            {
                return _playCheckedCommand ?? (_playCheckedCommand = new RelayCommand((e) => { PlayCheckedExecute(e); },
                 (p) => { return _selectedPlaylist != null && _selectedPlaylist.SongList.Any(x => x.IsSelected); }));
            }

        }
        /// <summary>
        /// Plays the checked songs of the open playlist on the current speaker. They are queued
        /// through AddSongsToPlay, then a play request for the full checked list is sent through
        /// the local media server's source, and the queue list is set to the same songs.
        /// </summary>
        private void PlayCheckedExecute(object param)
        {
            List<object> songs = new List<object>();
            foreach (var item in _selectedPlaylist.SongList)
            {
                if (item != null)
                {
                    MyPcBaseMusicListItem aux = item as MyPcBaseMusicListItem;
                    if (aux.IsSelected)
                    {
                        songs.Add(aux);
                    }
                }
            }
            // A new list is passed, so the de-duplication inside AddSongsToPlay leaves songs
            // untouched. The play request therefore still includes checked songs that were already
            // queued.
            AddSongsToPlay(_selectedPlaylist.SongList.Where(e => e.IsSelected).ToList());

            {
                SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                IDevice devPart = (IDevice)((IDevice)locator.CurrentSpeaker);

                BaseSpeakerViewModel src = devPart as BaseSpeakerViewModel;

                if (src != null)
                {
                    foreach (IServiceBase service in ((IDevice)locator.CurrentSpeaker as BaseSpeakerViewModel).Sources.DMSServices)
                    {
                        if (service != null)
                        {
                            if (service is MyPcSourceViewModel)
                            {
                                if (songs.Count <= 0)
                                {
                                    break;
                                }

                                (service as MyPcSourceViewModel).SendRequest(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, songs.Count, DmsHelper.DmsUid, ref songs, DmsHelper.DMSDeviceName()), ActionPriority.Normal);
                                // songs is passed by ref to the request factory above, so this
                                // call sees whatever that factory left in it.
                                Instance.SetQueueList(songs, DmsHelper.DmsUid);
                                break;
                            }
                        }
                    }
                }
                if (this.SelectedPlaylist != null)
                {
                    // The first checked song gets the focus mark. First would throw with nothing
                    // checked, which the command's CanExecute rules out.
                    this.SelectedPlaylist.SetFocuSong(this.SelectedPlaylist.SongList.First(e => e.IsSelected).ObjectID,true);
                }
                if (src is BaseSpeakerViewModel && (src as BaseSpeakerViewModel).Player != null)
                {
                    (src as BaseSpeakerViewModel).Player.IsPlayListVisible = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Like RemoveExecute, but once the playlist is empty its select-all flag is also cleared.
        /// </summary>
        private void RemoveFromPlaylistExecute()
        {
            Action action = new Action(() =>
            {
                _selectedPlaylist.SongList.Where(s => s.IsSelected).ToList().ForEach(e => _selectedPlaylist.RemoveSong(e));
                if (_selectedPlaylist.SongList.Count == 0)
                {
                    _selectedPlaylist.IsAllSelected = false;
                }
                _xDoc.Save(_playlistFilePath);
                OnPropertyChanged("PlaylistItems");
                OnPropertyChanged("SelectedPlaylist");

            });
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.MyPC_PlaylistDelete, Common.HTS_SID_REMOVE_ALL_SELECTED_SOGNS), EPopUpActions.Yes | EPopUpActions.No, action, null);
        }

        #region RemoveFromFavCommand

        private ICommand _removeFromFavCommand;

        public ICommand RemoveFromFavCommand
        {
            get
            {
                // FavoritePlaylist and _favoritePlaylist read the same field.
                return _removeFromFavCommand ?? (_removeFromFavCommand = new STARelayCommand((e) => { RemoveFromFavlistExecute(); },
                (p) => { return FavoritePlaylist != null && _favoritePlaylist.SongList.Any(song => song.IsSelected); }));
            }
        }

        #endregion

        #region AddToFavCommand
        private ICommand _addToFavPlaylistCommand;

        public ICommand AddToFavPlaylistCommand
        {
            get
            {
                return _addToFavPlaylistCommand ?? (_addToFavPlaylistCommand = new RelayCommand((e) => { AddToFavPlaylistExecute(e); },
                (p) => { return _favoritePlaylist != null && _favoritePlaylist.SongList.Any(e => e.IsSelected); }));
            }
        }


        /// <summary>
        /// Copies checked favorites into a user playlist chosen in the modal selection window, then
        /// unchecks them.
        /// </summary>
        private void AddToFavPlaylistExecute(object param)
        {
            AddSongsToPlaylist(_favoritePlaylist.SongList.Where(e => e.IsSelected).ToList());

            foreach (MyPcBaseMusicListItem item in _favoritePlaylist.SongList)
            {
                item.IsSelected = false;
            }
        }

        #endregion
        #region AddToQueueCommand

        private ICommand _addToFavQueueCommand;

        public ICommand AddToFavQueueCommand
        {
            get
            {
                return _addToFavQueueCommand ?? (_addToFavQueueCommand = new RelayCommand((e) => { AddToFavQueueExecute(e); },
                (p) => { return _favoritePlaylist != null && _favoritePlaylist.SongList.Any(x => x.IsSelected); }));
            }
        }


        private void AddToFavQueueExecute(object param)
        {
            AddSongsToPlay(_favoritePlaylist.SongList.Where(e => e.IsSelected).ToList());
            string addedToMessage = Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
            WirelessAudio.Helpers.PopUpFactory.ToastMessage(addedToMessage);
        }

        #endregion

        #region PlayFavouriteCheckedCommand
        private ICommand _playFavCheckedCommand;
        public ICommand PlayFavCheckedCommand
        {
            get
            {
                return _playFavCheckedCommand ?? (_playFavCheckedCommand = new RelayCommand((e) => { PlayFavCheckedExecute(e); },
                 (p) => { return _favoritePlaylist != null && _favoritePlaylist.SongList.Any(x => x.IsSelected); }));
            }

        }
        /// <summary>
        /// Favorites counterpart of PlayCheckedExecute, with the same order: queue, play request,
        /// queue list, focus, and showing the pane.
        /// </summary>
        private void PlayFavCheckedExecute(object param)
        {
            List<object> songs = new List<object>();
            foreach (var item in _favoritePlaylist.SongList)
            {
                if (item != null)
                {
                    MyPcBaseMusicListItem aux = item as MyPcBaseMusicListItem;
                    if (aux.IsSelected)
                    {
                        songs.Add(aux);
                    }
                }
            }
            AddSongsToPlay(_favoritePlaylist.SongList.Where(e => e.IsSelected).ToList());

            {
                SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                IDevice devPart = (IDevice)((IDevice)locator.CurrentSpeaker);

                BaseSpeakerViewModel src = devPart as BaseSpeakerViewModel;

                if (src != null)
                {
                    foreach (IServiceBase service in ((IDevice)locator.CurrentSpeaker as BaseSpeakerViewModel).Sources.DMSServices)
                    {
                        if (service != null)
                        {
                            if (service is MyPcSourceViewModel)
                            {
                                if (songs.Count <= 0)
                                {
                                    break;
                                }

                                (service as MyPcSourceViewModel).SendRequest(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, songs.Count, DmsHelper.DmsUid, ref songs, DmsHelper.DMSDeviceName()), ActionPriority.Normal);
                                Instance.SetQueueList(songs, DmsHelper.DmsUid);
                                break;
                            }
                        }
                    }
                }
                if (_favoritePlaylist != null)
                {
                    _favoritePlaylist.SetFocuSong(_favoritePlaylist.SongList.First(e => e.IsSelected).ObjectID, true);
                }
                if (src is BaseSpeakerViewModel && (src as BaseSpeakerViewModel).Player != null)
                {
                    (src as BaseSpeakerViewModel).Player.IsPlayListVisible = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// After confirmation, the checked favorites are removed. If none remain, the favorites
        /// element itself is removed, dropped from the menu, and FavoritePlaylist becomes null, so
        /// the next add recreates it. The view then goes back to the root.
        /// </summary>
        private void RemoveFromFavlistExecute()
        {
            Action action = new Action(() =>
            {
                _favoritePlaylist.SongList.Where(s => s.IsSelected).ToList().ForEach(e => _favoritePlaylist.RemoveSong(e));
                if (_favoritePlaylist.SongList.Count == 0)
                {
                    // favorite empty so remove
                    _favoritePlaylist.RemovePlaylist();
                    if (_addToPlaylistMenuItems != null)
                    {
                        _addToPlaylistMenuItems.Remove(_favoritePlaylist);
                    }
                    PlaylistItems.Remove(_favoritePlaylist);
                    _xDoc.Save(_playlistFilePath);
                    FavoritePlaylist = null;
                    IsRoot = true;
                    HasNoPlaylists = _playlistItems.Count == 0;
                }
                _xDoc.Save(_playlistFilePath);

            });
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.MyPC_PlaylistDelete, Common.HTS_SID_REMOVE_ALL_SELECTED_SOGNS), EPopUpActions.Yes | EPopUpActions.No, action, null);
        }
        #region ObjectDropCommand

        private ICommand _objectDropCommand;

        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand((e) => { ObjectDropExecute(e); }));
            }
        }
        ObservableCollection<MyPcBaseMusicListItem> _dropSong = new ObservableCollection<MyPcBaseMusicListItem>();
        /// <summary>
        /// Handles a song dropped onto the queue. The parameter is an array: the target index (-1
        /// means append) and the dropped item. A MyPcSongListItem is added as it is. A
        /// MyPcBaseMusicListItem must come from the same server as the queue. An AudioListViewItem
        /// is converted only when a queue exists. Only the dropped song is sent to the speaker,
        /// through _dropSong.
        /// </summary>
        private void ObjectDropExecute(object e)
        {
            int count = 0;
            if (QueuePlaylist != null)
            {
                count = QueuePlaylist.QueueSongCount;
            }
            _dropSong.Clear();
            // Without a queue, count stays 0, so the first drop always passes the limit.
            if (count < MAX_QUEUE_SONGS)
            {
                object[] objectAndIndex = (object[])e;
                object ind = objectAndIndex[0];
                MyPcSongListItem song = objectAndIndex[1] as MyPcSongListItem;
                MyPcBaseMusicListItem baseItem = objectAndIndex[1] as MyPcBaseMusicListItem;
                AudioListViewItem audioListitem = objectAndIndex[1] as AudioListViewItem;

                // Dropped media-server items take their server id from their model's parent DMS,
                // which is later compared with the queue's DeviceUDN.
                if (song == null && baseItem == null && audioListitem != null)
                {
                    string OBJECT_ID = audioListitem.ObjectID;
                    string Title = audioListitem.Title;
                    string Artist = audioListitem.Artist;
                    string Thumbnail = audioListitem.Thumbnail;
                    string TimeLength = audioListitem.TimeLength;
                    string Dmsuid = audioListitem.Model.Parent.DMS.ID;
                    if (QueuePlaylist != null)
                    {
                        baseItem = new MyPcBaseMusicListItem(null, audioListitem.ObjectID, Dmsuid) { Title = Title, Artist = Artist, ItemSelectCommand = QueuePlaylist.PlayPlaylistCommand, Thumbnail = Thumbnail, TimeLength = TimeLength };
                    }

                }
                int index = Convert.ToInt32(ind);

                if (QueuePlaylist != null)
                {
                    // Any drop indicator line left from IsDragEnterExecute is hidden before the
                    // queue changes.
                    foreach (var item in QueuePlaylist.SongList)
                    {
                        item.LineVisible = System.Windows.Visibility.Collapsed;
                    }
                }
                if (song != null)
                {
                    {
                        if (QueuePlaylist != null)
                        {
                            foreach (var item in QueuePlaylist.SongList)
                            {
                                // A song whose ObjectID is already queued is ignored, so the queue
                                // holds each ObjectID at most once.
                                if (song.ObjectID.Equals(item.ObjectID))
                                {
                                    return;
                                }
                            }
                        }
                        if (QueuePlaylist != null)
                        {

                            if (index > -1)
                            {
                                QueuePlaylist.AddSong((MyPcBaseMusicListItem)song, index);
                            }
                            else
                            {
                                QueuePlaylist.AddSong((MyPcBaseMusicListItem)song);
                            }
                            IsSongList = true;
                        }
                        else
                        {
                            // Without a queue, AddSongsToPlay creates it and sends the song, so
                            // this branch returns without using _dropSong.
                            List<MyPcBaseMusicListItem> play = new List<MyPcBaseMusicListItem>();
                            if (play != null)
                            {
                                play.Add((MyPcBaseMusicListItem)song);
                            }
                            AddSongsToPlay(play);
                            return;
                        }

                        if (_queuePlaylist != null && _queuePlaylist.SongList != null)
                        {
                            // _dropSong is cleared at the start of each call, so the request
                            // carries only this one song.
                            _dropSong.Add((MyPcBaseMusicListItem)song);
                            SetQueueList(_dropSong.ToList<object>(), DmsHelper.DmsUid);
                        }


                    }
                    return;
                }
                else if (baseItem != null)
                {
                    {
                        if (QueuePlaylist != null)
                        {
                            foreach (var item in QueuePlaylist.SongList)
                            {
                                if (baseItem.ObjectID.Equals(item.ObjectID))
                                {
                                    return;
                                }
                            }
                        }
                        if (QueuePlaylist != null)
                        {
                            // Items from a server other than the one the queue belongs to are
                            // dropped silently.
                            if (!baseItem.Dmsuid.Equals(QueuePlaylist.DeviceUDN))
                            {
                                return;
                            }
                            if (index > -1)
                            {
                                QueuePlaylist.AddSong(baseItem, index);
                            }
                            else
                            {
                                QueuePlaylist.AddSong(baseItem);
                            }
                            IsSongList = true;
                        }
                        else
                        {
                            List<MyPcBaseMusicListItem> play = new List<MyPcBaseMusicListItem>();
                            if (play != null)
                            {
                                play.Add(baseItem);
                            }
                            AddSongsToPlay(play);
                            return;
                        }
                    }

                    if (_queuePlaylist != null && baseItem != null)
                    {
                        _dropSong.Add(baseItem);
                        // This path sends to the item's own server id, which matches the queue's
                        // DeviceUDN after the check above.
                        SetQueueList(_dropSong.ToList<object>(), baseItem.Dmsuid);
                    }
                }


            }
            else
            {
                Helpers.PopUpFactory.ToastMessage(string.Format(Common.COM_MAX_QUEUE_SONGS, MAX_QUEUE_SONGS));
            }
        }

        #endregion

        #region IsDragEnterCommand
        private ICommand _isDragEnterCommand;

        public ICommand IsDragEnterCommand
        {
            get
            {
                return _isDragEnterCommand ?? (_isDragEnterCommand = new RelayCommand((e) => { IsDragEnterExecute(e); }));
            }
        }

        /// <summary>
        /// The parameter must be a boxed int, since it is cast directly. For a valid queue index,
        /// it shows the drop indicator line on that row; ObjectDropExecute and IsDragLeaveExecute
        /// hide it again.
        /// </summary>
        private void IsDragEnterExecute(object e)
        {
            int indx = (int)e;
            if (indx != -1 && _queuePlaylist != null && indx < QueuePlaylist.SongList.Count)
            {
                MyPcBaseMusicListItem obj = QueuePlaylist.SongList[indx];
                if (obj != null)
                {
                    obj.LineVisible = System.Windows.Visibility.Visible;
                }
            }
        }

        #endregion
        #region IsDragLeaveCommand
        private ICommand _isDragLeaveCommand;

        public ICommand IsDragLeaveCommand
        {
            get
            {
                return _isDragLeaveCommand ?? (_isDragLeaveCommand = new RelayCommand((e) => { IsDragLeaveExecute(e); }));
            }
        }

        private void IsDragLeaveExecute(object e)
        {
            int indx = (int)e;
            if (indx != -1 && _queuePlaylist != null && indx < QueuePlaylist.SongList.Count)
            {
                MyPcBaseMusicListItem obj = QueuePlaylist.SongList[indx];
                if (obj != null)
                {
                    obj.LineVisible = System.Windows.Visibility.Collapsed;
                }
            }
        }

        #endregion

        private ICommand _saveQueueAsPlayListCommand;

        #region SongDrpoCommand

        private ICommand _songDropCommand;

        public ICommand SongDropCommand
        {
            get
            {
                return _songDropCommand ?? (_songDropCommand = new RelayCommand((e) => { SongDropCommandExecute(e); }));
            }
        }

        /// <summary>
        /// Handles a song dropped onto a saved playlist. The parameter array holds the target
        /// playlist and the song. Only MyPcSongListItem songs are accepted, and they are added
        /// without cloning or a duplicate check, then saved.
        /// </summary>
        private void SongDropCommandExecute(object e)
        {
            object[] objectAndIndex = (object[])e;
            MyPcPlaylist objToPlaylist = objectAndIndex[0] as MyPcPlaylist;
            MyPcSongListItem song = objectAndIndex[1] as MyPcSongListItem;

            if (objToPlaylist != null && song != null)
            {
                objToPlaylist.AddSong((MyPcBaseMusicListItem)song);
                _xDoc.Save(_playlistFilePath);
            }
        }
        #endregion

        public String GetCurSrcName()
        {
            return _getCurSrcName;
        }
        #endregion
        private string _getCurSrcName = string.Empty;

        /// <summary>
        /// Switches the visible queue to the given speaker, creating an empty queue for it on first
        /// use. The new queue element is not attached to the playlists root, so it is never saved.
        /// </summary>
        public void ChangeQueueView(String speakerMac)
        {
            lock (dictLockObject)
            {
                if (!this.songsQueueDictionary.ContainsKey(speakerMac))
                {
                    MyPcQueuelist queuePlaylistInstance = null;

                    if (!songsQueueDictionary.ContainsKey(speakerMac))
                    {
                        XElement playlist = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", "New Playlist"));

                        queuePlaylistInstance = new MyPcQueuelist(playlist, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);

                        songsQueueDictionary.Add(speakerMac, queuePlaylistInstance);
                    }
                }
                this.QueuePlaylist = this.songsQueueDictionary[speakerMac];
            }
        }
        // Update the QueueList on the Dispatcher thread
        public void OnQueueListResponse(XElement root, String speakerMac)
        {
            // Applies a queue list reply from the speaker identified by speakerMac. Anything
            // except result "ok" is ignored. The speaker's queue entry is found or created under
            // the lock, its sequence count stored, and its songs rebuilt on the UI thread. The
            // rebuilt queue becomes QueuePlaylist only if that speaker is the current one.
            string sequenceCount = null;
            string result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (String.Compare(result, "ok") == 0)
            {
                MyPcQueuelist queuePlaylistInstance = null;

                lock (dictLockObject)
                {
                    if (!songsQueueDictionary.ContainsKey(speakerMac))
                    {
                        XElement playlist = new XElement("playlist", new XAttribute("objectid", Guid.NewGuid().ToString()), new XAttribute("name", "New Playlist"));

                        queuePlaylistInstance = new MyPcQueuelist(playlist, ShowPlaylistDetailsCommand, RenamePlaylistCommand, SongDropCommand);

                        songsQueueDictionary.Add(speakerMac, queuePlaylistInstance);

                    }
                    else
                    {
                        queuePlaylistInstance = songsQueueDictionary[speakerMac];
                    }
                }

                if (queuePlaylistInstance != null)
                {
                    // This count is what OnSongRemove later parses and sends with remove requests.
                    sequenceCount = XmlServiceHelper.GetElementValue(root, "seqcount");
                    queuePlaylistInstance.SesquenceCount = sequenceCount;
                }

                // Invoke is synchronous, so the method returns only after the list has been
                // rebuilt on the Dispatcher thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var musiclist = root.Element("response").Element("musiclist").Elements("music");

                    if (queuePlaylistInstance != null)
                    {
                        queuePlaylistInstance.SongList.Clear();
                    }

                    // Descendants collects every "music" element anywhere under root, in document
                    // order, and each one becomes one queue item.
                    foreach (var music in root.Descendants("music"))
                    {
                        string objectId = XmlServiceHelper.GetElementAttrValue(music, "object_id");
                        string title = XmlServiceHelper.GetElementValue(music, "title");
                        string artist = XmlServiceHelper.GetElementValue(music, "artist");
                        string thumbnail = XmlServiceHelper.GetElementValue(music, "thumbnail");
                        string timeLength = XmlServiceHelper.GetElementValue(music, "timelength");
                        string deviceUDN = XmlServiceHelper.GetElementValue(music, "device_udn");
                        // The queue's DeviceUDN is overwritten for each song, so it ends up
                        // holding the last song's device_udn.
                        queuePlaylistInstance.DeviceUDN = deviceUDN;

                        var songListItem = new MyPcBaseMusicListItem(null, objectId, deviceUDN) { Title = title, Artist = artist, ItemSelectCommand = queuePlaylistInstance.PlayPlaylistCommand, Thumbnail = thumbnail, TimeLength = timeLength };
                        string oid = songListItem.ObjectID;
                        // Items whose ObjectID is six characters or shorter are skipped. Longer
                        // ones get duration and album from the local media server when it knows
                        // the id without its first six characters.
                        if (songListItem.ObjectID.Count() > 6)
                        {
                            oid = songListItem.ObjectID.Substring(6);
                            if (DmsServerController.Instance.LMC_GetObjectInfo(oid) is LMC_ItemInfo mytest)
                            {
                                songListItem.TimeLength = ServiceHelper.MillisecondsToPlaytime(mytest.duration);
                                songListItem.Album = EncodingHelper.ToNormalEncoding(mytest.album);
                            }
                            queuePlaylistInstance.SongList.Add(songListItem);
                        }

                    }
                    SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                    if (locator.CurrentSpeaker != null && locator.CurrentSpeaker.SpeakerMAC.Equals(speakerMac))
                    {
                        QueuePlaylist = queuePlaylistInstance;
                    }

                });


            }
        }
        /// <summary>
        /// Sends a queue list to the current speaker through one of its DMS services. The first
        /// DevicesSourceViewModel whose model id equals deviceudn is used, or the
        /// MyPcSourceViewModel when deviceudn is the local media server's id. At most one request
        /// is sent.
        /// </summary>
        public void SetQueueList(List<object> songsList, String deviceudn = "")
        {
            SpeakerLocator locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
            IDevice devPart = (IDevice)((IDevice)locator.CurrentSpeaker);
            BaseSpeakerViewModel src = devPart as BaseSpeakerViewModel;

            if (src != null)
            {
                foreach (IServiceBase service in ((IDevice)locator.CurrentSpeaker as BaseSpeakerViewModel).Sources.DMSServices)
                {
                    if (service != null)
                    {
                        if (service is DevicesSourceViewModel)
                        {
                            if ((service as DevicesSourceViewModel).Model != null && (service as DevicesSourceViewModel).Model.ID.Equals(deviceudn))
                            {
                                service.SendRequest(RequestsFactoryDms.SetQueuelist((service as DevicesSourceViewModel).Model.ID, songsList), ActionPriority.Normal);
                                break;
                            }
                        }
                        else if (service is MyPcSourceViewModel && DmsHelper.DmsUid.Equals(deviceudn))
                        {
                            (service as MyPcSourceViewModel).SendRequest(RequestsFactoryDms.SetQueuelist(DmsHelper.DmsUid, songsList), ActionPriority.Normal);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Bypasses the speaker's source services and enqueues the request on the given device's
        /// communicator, always tagged with the local media server's id.
        /// </summary>
        public void SetQueueList(List<object> songsList, IDevice dev)
        {
            dev.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetQueuelist(DmsHelper.DmsUid, songsList), ActionPriority.Normal);
        }

        /// <summary>
        /// Passes a ready-made move request straight to CurrentCommunicator's queue;
        /// filterSameRequests is handed through to EnqueueRequest.
        /// </summary>
        public void SendSongsMoveRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            CurrentCommunicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }
    }
}
