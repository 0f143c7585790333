/*
 * Wraps one playlist XML element as a bindable model. The constructor turns each "song" child into
 * a MyPcBaseMusicListItem in SongList, and AddSong, RemoveSong, RenamePlaylist and RemovePlaylist
 * change the element and the list together so the two stay in step. Song selection goes through
 * SelectedItem and SelectedSongItem, which pick the list to act on and hand the clicked item to
 * keyControl for plain, Ctrl and Shift clicks. PlayPlaylistCommand marks the chosen song, updates
 * the queue playlist on MyPcPlaylists.Instance and enqueues a playback request for the whole song
 * list on the current speaker communicator.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using System.Linq;
using System.Collections.Generic;
using WirelessAudio.Services.MyPC.ViewModels;
using System.Collections;

namespace WirelessAudio.Services.MyPC.Models
{
    public class MyPcPlaylist : ViewModelBase
    {

        /// <summary>
        /// Backing XML element; edits made here are mirrored in _songList, and RemovePlaylist
        /// detaches this element from its parent.
        /// </summary>
        private XElement _node;

        /// <summary>
        /// These defaults hold until the constructor reads the "objectid" and "name" attributes.
        /// </summary>
        private string _objectid = string.Empty;
        private string _name = "New Playlist";

        private bool _isEditing;
        protected bool _isAllSelected;
        private bool _isSelected;
        private bool _isRemovable;
        protected MyPcBaseMusicListItem _selectedItem;
        protected MyPcBaseMusicListItem _selectedsongItem;

        /// <summary>
        /// Anchor and end indexes into _listItems for Shift range selection; -1 means not set.
        /// </summary>
        private int _shiftstart = -1;
        private int _shiftend = -1;

        private ObservableCollection<MyPcBaseMusicListItem> _songList = new ObservableCollection<MyPcBaseMusicListItem>();
        /// <summary>
        /// The list keyControl selects within; SelectedItem points it at the favorite playlist's
        /// songs, and SelectedSongItem points it at this playlist's songs.
        /// </summary>
        private ObservableCollection<MyPcBaseMusicListItem> _listItems = new ObservableCollection<MyPcBaseMusicListItem>();

        private RelayCommand _checkOneCommand;
        private RelayCommand _checkAllCommand;
        private ICommand _playPlaylistCommand;
        private ICommand _objectDropCommand;

        public MyPcPlaylist(XElement playlist, ICommand showDetailsCommand, ICommand renameCommand, ICommand songDropCommand)
        {
            _node = playlist;

            _objectid = XmlServiceHelper.GetElementAttrValue(_node, "objectid");
            Name = XmlServiceHelper.GetElementAttrValue(_node, "name");

            ShowPlaylistDetailsCommand = showDetailsCommand;
            RenamePlaylistCommand = renameCommand;
            SongDropCommand = songDropCommand;


            IEnumerable<XElement> elements = _node.Elements("song");

            foreach (XElement el in elements)
            {
                string address = XmlServiceHelper.GetElementAttrValue(el, "objectid");
                string title = XmlServiceHelper.GetElementAttrValue(el, "title");
                string artist = XmlServiceHelper.GetElementAttrValue(el, "artist");
                string thumbnail = XmlServiceHelper.GetElementAttrValue(el, "thumbnail");
                string timeLength = XmlServiceHelper.GetElementAttrValue(el, "timelength");
                string album = XmlServiceHelper.GetElementAttrValue(el, "album");
                // Song items get no service view model and the app-wide DMS uid. Their
                // ItemSelectCommand is this playlist's play command, so clicking a song plays the
                // playlist from that song.
                MyPcBaseMusicListItem newS = new MyPcBaseMusicListItem(null, address, DmsHelper.DmsUid)
                {
                    Title = title,
                    Artist = artist,
                    Album = album,
                    ItemSelectCommand = PlayPlaylistCommand,
                    Thumbnail = thumbnail,
                    TimeLength = timeLength
                };
                _songList.Add(newS);
            }

            // The CollectionChanged handler is attached only after the initial fill, so these
            // explicit notifications stand in for the adds above.
            OnPropertyChanged("SongList");
            OnPropertyChanged("SongCount");
            SongList.CollectionChanged += SongListCollectionChanged;
        }

        /// <summary>
        /// Re-raises SongList on any add, remove or clear, so bindings on SongList refresh.
        /// </summary>
        private void SongListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("SongList");
        }

        /// <summary>
        /// Appends a copy of the song unless a song with the same ObjectID is already present. The
        /// copy carries this playlist's play command rather than the source item's. The new XML
        /// "song" element gets the same six attributes the constructor reads back.
        /// </summary>
        public void AddSong(MyPcBaseMusicListItem song)
        {
            foreach (MyPcBaseMusicListItem item in _songList)
            {
                if (item.ObjectID.Equals(song.ObjectID)) { return; }
            }

            _songList.Add(
                 new MyPcBaseMusicListItem(null, song.ObjectID, DmsHelper.DmsUid)
                 {
                     Artist = song.Artist,
                     Title = song.Title,
                     Thumbnail = song.Thumbnail,
                     ItemSelectCommand = PlayPlaylistCommand,
                     TimeLength=song.TimeLength,
                     Album=song.Album
                 });


            _node.Add(new XElement("song",
                                   new XAttribute("title", song.Title),
                                   new XAttribute("artist", song.Artist),
                                    new XAttribute("album", song.Album),
                                   new XAttribute("objectid", song.ObjectID),
                                   new XAttribute("timelength", song.TimeLength),
                                   new XAttribute("thumbnail", song.Thumbnail)));
            OnPropertyChanged("SongCount");
        }

        /// <summary>
        /// Inserts at position nDx in both the list and the XML. Insert throws
        /// ArgumentOutOfRangeException when nDx is negative or above the count.
        /// </summary>
        public void AddSong(MyPcBaseMusicListItem song,int nDx)
        {
            foreach (MyPcBaseMusicListItem item in _songList)
            {
                if (item.ObjectID.Equals(song.ObjectID)) { return; }
            }

            _songList.Insert(nDx,
                 new MyPcBaseMusicListItem(null, song.ObjectID, DmsHelper.DmsUid)
                 {
                     Artist = song.Artist,
                     Title = song.Title,
                     Thumbnail = song.Thumbnail,
                     ItemSelectCommand = PlayPlaylistCommand,
                     TimeLength = song.TimeLength,
                     Album = song.Album
                 });

            XElement newSong = new XElement("song",
                                   new XAttribute("title", song.Title),
                                   new XAttribute("artist", song.Artist),
                                   new XAttribute("album", song.Album),
                                   new XAttribute("objectid", song.ObjectID),
                                   new XAttribute("timelength", song.TimeLength),
                                   new XAttribute("thumbnail", song.Thumbnail));
            // The element currently at nDx is the one the new song must precede. With 3 songs and
            // nDx 1 it goes before the second element; with nDx 3 there is no element, so it is
            // appended.
            XElement nextSong = _node.Elements("song").ElementAtOrDefault(nDx);
            if (nextSong != null) { nextSong.AddBeforeSelf(newSong); }
            else { _node.Add(newSong); }
            OnPropertyChanged("SongCount");
        }
        /// <summary>
        /// Finds the XML element by its "objectid" attribute; First() throws if a song element
        /// lacks that attribute. The list item is removed by reference, so the caller must pass the
        /// instance held in SongList.
        /// </summary>
        public void RemoveSong(MyPcBaseMusicListItem song)
        {
            XElement element = _node.Elements("song").Where(el => el.Attributes("objectid").First().Value == song.ObjectID).FirstOrDefault();

            if (element != null)
            {
                element.Remove();
            }

            _songList.Remove(song);
            // All() is true on an empty list, so removing the last song leaves IsAllSelected true.
            _isAllSelected = _songList.All(item => item.IsSelected);
            OnPropertyChanged("IsAllSelected");
            OnPropertyChanged("SongCount");
        }

        public void RenamePlaylist(string name)
        {
            _node.SetAttributeValue("name", name);
            Name = name;
            IsEditing = false;
        }

        /// <summary>
        /// Clear raises CollectionChanged, so bindings see an empty SongList before the element is
        /// detached.
        /// </summary>
        public void RemovePlaylist()
        {
            if (_node != null)
            {
                _songList.Clear();
                _node.Remove();
            }
        }
        /// <summary>
        /// Applies click semantics to _listItems. Shift is checked before Ctrl, so Shift+Ctrl acts
        /// as a range click.
        /// </summary>
        private void keyControl(MyPcBaseMusicListItem selectedItem)
        {
            MyPcBaseMusicListItem val = selectedItem;

            if (_listItems != null)
            {

                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift))
                {
                    // The first Shift click with no anchor only records the anchor and selects
                    // nothing.
                    if (_shiftstart == -1)
                    {
                        _shiftstart = _listItems.IndexOf(val);
                        return;
                    }
                    // The range is inclusive in either direction: anchor 2 then a Shift-click on 5
                    // selects items 2 to 5, and a Shift-click on 0 afterwards selects 0 to 2.
                    // _shiftend is reset so the anchor stays for the next Shift click.
                    if (_shiftend == -1)
                    {
                        _shiftend = _listItems.IndexOf(val);
                        for (int i = 0; i < _listItems.Count; i++)
                        {
                            _listItems.ElementAt(i).IsSelected = false;
                        }

                        if (_shiftstart < _shiftend)
                        {
                            for (int j = _shiftstart; j <= _shiftend; j++)
                            {
                                _listItems.ElementAt(j).SetParentTrue();
                            }
                        }
                        else
                        {
                            for (int j = _shiftend; j <= _shiftstart; j++)
                            {
                                _listItems.ElementAt(j).SetParentTrue();
                            }
                        }
                        _shiftend = -1;
                        return;
                    }
                    else
                    {
                        return;
                    }
                }


                // Ctrl adds to the selection without clearing it and moves the anchor to the
                // clicked item.
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    val.SetParentTrue();
                   
                    _shiftstart = _listItems.IndexOf(val);
                    _shiftend = -1;

                    return;
                }

                // A plain click while CheckClick is false replaces the selection with the clicked
                // item and anchors there.
                if (!MyPcBaseMenuItem.CheckClick)
                {

                    for (int k = 0; k < _listItems.Count; k++)
                    {
                        _listItems.ElementAt(k).IsSelected = false;
                    }

                    val.SetParentTrue();

                    _shiftstart = _listItems.IndexOf(val);
                    _shiftend = -1;
                    return;
                }

                // Reached only while CheckClick is true and no Shift key is down: the flag is
                // cleared and the anchor moves, but the selection is left as it is.
                if (System.Windows.Input.Keyboard.IsKeyUp(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyUp(Key.RightShift))
                {
                    MyPcBaseMenuItem.CheckClick = false;
                    _shiftstart = _listItems.IndexOf(val);
                    _shiftend = -1;
                }
            }
        }
        #region Properties

        public bool IsEditing
        {
            get { return _isEditing; }
            set { _isEditing = value; OnPropertyChanged("IsEditing"); }
        }

        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            // Pushes the value to every song, unlike the field writes in RemoveSong and
            // OnCheckOne, which only mirror the songs' state.
            set // For Songs
            {
                _isAllSelected = value;

                foreach (MyPcBaseMusicListItem item in SongList)
                {
                    if (item != null) { item.IsSelected = _isAllSelected; }
                }
                OnPropertyChanged("IsAllSelected");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public bool IsRemovable
        {
            get { return _isRemovable; }
            set { _isRemovable = value; OnPropertyChanged("IsRemovable"); }
        }

        public string ObjectID
        {
            get { return _objectid; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public ObservableCollection<MyPcBaseMusicListItem> SongList
        {
            get { return _songList; }
            set { _songList = value; OnPropertyChanged("SongList"); }
        }

        /// <summary>
        /// Count plus a singular or plural noun: 0 gives "0 songs", 1 gives "1 song", 3 gives "3
        /// songs".
        /// </summary>
        public string SongCount
        {
            get
            {
                int i = _songList.Count > 0 ? _songList.Count : 0;
                return i + " " + ((i == 1) ? "song" : "songs");
            }
        }

        public MyPcBaseMusicListItem SelectedItem
        {
            get { return _selectedItem; }
            // Assigning null stores the field but raises no notification and runs no key handling.
            // When no favorite playlist exists, _listItems keeps whatever list was set last.
            set
            {
                _selectedItem = value;
                if (value != null)
                {

                    if (value != null && MyPcPlaylists.Instance.FavoritePlaylist != null)
                    {
                        _listItems = MyPcPlaylists.Instance.FavoritePlaylist.SongList;

                    }

                    keyControl(_selectedItem);

                    OnPropertyChanged("SelectedItem");

                }


            }
        }

        public MyPcBaseMusicListItem SelectedSongItem
        {
            get { return _selectedsongItem; }
            // Same as SelectedItem, but clicks are applied within this playlist's own SongList.
            set
            {
                _selectedsongItem = value;
                if (value != null)
                {

                    if (value != null && this.SongList != null)
                    {
                        _listItems = this.SongList;
                    }

                    keyControl(_selectedsongItem);

                    OnPropertyChanged("SelectedSongItem");

                }


            }
        }
        #endregion

        #region Commands

        public RelayCommand CheckOneCommand
        {
            get
            {
                if (_checkOneCommand == null) { _checkOneCommand = new RelayCommand(OnCheckOne); }
                return _checkOneCommand;
            }

            set
            {
                _checkOneCommand = value;
            }
        }
        /// <summary>
        /// Recomputes the header check state from the songs after one song's check box changes.
        /// </summary>
        private void OnCheckOne(object param)
        {
            _isAllSelected = _songList.All(item => item.IsSelected);
            OnPropertyChanged("IsAllSelected");
        }

        public RelayCommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null) { _checkAllCommand = new RelayCommand(OnCheckAll); }
                return _checkAllCommand;
            }

            set
            {
                _checkAllCommand = value;
            }
        }
        /// <summary>
        /// The parameter must be a boxed bool; a null or non-bool argument makes the cast throw.
        /// </summary>
        private void OnCheckAll(object param)
        {
            bool allChecked = ((bool)param);

            if (allChecked)
            {
                if (_songList != null)
                {
                    foreach (MyPcBaseMusicListItem item in _songList)
                    {
                        item.IsSelected = true;
                    }
                }
            }
            else if (!allChecked)
            {
                if (_songList != null)
                {
                    foreach (MyPcBaseMusicListItem item in _songList)
                    {
                        item.IsSelected = false;
                    }
                }
            }

            OnPropertyChanged("IsAllSelected");
            OnPropertyChanged("SongList");
        }

        public ICommand ShowPlaylistDetailsCommand
        {
            get;
            private set;
        }

        public ICommand RenamePlaylistCommand
        {
            get;
            private set;
        }

        public ICommand SongDropCommand
        {
            get;
            private set;
        }



        public ICommand PlayPlaylistCommand
        {
            get
            {
                return _playPlaylistCommand ?? (_playPlaylistCommand = new RelayCommand(e =>
                {
                    PlayPlaylistExecute(e);

                }));
            }
        }
        /// <summary>
        /// Sets IsPlaying to val on songs whose ObjectID matches and to false on all others, so
        /// switching songs clears the old playing marker.
        /// </summary>
        public void SetFocuSong(string Objid, bool val = false)
        {
            foreach (MyPcBaseMusicListItem song in _songList)
            {
                if (song != null)
                {
                    // get the context of the current song
                    MyPcBaseMusicListItem item = song;
                    if (item.ObjectID == Objid)
                    {
                        // set playing to true to show infront on ListBox
                        item.IsPlaying = val;
                    }
                    else
                    {
                        // if we switch the song set everything in Queue False so it dont apears to be still Playing
                        item.IsPlaying = false;
                    }
                }
            }
        }
        /// <summary>
        /// Sets IsSelected on every song; used to select the whole list before queueing and to
        /// clear it afterwards.
        /// </summary>
        private void PlayListQueue(bool selected)
        {
            foreach (MyPcBaseMusicListItem item in SongList)
            {
                if (item != null)
                {
                    item.IsSelected = selected;
                }
            }
        }

        /// <summary>
        /// e is the clicked song, or null when the playlist itself is played. index is the song's
        /// position in SongList, so clicking the third song gives 2; with no clicked song, playback
        /// starts at 0 with every song selected. The queue playlist's playing marker moves only
        /// when MyPcPlaylists has a queue playlist.
        /// </summary>
        private void PlayPlaylistExecute(object e)
        {
            int index = 0;
            MyPcBaseMusicListItem clickedItem = e as MyPcBaseMusicListItem;
            //Queue Playlist of not null
            if (MyPcPlaylists.Instance.QueuePlaylist != null && clickedItem != null)
            {
                clickedItem.IsPlaying = true;
                index = this.SongList.IndexOf(clickedItem);
                this.SongList[index].IsSelected = true;
                //if the user clicks a new Playlist Reset all before
                MyPcPlaylists.Instance.QueuePlaylist.SetFocuSong(clickedItem.ObjectID, true);
               
            }
            else if (MyPcPlaylists.Instance.QueuePlaylist != null &&clickedItem==null && this._songList != null && this._songList.Count > 0)
            {
                clickedItem = this.SongList[0];
                clickedItem.IsPlaying = true;
                index = 0;
                PlayListQueue(true);

                //if the user clicks a new Playlist Reset all before
                MyPcPlaylists.Instance.QueuePlaylist.SetFocuSong(clickedItem.ObjectID, true);

            }
            //Queue Playlist null
            else if (clickedItem != null)
            {
                clickedItem.IsPlaying = true;
                index = this.SongList.IndexOf(clickedItem);
                this.SongList[index].IsSelected = true;
            }

            WirelessAudio.Controllers.Communicators.ISpeakerCommunicator active = WirelessAudio.Services.MyPC.ViewModels.MyPcPlaylists.Instance.CurrentCommunicator;
  
            // Nothing is sent without a current communicator or when the list is empty.
            if (active != null && this._songList != null && this._songList.Count > 0)
            {
                if (clickedItem == null)
                {
                    PlayListQueue(true);
                }
                //Add Song to Queue Playlist before the play, which replaces the speaker's queue
                if (MyPcPlaylists.Instance.SelectedPlaylist != null)
                {
                    // Only the songs selected at this point go to AddSongsToPlay. They are taken
                    // from MyPcPlaylists' SelectedPlaylist, which need not be this playlist.
                    MyPcPlaylists.Instance.AddSongsToPlay(MyPcPlaylists.Instance.SelectedPlaylist.SongList.Where(a=>a.IsSelected).ToList(), null);
                }

                // newList is passed by ref, so SetQueueList receives the list as the request
                // factory leaves it. The request asks to play from index with the full song count.
                List<object> newList = SongList.ToList<object>();
                active.RequestsQueueManager.EnqueueRequest(
                RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", index, 0,
                newList.Count, DmsHelper.DmsUid,
                ref newList, DmsHelper.DMSDeviceName()));
                // get the queue object list
               
                MyPcPlaylists.Instance.SetQueueList(newList, DmsHelper.DmsUid);
                // The selection only served to choose the songs to add, so it is cleared once the
                // request is enqueued.
                PlayListQueue(false);
            }


        }

        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(e =>
                {
                    ObjectDropExecute(e);
                }));
            }
        }
        /// <summary>
        /// Passes this playlist together with the dropped object as an object[], so the shared drop
        /// handler knows the target playlist.
        /// </summary>
        private void ObjectDropExecute(object e)
        {
            if (SongDropCommand != null)
            {
                SongDropCommand.Execute(new object[] { this, e });
            }
        }
        #endregion

    }
}
