/*
 * Wraps one playlist stored as an XElement and mirrors its song child elements into an observable
 * list for binding. The constructor reads the element's objectid and name attributes and builds
 * one list item per song element. AddSong and RemoveSong then change the list and the XML together
 * so the two stay in step, while RenamePlaylist and RemovePlaylist act on the element itself.
 * Every song item gets PlayPlaylistCommand, which marks the clicked song as playing in the shared
 * queue playlist and asks the current speaker to play from that song's index. Drops are forwarded
 * to the injected SongDropCommand with this playlist attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using DMSLibWrapper;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Server;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.ViewModels;
namespace WirelessAudio.Services.MyPC.Models {
    public class MyPcQueuelist : ViewModelBase {
#region Fields
        /// <summary>
        /// Backing XML element. AddSong, RemoveSong and RenamePlaylist write their changes here as
        /// well as to the bound properties.
        /// </summary>
        private XElement _node;
        public string SesquenceCount;
        private string deviceudn = string.Empty;
        private string _objectid = string.Empty;
        /// <summary>
        /// Default title, held only until the constructor overwrites it with the element's name
        /// attribute.
        /// </summary>
        private string _name = "New Playlist";
        private Visibility _saveplaylist;
        private bool _isEditing;
        protected bool _isAllSelected;
        private bool _isSelected;
        private bool _isRemovable;
        private ObservableCollection<MyPcBaseMusicListItem> _songList = new ObservableCollection<MyPcBaseMusicListItem>();
        private ICommand _playPlaylistCommand;
        private ICommand _objectDropCommand;
#endregion
#region Constructor
        public MyPcQueuelist(XElement playlist, ICommand showDetailsCommand, ICommand renameCommand, ICommand songDropCommand) {
            _node = playlist;
            _objectid = XmlServiceHelper.GetElementAttrValue(_node, "objectid");
            Name = XmlServiceHelper.GetElementAttrValue(_node, "name");
            this.ShowPlaylistDetailsCommand = showDetailsCommand;
            this.RenamePlaylistCommand = renameCommand;
            this.SongDropCommand = songDropCommand;
            var songs = _node.Elements("song");
            foreach (var item in songs) {
                var itemid = XmlServiceHelper.GetElementAttrValue(item, "objectid");
                var title = XmlServiceHelper.GetElementAttrValue(item, "title");
                var artist = XmlServiceHelper.GetElementAttrValue(item, "artist");
                var thumbnail = XmlServiceHelper.GetElementAttrValue(item, "thumbnail");
                var length = XmlServiceHelper.GetElementAttrValue(item, "timelength");
                // Each song element becomes an item with no service view model and the local
                // DmsHelper.DmsUid. Its ItemSelectCommand is this playlist's PlayPlaylistCommand,
                // so clicking any song plays the playlist from that song.
                var song = new MyPcBaseMusicListItem(null, itemid, DmsHelper.DmsUid) {
                    Title = title,
                    Artist = artist,
                    ItemSelectCommand = PlayPlaylistCommand,
                    Thumbnail = thumbnail,
                    TimeLength = length
                };
                _songList.Add(song);
            }
            // The initial adds happen before the CollectionChanged handler is attached, so both
            // properties are raised explicitly once here.
            OnPropertyChanged("SongList");
            OnPropertyChanged("SongCount");
            // The handler is subscribed only after loading. Later adds, inserts, removes and
            // clears raise SongList through SongListCollectionChanged.
            SongList.CollectionChanged += SongListCollectionChanged;
        }
#endregion
#region Private Methods
        private void SongListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged("SongList");
        }
#endregion
#region Methods
        /// <summary>
        /// Appends a song unless one with the same ObjectID is already present; in that case it
        /// returns without touching the list or the XML. A fresh item is stored rather than the
        /// passed one, so it carries this playlist's PlayPlaylistCommand.
        /// </summary>
        public void AddSong(MyPcBaseMusicListItem song) {
            foreach (MyPcBaseMusicListItem m in _songList) {
                if (m.ObjectID.Equals(song.ObjectID)) return;
            }
            _songList.Add(new MyPcBaseMusicListItem(null,song.ObjectID, song.Dmsuid) {
                Artist = song.Artist, 
                Title = song.Title, 
                Thumbnail = song.Thumbnail, 
                ItemSelectCommand = PlayPlaylistCommand, 
                TimeLength = song.TimeLength, 
                Album = song.Album
            });
            // The new song element holds the same five attributes the constructor reads back.
            // XAttribute rejects a null value, so Title, Artist, ObjectID, TimeLength and
            // Thumbnail must all be non-null. Album is kept on the item but is not written to the
            // XML.
            _node.Add(new XElement("song",
                new XAttribute("title", song.Title),
                new XAttribute("artist", song.Artist),
                new XAttribute("objectid", song.ObjectID),
                new XAttribute("timelength", song.TimeLength),
                new XAttribute("thumbnail", song.Thumbnail)));
            // SongList itself is raised by the collection handler, so only the count text needs a
            // notification here.
            OnPropertyChanged("SongCount");
        }
        /// <summary>
        /// Inserts at position nDx in both the list and the XML, skipping duplicates by ObjectID as
        /// the appending overload does. ObservableCollection.Insert throws for nDx below 0 or above
        /// the current count, so nDx must lie in 0..Count.
        /// </summary>
        public void AddSong(MyPcBaseMusicListItem song, int nDx) {
            foreach (MyPcBaseMusicListItem m in _songList) {
                if (m.ObjectID.Equals(song.ObjectID)) return;
            }
            _songList.Insert(nDx, new MyPcBaseMusicListItem(null, song.ObjectID, song.Dmsuid) {
                Artist = song.Artist,
                Title = song.Title,
                Thumbnail = song.Thumbnail,
                ItemSelectCommand = PlayPlaylistCommand,
                TimeLength = song.TimeLength,
                Album = song.Album
            });
            var songElements = _node.Elements("song").ToList();
            var newElement = new XElement("song",
                new XAttribute("title", song.Title),
                new XAttribute("artist", song.Artist),
                new XAttribute("objectid", song.ObjectID),
                new XAttribute("timelength", song.TimeLength),
                new XAttribute("thumbnail", song.Thumbnail));
            // Example: with three song elements, nDx 1 places the new element before the second
            // one. nDx 3 is past the last index, so the element is appended to the end of the
            // playlist node.
            if (nDx < songElements.Count)
                songElements[nDx].AddBeforeSelf(newElement);
            else
                _node.Add(newElement);
            OnPropertyChanged("SongCount");
        }
        /// <summary>
        /// Removes the first song element whose objectid matches, then removes the item from
        /// SongList. If no element matches, only the list removal happens.
        /// </summary>
        public void RemoveSong(MyPcBaseMusicListItem song) {
            XElement item = _node.Elements("song").Where(el => el.Attributes("objectid").First().Value == song.ObjectID).FirstOrDefault();
            if (item != null)
                item.Remove();
            _songList.Remove(song);
            OnPropertyChanged("SongCount");
        }
        /// <summary>
        /// The XML attribute is updated before the bound Name, and clearing IsEditing leaves rename
        /// mode in the view.
        /// </summary>
        public void RenamePlaylist(string name) {
            _node.SetAttributeValue("name", name);
            this.Name = name;
            this.IsEditing = false;
        }
        /// <summary>
        /// Clears the songs and detaches the element from its parent document. Nothing happens when
        /// there is no element.
        /// </summary>
        public void RemovePlaylist() {
            if (_node != null) {
                _songList.Clear();
                _node.Remove();
            }
        }
#endregion
#region Properties
        /// <summary>
        /// Setting the device also raises SavePlayList, because that visibility is computed from
        /// this value.
        /// </summary>
        public string DeviceUDN {
            set {
                deviceudn = value;
                OnPropertyChanged("DeviceUDN");
                OnPropertyChanged("SavePlayList");
            }
            get {
                return deviceudn;
            }
        }
        /// <summary>
        /// Visible only when DeviceUDN equals the local DmsHelper.DmsUid; any other device
        /// collapses it.
        /// </summary>
        public Visibility SavePlayList {
            get {
                if (DmsHelper.DmsUid.Equals(DeviceUDN))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public bool IsEditing {
            get {
                return _isEditing;
            }
            set {
                _isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }
        /// <summary>
        /// Setting this pushes the same value into IsSelected of every non-null song, so a single
        /// toggle selects or clears the whole list.
        /// </summary>
        public bool IsAllSelected {
            get {
                return _isAllSelected;
            }
            set {
                _isAllSelected = value;
                foreach (MyPcBaseMusicListItem musicItem in this.SongList) { // check all selected item in left queue list if checked
                    if (musicItem != null) {
                        musicItem.IsSelected = _isAllSelected;
                    }
                }
                OnPropertyChanged("IsAllSelected");
            }
        }
        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public bool IsRemovable {
            get {
                return _isRemovable;
            }
            set {
                _isRemovable = value;
                OnPropertyChanged("IsRemovable");
            }
        }
        public string ObjectID {
            get {
                return _objectid;
            }
        }
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        public ObservableCollection<MyPcBaseMusicListItem> SongList {
            get {
                return _songList;
            }
            set {
                _songList = value;
                OnPropertyChanged("SongList");
            }
        }
        /// <summary>
        /// Display text for the count with a plural rule: 0 gives "0 songs", 1 gives "1 song" and 5
        /// gives "5 songs".
        /// </summary>
        public string SongCount {
            get {
                int count = (_songList.Count > 0) ? _songList.Count : 0;
                string itemCount = count + " " + (count == 1 ? "song" : "songs");
                return itemCount;
            }
        }
        public int QueueSongCount {
            get {
                return _songList.Count > 0 ? _songList.Count : 0;
            }
        }
        public ICommand ShowPlaylistDetailsCommand {
            get;
            private set;
        }
        public ICommand RenamePlaylistCommand {
            get;
            private set;
        }
        public ICommand SongDropCommand {
            get;
            private set;
        }
        /// <summary>
        /// Created once on first access and then reused. The constructor and both AddSong overloads
        /// hand this same instance to their song items.
        /// </summary>
        public ICommand PlayPlaylistCommand {
            get {
                return _playPlaylistCommand ?? (_playPlaylistCommand = new RelayCommand(e => this.PlayPlaylistExecute(e)));
            }
        }
        /// <summary>
        /// Sets IsPlaying to val on each song whose ObjectID equals Objid and clears it on every
        /// other song. Calling it with the default false clears all of them.
        /// </summary>
        public void SetFocuSong(string Objid ,bool val = false) {
            
            foreach (MyPcBaseMusicListItem musicItem in this.SongList) {
                if (musicItem != null) {
                    MyPcBaseMusicListItem coItem = musicItem as MyPcBaseMusicListItem;
                    if (coItem.ObjectID == Objid) {
                        coItem.IsPlaying = val;
                    } else {
                        coItem.IsPlaying = false;
                    }
                    
                }

            }
        }
        /// <summary>
        /// Sets IsSelected on every non-null song to the given value. This is the same loop
        /// IsAllSelected runs, but it leaves IsAllSelected unchanged.
        /// </summary>
        private void PlayListQueue(bool selected) {
            foreach (MyPcBaseMusicListItem musicItem in this.SongList) { // check all selected item in left queue list if checked
                if (musicItem != null) {
                    musicItem.IsSelected = selected;
                }
            }
        }
        /// <summary>
        /// Runs when a song item is clicked, with that item as the parameter. A parameter that is
        /// not a list item is ignored.
        /// </summary>
        private void PlayPlaylistExecute(object e) {
            var oids = (from s in this.SongList select s.ObjectID)
            .ToList();
            int selectIndex = 0;
            var item = e as MyPcBaseMusicListItem;
            if (item != null) {
                item.IsPlaying = true;
                // The index sent to the speaker is the item's position in this playlist: clicking
                // the third song gives selectIndex 2.
                selectIndex = SongList.IndexOf(item);
                
                SongList[selectIndex].IsSelected = true;
                // Focus is set on the shared queue playlist held by MyPcPlaylists, which is not
                // necessarily this instance, so the playing marker is updated there.
                MyPcPlaylists.Instance.QueuePlaylist.SetFocuSong(item.ObjectID, true);
                ISpeakerCommunicator currCommunicator = MyPcPlaylists.Instance.CurrentCommunicator;
                // With no current speaker, the selection and playing flags are still set, but no
                // playback request is queued.
                if (currCommunicator != null) {
                    currCommunicator.RequestsQueueManager.EnqueueRequest(Controllers.Communicators.UicCpm.RequestsFactoryDms.ScrollPlay(selectIndex ,item.Dmsuid), ActionPriority.Normal);
                }
            }
        }
        public ICommand ObjectDropCommand {
            get {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(e => ObjectDropExecute(e)));
            }
        }
        /// <summary>
        /// Packs this playlist and the drop payload into a two-element array, so the drop handler
        /// knows which playlist received the drop. With no drop command set, the drop is ignored.
        /// </summary>
        private void ObjectDropExecute(object e) {
            if (SongDropCommand != null)
                SongDropCommand.Execute(new object[] { this, e });
        }
#endregion
    }
}
