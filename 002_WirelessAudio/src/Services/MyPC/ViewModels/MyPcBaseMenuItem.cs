/*
 * View-model base for a PC music library menu entry. It fills one observable list with song,
 * album, artist, genre or folder rows from DmsServerController queries, and exposes WPF commands
 * to browse, search, sort, select, play and queue those rows. The constructor subscribes to the
 * ServiceBaseViewModel's ResponseEventProvider, and Dispose detaches those handlers, so each
 * instance has to be disposed to stop receiving responses. Selection is kept on each row; the
 * SelectedItem setter applies Shift/Ctrl range logic, and the play, queue, favorite and playlist
 * commands act on whatever rows are selected when they run. Listing, paging, refresh and
 * navigating up are empty virtual hooks here, while search and album/artist drill-down are
 * implemented in this class and replace the list contents.
 */
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS;
using WirelessAudio.DMS.Controller;
using WirelessAudio.ExtensionMethods;
using WirelessAudio.Helpers;
using WirelessAudio.Models.SourceModels;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services.MyPC.ViewModels
{
	public class MyPcBaseMenuItem : SourceMenuItem, IDisposable
	{
        #region fields
        /// <summary>
        /// Static, so this flag is shared by every instance. When it is true, a plain click in the
        /// SelectedItem setter only resets the flag and moves the shift anchor, instead of
        /// replacing the selection.
        /// </summary>
        public static bool _checkClick = false;
        protected ServiceBaseViewModel _serviceBaseViewModel;
        /// <summary>
        /// DMS id of the album or artist currently being browsed, set by GetAlbumSongsExecute and
        /// GetArtistSongsExecute.
        /// </summary>
        protected string _currentParentId = string.Empty;
        protected string _dmsUid = string.Empty;
        /// <summary>
        /// Backing list bound as ListItems. Search, drill-down and the sorts all change it in place
        /// rather than replacing it, so the CollectionChanged handler attached in InitEventHandlers
        /// stays attached.
        /// </summary>
        protected ObservableCollection<MyPcBaseMusicListItem> _listItems = new ObservableCollection<MyPcBaseMusicListItem>();
        protected MyPcBaseMusicListItem _selectedItem = null;
        protected MyPcBaseMusicListItem _parentselectedItem = null;
        protected string _searchString = string.Empty;
        protected string _currentParentObject = string.Empty;
        protected int _itemsPerPage = 30;
        /// <summary>
        /// Shift-range anchor and end, as indexes into _listItems, where -1 means unset. _shiftend
        /// is set and reset inside a single setter call, so it is -1 between clicks.
        /// </summary>
        private int _shiftstart = -1;
        private int _shiftend = -1;
        /// <summary>
        /// Queue limit. AddToQueueExecute checks it against the current queue size plus the
        /// selected songs; PlayCheckedExecute checks it against the selected count alone.
        /// </summary>
        private int MAX_QUEUE_SONGS = 20000;
        private bool _isRoot = true;
        /// <summary>
        /// Cached result of the last IsMusicAvailable read, from which IsMusicNotAvailable is
        /// derived.
        /// </summary>
        private Visibility _isMusicVisible = Visibility.Collapsed;
        /// <summary>
        /// Sort direction flags. True means the next run of that sort is descending, after which
        /// the flag flips, so the first sort on any column is descending.
        /// </summary>
        private bool _isSort = true, _isArtistSort = true, _isGenresSort = true, _isAlbumSort = true, _isTimeSort = true;
        private bool _isToggleChecked = false, _isTimeChecked = false, _isArtistChecked = false, _isGenereChecked = false, _isAlbumChecked = false;
        protected bool _isAllSelected = false;
        protected bool _isSearching = false;

        /// <summary>
        /// Pagination state exposed through TotalItems, LoadedItems and IsLoaded. This class only
        /// stores it, since LoadNextPageExecute is an empty hook here.
        /// </summary>
        protected int _totalItems = 0;
        protected int _loadedItems = 0;
        protected bool _isLoaded = false;
        private bool _isActivated = false;

        #region RelayCommands

        /// <summary>
        /// Each command field is filled on first access to its property getter and reused after
        /// that.
        /// </summary>
        private ICommand _playSelectedCommand;
        private ICommand _playCheckedCommand;
        private ICommand _addToQueueCommand;
        private ICommand _addToFavoriteCommand;


        private ICommand _searchCommand;
        private ICommand _refreshlistFromMenuCommand;
        private ICommand _createPlaylistFromMenuCommand;
        private ICommand _addToPlaylistCommand;
        private ICommand _loadNextPageCommand;
        private ICommand _refreshMusicListCommand;
        private ICommand _refreshMusicListFromPathCommand;
        private ICommand _getAlbumSongs;
        private ICommand _getArtistSongsCommand;
        private ICommand _getUpperCommand;

        private RelayCommand _sortCommand;
        private RelayCommand _sortTimeCommand;
        private RelayCommand _sortArtistCommand;
        private RelayCommand _sortGenresCommand;
        private RelayCommand _sortAlbumsCommand;
      
        #endregion
        #endregion

        #region constructor
        /// <summary>
        /// The handlers attached by InitEventHandlers stay on the shared response provider until
        /// Dispose is called.
        /// </summary>
        public MyPcBaseMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(displayName)
        {
            _dmsUid = dmsUid;
            _serviceBaseViewModel = serviceBaseViewModel;
            InitEventHandlers();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Detaches every handler from InitEventHandlers, plus OnMusicInfoResponse, which
        /// PlayCheckedExecute attaches on demand. Overrides should call this method so the detach
        /// still happens.
        /// </summary>
        public virtual void Dispose()
        {
           _serviceBaseViewModel.ResponseEventProvider.OnMusicInfoResponse -= OnMusicInfoResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnMusicListResponse -= OnMusicListResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnSearchMusicListResponse -= OnSearchMusicListResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnCurrentDmsResponse -= OnCurrentDmsResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnReturnDmsResponse -= OnReturnDmsResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnDmsListResponse -= OnDmsListResponse;
        }
        #endregion

        #region methods
        /// <summary>
        /// OnMusicInfoResponse is not attached here; PlayCheckedExecute attaches it when checked
        /// songs are played.
        /// </summary>
        private void InitEventHandlers()
        {
            _serviceBaseViewModel.ResponseEventProvider.OnMusicListResponse += OnMusicListResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnSearchMusicListResponse+=OnSearchMusicListResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnCurrentDmsResponse += OnCurrentDmsResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnReturnDmsResponse += OnReturnDmsResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnDmsListResponse += OnDmsListResponse;
            
   
            // HasSongs is computed from the list on every read, so its change is raised on each
            // add, remove, clear or reorder to keep bindings current.
            _listItems.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged("HasSongs");
            };

        }

        /// <summary>
        /// Leaves search mode and empties the query before the virtual refresh, so
        /// ShowSearchResults and ClearButtonVisible are re-raised and the reload shows the plain
        /// listing.
        /// </summary>
        private void RefreshExecute()
        {
            IsSearching = false;
            SearchString = string.Empty;
            RefreshMusicListExecute();
        }
        /// <summary>
        /// Same search reset as RefreshExecute, but it reloads through the path-based hook.
        /// </summary>
        private void RefreshExecuteFromPath()
        {
            IsSearching = false;
            SearchString = string.Empty;
            RefreshMusicListFromPath();
        }
        /// <summary>
        /// Builds a song row from a DMS item. The millisecond duration becomes a playtime through
        /// MillisecondsToPlaytime, and the album title with its local art path becomes the grouping
        /// category. The row is wired to this menu's refresh-playlist, queue, favorite and
        /// create-playlist commands. The DMS id comes from DmsHelper.DmsUid rather than _dmsUid,
        /// and index becomes PlayIndex as the caller gives it.
        /// </summary>
        protected MyPcBaseMusicListItem ParseMusicObject(DMSLibWrapper.LMC_ItemInfo itemInfo, int index)
        {
            return new MyPcSongListItem(_serviceBaseViewModel, itemInfo.browseID, DmsHelper.DmsUid, itemInfo.parentID, RefreshPlaylistFromMenuCommand, this.AddToQueueCommand, AddToFavoriteCommand)
            {
                Title = itemInfo.title,
                Artist = itemInfo.artist,
                Album = itemInfo.album,
                Thumbnail = itemInfo.albumArtUri,
                Genre = itemInfo.genre,
                TimeLength = itemInfo.duration.MillisecondsToPlaytime(),
                PlayIndex = index,
                Category = new CategoryInfo()
                {
                    Title = itemInfo.album,
                    Thumbnail = itemInfo.albumArtLocalPath
                },
                CreatePlaylistCommand = this.CreatePlaylistFromMenuCommand,
            };
        }
        /// <summary>
        /// Turns a DMS container into the row type for the requested kind. Every kind copies the
        /// title; album and artist rows also copy it into Album. Any other kind yields a bare base
        /// row with an empty id.
        /// </summary>
        protected MyPcBaseMusicListItem ParseContainerObject(DMSLibWrapper.LMC_ContainerInfo item, PcMusicItemType type)
        {
            switch (type)
            {
                case PcMusicItemType.Album:
                    return new MyPcAlbumListItem(_serviceBaseViewModel, item.browseID, DmsUid)
                    {
                        Title = item.title,
                        Artist = item.artist,
                        Album = item.title,
                        Thumbnail = item.albumArtUri
                    };
                case PcMusicItemType.Artist:
                    return new MyPcArtistListItem(_serviceBaseViewModel, item.browseID, DmsUid)
                    {
                        Title = item.title,
                        Artist = item.artist,
                        Album = item.title,
                        Thumbnail = item.albumArtUri,
                        Category = new CategoryInfo()
                        {
                            Title = string.IsNullOrEmpty(item.title) ? string.Empty : item.title.Equals("<unknown>") ? "unknown" : item.title[0].ToString(),
                        }
                    };
                case PcMusicItemType.Genre:
                    return new MyPcGenreListItem(_serviceBaseViewModel, item.browseID, DmsUid)
                    {
                        Title = item.title,
                    };
                case PcMusicItemType.Folder:
                    return new MyPcFolderListItem(_serviceBaseViewModel, item.browseID, DmsUid)
                    {
                        Title = item.title,
                    };
                default:
                    return new MyPcBaseMusicListItem(_serviceBaseViewModel, "", DmsHelper.DmsUid);
            }
        }
        /// <summary>
        /// Fetches every song (start 0, count int.MaxValue) and filters locally. search_str must
        /// already be lowercase, as SearchExecute passes it, because the test is a substring match
        /// on the lowercased title. Only Item entries are considered, and index counts matches
        /// only, so the third match gets PlayIndex 2 wherever it sits in the full list.
        /// </summary>
        protected void SearchSongs(string search_str)
        {
            var musicListInfo = DmsServerController.Instance.LMC_GetSongs(0, int.MaxValue);

            if (musicListInfo != null)
            {
                int index = 0;
                foreach (var item in musicListInfo.lmcList)
                {
                    if (item.type == (int)MusicListItemType.Item)
                    {
                        MyPcBaseMusicListItem media = ParseMusicObject((DMSLibWrapper.LMC_ItemInfo)item.@object, index);

                        if (media.Title.ToLower().Contains(search_str))
                        {
                            // Replaces the album category set by ParseMusicObject, so all matching
                            // songs fall under one heading.
                            media.Category = new CategoryInfo()
                            {
                                Title=("Songs"),
                            };
                            _listItems.Add(media);
                            index++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same full fetch and local title filter as SearchSongs, but over the album list. Matched
        /// albums open through GetAlbumSongs when they are selected.
        /// </summary>
        protected void SearchAlbums(string search_str)
        {
            var response = DmsServerController.Instance.LMC_GetAlbumList(0, int.MaxValue);

            if (response != null)
            {
                foreach (var item in response.lmcList)
                {
                    if (item.type == (int)MusicListItemType.Container)
                    {
                        MyPcBaseMusicListItem media = ParseContainerObject((DMSLibWrapper.LMC_ContainerInfo)item.@object, PcMusicItemType.Album);

                        if (media.Title.ToLower().Contains(search_str))
                        {
                            media.ItemSelectCommand = GetAlbumSongs;
                            media.Category = new CategoryInfo()
                            {
                                Title = ("Albums"),
                            };
                            _listItems.Add(media);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same full fetch and local title filter, over the artist list. Matched artists open
        /// through GetArtistSongsCommand.
        /// </summary>
        protected void SearchArtists(string search_str)
        {
            var response = DmsServerController.Instance.LMC_GetArtistList(0, int.MaxValue);

            if (response != null)
            {
                foreach (var item in response.lmcList)
                {
                    if (item.type == (int)MusicListItemType.Container)
                    {
                        MyPcBaseMusicListItem media = ParseContainerObject((DMSLibWrapper.LMC_ContainerInfo)item.@object, PcMusicItemType.Artist);

                        if (media.Title.ToLower().Contains(search_str))
                        {
                            // GetArtistSongsExecute uses the command parameter and falls back to
                            // CurrItem, whereas the album path reads _selectedItem.
                            media.ItemSelectCommand = GetArtistSongsCommand;
                            media.Category = new CategoryInfo()
                            {
                                Title = ("Artists"),
                            };
                            _listItems.Add(media);
                        }
                    }
                }
            }
        }
        #endregion


        #region properties

        public string DmsUid { get { return _dmsUid; } }
        public ObservableCollection<MyPcBaseMusicListItem> ListItems { get { return _listItems; } }
        /// <summary>
        /// Static wrapper over the shared _checkClick flag.
        /// </summary>
        public static bool CheckClick
        {
            get { return _checkClick; }
            set { _checkClick = value; }
        }
        /// <summary>
        /// Setting a song row applies the gesture read from the live keyboard state: Shift extends
        /// a range, Ctrl adds, and a plain click replaces. Marks are cleared through each row's
        /// IsSelected and set through SetParentTrue. Null and non-song values are stored and
        /// notified without touching any marks.
        /// </summary>
        public MyPcBaseMusicListItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (value != null && value is MyPcSongListItem)
                {
                    if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                        System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                    {
                        // The first Shift-click with no anchor only records the anchor.
                        if (_shiftstart == -1)
                        {
                            _shiftstart = _listItems.IndexOf(_selectedItem);
                        }
                        else if (_shiftend == -1)
                        {
                            // A later Shift-click clears every mark, then marks the inclusive
                            // range between the anchor and this row, in either direction. Example:
                            // anchor 2 and a click on 5 marks rows 2 to 5. A following Shift-click
                            // on 0 marks rows 0 to 2, because _shiftend is reset while the anchor
                            // stays.
                            _shiftend = _listItems.IndexOf(_selectedItem);
                            for (int i = 0; i < ListItems.Count; i++)
                            {
                                _listItems.ElementAt(i).IsSelected = false;
                            }
                            if (_shiftstart < _shiftend)
                            {
                                for (int i = _shiftstart; i <= _shiftend; i++)
                                {
                                    _listItems.ElementAt(i).SetParentTrue();
                                }
                            }
                            else
                            {
                                for (int i = _shiftend; i <= _shiftstart; i++)
                                {
                                    _listItems.ElementAt(i).SetParentTrue();
                                }
                            }
                            _shiftend = -1;
                        }
                    }
                    else if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                        System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                    {
                        // Ctrl adds this row without clearing the others and moves the anchor to
                        // it.
                        _selectedItem.SetParentTrue();
                        _shiftstart = _listItems.IndexOf(_selectedItem);
                        _shiftend = -1;
                    }
                    else if (_checkClick == false)
                    {
                        // A plain click while _checkClick is false: only this row is marked, and
                        // it becomes the new anchor.
                        for (int i = 0; i < ListItems.Count; i++)
                        {
                            _listItems.ElementAt(i).IsSelected = false;
                        }
                        _selectedItem.SetParentTrue();
                        _shiftstart = _listItems.IndexOf(_selectedItem);
                        _shiftend = -1;
                    }
                    else if (System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.LeftShift) ||
                        System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.RightShift))
                    {
                        // Reached when _checkClick is set and neither modifier applied. The
                        // existing marks are left as they are; only the flag is consumed and the
                        // anchor moved.
                        _checkClick = false;
                        _shiftstart = _listItems.IndexOf(_selectedItem);
                        _shiftend = -1;
                    }
                }

                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Set by GetAlbumSongsExecute to whatever row was selected when drilling in, even if that
        /// row is not an album.
        /// </summary>
        public MyPcBaseMusicListItem ParentSelectedItem
        {
            get { return _parentselectedItem; }
            set
            {
                _parentselectedItem = value;
                OnPropertyChanged("ParentSelectedItem");
            }
        }
        public bool IsToggleChecked
        {
            get { return _isToggleChecked; }
            set
            {
                _isToggleChecked = value;
                OnPropertyChanged("IsToggleChecked");
            }
        }

        public bool IsTimeChecked
        {
            get { return _isTimeChecked; }
            set
            {
                _isTimeChecked = value;
                OnPropertyChanged("IsTimeChecked");
            }
        }

        public bool IsArtistChecked
        {
            get { return _isArtistChecked; }
            set
            {
                _isArtistChecked = value;
                OnPropertyChanged("IsArtistChecked");
            }
        }

        public bool IsGenereChecked
        {
            get { return _isGenereChecked; }
            set
            {
                _isGenereChecked = value;
                OnPropertyChanged("IsGenereChecked");
            }
        }

        public bool IsAlbumChecked
        {
            get { return _isAlbumChecked; }
            set
            {
                _isAlbumChecked = value;
                OnPropertyChanged("IsAlbumChecked");
            }
        }

        /// <summary>
        /// Getter is true only when the list holds at least one song and every song is selected;
        /// non-song rows are ignored, and an empty list reads false. Setter applies the value to
        /// song rows only.
        /// </summary>
        public bool IsAllSelected
        {
            get { return HasSongs ? _listItems.Where(e => e is MyPcSongListItem).All(e => e.IsSelected) : false; }
            set
            {
                _isAllSelected = value;
                foreach (var item in ListItems)
                {
                    if (item is MyPcSongListItem)
                    {
                        item.IsSelected = _isAllSelected;
                    }
                }
                OnPropertyChanged("IsAllSelected");
            }
        }

        /// <summary>
        /// Also raises ClearButtonVisible, which is derived from the query.
        /// </summary>
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                OnPropertyChanged("SearchString");
                OnPropertyChanged("ClearButtonVisible");
            }
        }

        /// <summary>
        /// Also raises ShowSearchResults, which depends on this flag and on IsRoot.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
                OnPropertyChanged("ShowSearchResults");
            }
        }
        public bool ClearButtonVisible
        {
            get { return !string.IsNullOrEmpty(_searchString); }
        }

        /// <summary>
        /// Title of the album or artist being browsed, set by the drill-down methods.
        /// </summary>
        public string CurrentParentObject
        {
            get
            {
                return _currentParentObject;
            }
            set
            {
                _currentParentObject = value;
                OnPropertyChanged("CurrentParentObject");
            }
        }
        #region pagination
        public int ItemsPerPage
        {
            get
            {
                return _itemsPerPage;
            }
            set
            {
                _itemsPerPage = value;
                OnPropertyChanged("ItemsPerPage");
            }
        }
        public int TotalItems
        {
            get
            {
                return _totalItems;
            }
            set
            {
                _totalItems = value;
                OnPropertyChanged("TotalItems");
            }
        }
        public int LoadedItems
        {
            get
            {
                return _loadedItems;
            }
            set
            {
                _loadedItems = value;
                OnPropertyChanged("LoadedItems");
            }
        }

        /// <summary>
        /// IsLoaded and IsActivated raise no change notification; they are plain state flags.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                _isLoaded = value;
            }
        }

        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
            set
            {
                _isActivated = value;
            }
        }
        #endregion

        /// <summary>
        /// Cleared after drilling into an album or artist, and set again by SearchExecute.
        /// ShowSearchResults requires both this and IsSearching.
        /// </summary>
        public bool IsRoot
        {
            get { return _isRoot; }
            set
            {
                _isRoot = value;
                OnPropertyChanged("IsRoot");
                OnPropertyChanged("ShowSearchResults");
            }
        }
        /// <summary>
        /// Computed on every read, and notified from the CollectionChanged handler set in
        /// InitEventHandlers.
        /// </summary>
        public bool HasSongs
        {
            get
            {
                return _listItems.Any(e => e is MyPcSongListItem);
            }
        }
        public bool ShowSearchResults
        {
            get { return _isRoot && _isSearching; }
        }

        /// <summary>
        /// Reads the flag from the main window's MainApplicationViewModel when the DataContext is
        /// one, and caches it. Otherwise the last cached value is returned, which starts as
        /// Collapsed. The setter stores nothing and only raises the change, which makes bindings
        /// re-read the getter.
        /// </summary>
        public Visibility IsMusicAvailable
        {
            get
            {
                MainApplicationViewModel obj = System.Windows.Application.Current.MainWindow.DataContext as MainApplicationViewModel;
                if (obj != null)
                {
                    _isMusicVisible = obj.IsMusicAvailable;
                }
                return _isMusicVisible;
                
            }
            set
            {
               
                OnPropertyChanged("IsMusicAvailable");
            }
        }
        /// <summary>
        /// Inverse of the cached value: Visible gives Hidden, and anything else gives Visible. It
        /// reflects the last IsMusicAvailable read, so it is only current after that getter has
        /// run.
        /// </summary>
        public Visibility IsMusicNotAvailable
        {
            get
            {
                if (_isMusicVisible == Visibility.Visible)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
            set
            {
                OnPropertyChanged("IsMusicNotAvailable");
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Can execute only while some row is selected; the action plays it only if that row is a
        /// song.
        /// </summary>
        public ICommand PlaySelectedCommand
        {
            get
            {
                return _playSelectedCommand ?? (_playSelectedCommand = new RelayCommand(
                    e =>
                    {
                        PlaySelectedExecute();
                    }, p => SelectedItem != null
                 ));
            }
        }
        /// <summary>
        /// The can-execute predicate also raises IsAllSelected, so each re-evaluation refreshes the
        /// select-all binding. The queue and favorite commands follow the same pattern.
        /// </summary>
        public ICommand PlayCheckedCommand
        {
            get
            {
                return _playCheckedCommand ?? (_playCheckedCommand = new RelayCommand(
                    e =>
                    {
                        PlayCheckedExecute(e);
                    }, p =>
                    {
                        OnPropertyChanged("IsAllSelected");
                        return ListItems.Any(x => x.IsSelected);
                    }
                 ));
            }
        }

        public ICommand AddToQueueCommand
        {
            get
            {

                return _addToQueueCommand ?? (_addToQueueCommand = new RelayCommand(
                    e =>
                    {
                        AddToQueueExecute(e);
                    }, p =>
                    {
                        OnPropertyChanged("IsAllSelected");
                        return ListItems.Any(x => x.IsSelected);
                    }
                 ));
            }
        }


        public ICommand AddToFavoriteCommand
        {
            get
            {

                return _addToFavoriteCommand ?? (_addToFavoriteCommand = new RelayCommand(
                    e =>
                    {
                        AddToFavoriteExecute(e);
                    }, p =>
                    {
                        OnPropertyChanged("IsAllSelected");
                        return ListItems.Any(x => x.IsSelected);
                    }
                 ));
            }
        }

        /// <summary>
        /// A non-empty query runs the search. An empty one leaves search mode and reloads through
        /// the refresh hook.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new RelayCommand(
                    e =>
                    {
                        if (!string.IsNullOrEmpty(_searchString))
                        {
                            SearchExecute();
                        }
                        else
                        {
                            IsSearching = false;
                            RefreshMusicListExecute();
                        }

                    }
                 ));
            }
        }
        /// <summary>
        /// Handed to every song row by ParseMusicObject; its parameter is the song to add to the
        /// queue.
        /// </summary>
        public ICommand RefreshPlaylistFromMenuCommand
        {
            get
            {
                return _refreshlistFromMenuCommand ?? (_refreshlistFromMenuCommand = new RelayCommand(
                    e =>
                    {
                        this.RefreshPlayList(e);
                    }));
            }
        }
        /// <summary>
        /// The parameter is an object array holding the target playlist and a song; see
        /// CreatePlaylistExecute.
        /// </summary>
        public ICommand CreatePlaylistFromMenuCommand
        {
            get
            {
                return _createPlaylistFromMenuCommand ?? (_createPlaylistFromMenuCommand = new RelayCommand(
                    e =>
                    {
                        this.CreatePlaylistExecute(e);
                    }));
            }
        }
        /// <summary>
        /// Can execute while any row is selected, whether song or container.
        /// </summary>
        public ICommand AddToPlaylistCommand
        {
            get
            {
                return _addToPlaylistCommand ?? (_addToPlaylistCommand = new RelayCommand(
                    e =>
                    {
                        AddToPlaylistExecute(e);
                    }, p =>
                    {
                        return ListItems.Any(e => e.IsSelected);
                    }));
            }
        }

        public ICommand LoadNextPageCommand
        {
            get
            {
                return _loadNextPageCommand ?? (_loadNextPageCommand = new STARelayCommand(
                    e =>
                    {
                        LoadNextPageExecute();
                    }));
            }
        }

        public ICommand RefreshMusicListCommand
        {
            get
            {
                return _refreshMusicListCommand ?? (_refreshMusicListCommand = new RelayCommand(
                    e =>
                    {
                        RefreshExecute();
                    }));
            }
        }

        public ICommand RefreshMusicListFromPathCommand
        {
            get
            {
                return _refreshMusicListFromPathCommand ?? (_refreshMusicListFromPathCommand = new RelayCommand(
                    e =>
                    {
                        RefreshExecuteFromPath();
                    }));
            }
        }
        /// <summary>
        /// Ignores its parameter, because GetAlbumSongsExecute works on SelectedItem.
        /// </summary>
        public ICommand GetAlbumSongs
        {
            get
            {
                return _getAlbumSongs ?? (_getAlbumSongs = new RelayCommand(
                    e =>
                    {
                        GetAlbumSongsExecute();
                    }));
            }
        }
        public ICommand GetArtistSongsCommand
        {
            get
            {
                return _getArtistSongsCommand ?? (_getArtistSongsCommand = new RelayCommand(
                    e =>
                    {
                        GetArtistSongsExecute(e);
                    }));
            }
        }
        public ICommand GetUpperCommand
        {
            get
            {
                return _getUpperCommand ?? (_getUpperCommand = new RelayCommand(
                    e =>
                    {
                        GetUpperExecute();
                    }));
            }
        }

        /// <summary>
        /// Delegates to the song row's own ItemSelectCommand with a null parameter.
        /// </summary>
        private void PlaySelectedExecute()
        {
            var selectedObject = _selectedItem;
            if (selectedObject is MyPcSongListItem)
            {
                (_selectedItem as MyPcSongListItem).ItemSelectCommand.Execute(null);
            }
        }

        /// <summary>
        /// Passes every selected row, whatever its type, to AddFavoritesSongsToPlay.
        /// </summary>
        private void AddToFavoriteExecute(object param)
        {
            List<string> objectIdList = new List<string>();
            foreach (var item in ListItems)
            {
                if (item is MyPcSongListItem)
                {
                    var song = item as MyPcSongListItem;
                    if (song.IsSelected)
                    {
                        objectIdList.Add(song.ObjectID);
                    }
                }
            }
            MyPcPlaylists.Instance.AddFavoritesSongsToPlay(ListItems.Where(e=>e.IsSelected).ToList());
        }

        /// <summary>
        /// Checks the limit against the queue's QueueSongCount plus the selected songs, counting a
        /// missing queue as 0. Example: 19,990 queued plus 15 selected is 20,005, which is over
        /// 20,000, so nothing is added and the limit toast shows. On success the selected rows go
        /// to AddSongsToPlay and a confirmation toast appears.
        /// </summary>
        private void AddToQueueExecute(object param)
        {
            List<string> objectIdList = new List<string>();
            int queuecount = 0;
            if (MyPcPlaylists.Instance.QueuePlaylist != null)
            {
                queuecount = MyPcPlaylists.Instance.QueuePlaylist.QueueSongCount;
            }
            foreach (var item in ListItems)
            {
                if (item is MyPcSongListItem)
                {
                    var song = item as MyPcSongListItem;
                    if (song.IsSelected)
                    {
                        objectIdList.Add(song.ObjectID);
                    }
                }
            }

            if ((objectIdList.Count + queuecount) <= MAX_QUEUE_SONGS)
            {
                MyPcPlaylists.Instance.AddSongsToPlay(ListItems.Where(e => e.IsSelected).ToList());
                string toaststring = Resources.Common.HTS_SID_ADDED_TO_YOUR_QUEUE;
                PopUpFactory.ToastMessage(toaststring, 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage(string.Format(Resources.Common.COM_MAX_QUEUE_SONGS, this.MAX_QUEUE_SONGS), 6000, 440, 160);
            }
        }

        /// <summary>
        /// Replaces playback with the checked songs: it sends a play request for them and then
        /// records them as the queue list.
        /// </summary>
        private void PlayCheckedExecute(object param)
        {
            List<object> objectIdList = new List<object>();
            foreach (var item in ListItems)
            {
                if (item is MyPcSongListItem)
                {
                    var song = item as MyPcSongListItem;
                    if (song.IsSelected)
                    {
                        objectIdList.Add(song);
                    }
                }
            }
            // Detaching before attaching leaves a single subscription however often this runs, so
            // OnMusicInfoResponse marks the playing row once.
            _serviceBaseViewModel.ResponseEventProvider.OnMusicInfoResponse -= OnMusicInfoResponse;
            _serviceBaseViewModel.ResponseEventProvider.OnMusicInfoResponse += OnMusicInfoResponse;
            // With zero songs or more than MAX_QUEUE_SONGS, no request is sent and the limit toast
            // is shown.
            if (objectIdList.Count > 0 && objectIdList.Count <= MAX_QUEUE_SONGS)
            {
                // objectIdList is passed by ref, so SetQueueList receives whatever list the
                // request factory leaves in the variable.
                _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, objectIdList.Count, _dmsUid, ref objectIdList, DmsHelper.DMSDeviceName()), ActionPriority.Normal);
                MyPcPlaylists.Instance.SetQueueList(objectIdList, _dmsUid);
               
            }
            else
            {
                PopUpFactory.ToastMessage(string.Format(Resources.Common.COM_MAX_QUEUE_SONGS, this.MAX_QUEUE_SONGS), 6000, 440, 160);
            }
        }

        /// <summary>
        /// Adds one song to the existing queue playlist, or starts a queue with it through
        /// AddSongsToPlay when there is none. It then marks that song as playing in this list by
        /// ObjectID and clears the flag on every other row. A null or non-song parameter does
        /// nothing.
        /// </summary>
        private void RefreshPlayList(object param)
        {
            if (param != null)
            {
                var song = param as MyPcSongListItem;
                if (song != null)
                {
                    if (MyPcPlaylists.Instance.QueuePlaylist != null)
                    {
                        MyPcPlaylists.Instance.QueuePlaylist.AddSong(song);
                        MyPcPlaylists.Instance.IsSongList = true;
                    }
                    else
                    {
                        List<MyPcBaseMusicListItem> itemList = new List<MyPcBaseMusicListItem>();
                        if (itemList != null)
                        {
                            itemList.Add(song);
                        }
                        MyPcPlaylists.Instance.AddSongsToPlay(itemList);
                    }

                    string objectID = song.ObjectID;
                    if (!string.IsNullOrEmpty(objectID))
                    {
                        foreach (var item in _listItems)
                        {
                            if (item.ObjectID != objectID)
                            {
                                item.IsPlaying = false;
                            }
                            else
                            {
                                item.IsPlaying = true;
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Expects values[0] as the target and values[1] as the song whose menu was used. That song
        /// is appended to the selected rows if it is not already selected. A MyPcPlaylist target
        /// receives the rows directly. Any other non-null target stages the rows with
        /// CreateListForItemsToBeAddedInPLaylist and runs CreatePlayListCommand.
        /// </summary>
        private void CreatePlaylistExecute(object param)
        {
            object[] values = param as object[];

            if (values != null)
            {
                object playList = values[0];
                MyPcSongListItem song = values[1] as MyPcSongListItem;

                // A missing target or song returns here, before the clearing loop, so the marks
                // remain.
                if (playList == null || song == null) return;

                List<MyPcBaseMusicListItem> objectIdList = ListItems.Where(e => e.IsSelected).ToList();
                if (!song.IsSelected)
                {
                    objectIdList.Add(song);
                }

                if (playList is MyPcPlaylist)
                {
                    MyPcPlaylists.Instance.AddSongsToPlaylist(objectIdList, playList as MyPcPlaylist);
                }
                else
                {
                    if (objectIdList.Count > 0)
                    {
                        MyPcPlaylists.Instance.CreateListForItemsToBeAddedInPLaylist(objectIdList);
                        MyPcPlaylists.Instance.CreatePlayListCommand.Execute(null);
                    }
                }
            }
            // Reached in every other case, including a non-array parameter, so all marks are
            // cleared afterwards.
            foreach (var item in this.ListItems)
	            {
                    item.IsSelected = false;
	            }
        }
        /// <summary>
        /// Stages the selected rows and passes them to AddSongsToPlaylist. Both reads have to come
        /// before the loop that clears the marks.
        /// </summary>
        private void AddToPlaylistExecute(object param)
        {
           
              MyPcPlaylists.Instance.CreateListForItemsToBeAddedInPLaylist(ListItems.Where(
                        e => e.IsSelected).ToList());
				MyPcPlaylists.Instance.AddSongsToPlaylist(ListItems.Where(
                        e => e.IsSelected).ToList());              

                foreach (var item in this.ListItems)
	            {
                    item.IsSelected = false;
	            }

        } 
        #region ui model methods

        /// <summary>
        /// Empty hooks for DMS responses routed from the provider.
        /// </summary>
        protected virtual void OnReturnDmsResponse(object obj)
        {
        }

        protected virtual void OnCurrentDmsResponse(object obj)
        {
        }

        protected virtual void OnDmsListResponse(object obj)
        {
        }
        /// <summary>
        /// Drills into the album in SelectedItem: records its id and title, empties the list, then
        /// loads the album's item entries. If the DMS call returns null, the list stays empty and
        /// IsRoot is not cleared. PlayIndex is the position in the raw response, so an item that
        /// follows one container at position 0 gets index 1.
        /// </summary>
        protected void GetAlbumSongsExecute()
        {
            MyPcAlbumListItem aselectedItem = _selectedItem as MyPcAlbumListItem;
            ParentSelectedItem = _selectedItem;
            if (aselectedItem != null)
            {
                _currentParentId = _selectedItem.ObjectID;
                CurrentParentObject = aselectedItem.Title;
                _listItems.Clear();
                var response = DmsServerController.Instance.LMC_GetContentsOfAlbum(aselectedItem.ObjectID, 0, int.MaxValue);
                if (response == null)
                {
                    return;
                }
                for (int index = 0; index < response.lmcList.Count; index++)
                {
                    DMSLibWrapper.LMC_ObjectInfo item = response.lmcList[index];
                    if (item.type == (int)DMSLibWrapper.LMC_ObjectType.OBJ_ITEM)
                    {
                        var media = ParseMusicObject((DMSLibWrapper.LMC_ItemInfo)item.@object, index) as MyPcSongListItem;
                        if (media != null)
                            _listItems.Add(media);
                    }
                }
                IsRoot = false;
            }
    }
        /// <summary>
        /// The artist last opened by GetArtistSongsExecute, kept so that a later call with a null
        /// parameter reopens the same artist.
        /// </summary>
        public MyPcBaseMusicListItem CurrItem
        {
            get
            {
                return _currItem;
            }
            set
            {
                _currItem = value;
                OnPropertyChanged("CurrItem");
            }
        }
        MyPcBaseMusicListItem _currItem = null;
        /// <summary>
        /// Drills into an artist, with a non-null parameter replacing CurrItem. The list is cleared
        /// only after a non-null response, so a failed call keeps the old rows. Each song is
        /// grouped under its album title and thumbnail, and index counts added songs only.
        /// </summary>
        protected void GetArtistSongsExecute(object parameter)
        {
            if (parameter != null)
            {
                CurrItem = parameter as MyPcBaseMusicListItem;
            }
            if (CurrItem != null)
            {
                _currentParentId = CurrItem.ObjectID;
                CurrentParentObject = CurrItem.Title;
                var response = DmsServerController.Instance.LMC_GetContentsOfArtist(_currentParentId, 0, int.MaxValue);

                if (response != null)
                {
                    _listItems.Clear();
                   
                    int index = 0;
                    foreach (var item in response.lmcList)
                    {
                        if (item.type == (int)MusicListItemType.Item)
                        {
                            DMSLibWrapper.LMC_ItemInfo old_item = (DMSLibWrapper.LMC_ItemInfo)item.@object;
                            MyPcSongListItem media = ParseMusicObject(old_item, index) as MyPcSongListItem;
                            if (media != null)
                            {
                                media.Category = new CategoryInfo()
                                {
                                    Title = (media.Album),
                                    Thumbnail = media.Thumbnail
                                };
                                
                                index++;
                                _listItems.Add(media);
                            }
                        }
                    }
                    IsRoot = false;
                }
            }
        }

#region Properties

        /// <summary>
        /// Direct access to the sort direction flags, with no change notification.
        /// </summary>
        public bool IsSort { get { return _isSort; } set { _isSort = value; } }
        public bool IsArtistSort { get { return _isArtistSort; } set { _isArtistSort = value; } }
        public bool IsGenresSort { get { return _isGenresSort; } set { _isGenresSort = value; } }
        public bool IsAlbumSort { get { return _isAlbumSort; } set { _isAlbumSort = value; } }
        public bool IsTimeSort { get { return _isTimeSort; } set { _isTimeSort = value; } }

#endregion

#region Commands

        /// <summary>
        /// Each sort command is created on first access and reused; each one toggles its own
        /// direction flag.
        /// </summary>
        public RelayCommand SortCommand
        {
            get
            {
                if (_sortCommand == null)
                    _sortCommand = new RelayCommand(OnSortSongs);

                return _sortCommand;
            }
        }

        public RelayCommand SortTimeCommand
        {
            get
            {
                if (_sortTimeCommand == null)
                    _sortTimeCommand = new RelayCommand(OnSortTime);

                return _sortTimeCommand;
            }
        }

        public RelayCommand SortArtistCommand
        {
            get
            {
                if (_sortArtistCommand == null)
                    _sortArtistCommand = new RelayCommand(OnSortArtist);

                return _sortArtistCommand;
            }
        }

        public RelayCommand SortGenresCommand
        {
            get
            {
                if (_sortGenresCommand == null)
                    _sortGenresCommand = new RelayCommand(OnSortGenres);

                return _sortGenresCommand;
            }
        }

        public RelayCommand SortAlbumsCommand
        {
            get
            {
                if (_sortAlbumsCommand == null)
                    _sortAlbumsCommand = new RelayCommand(OnSortAlbum);

                return _sortAlbumsCommand;
            }
        }

#endregion

#region Methods

        /// <summary>
        /// Sorts by title in the direction given by _isSort, then flips the flag: starting from
        /// true, the first run is descending and the second ascending. String CompareTo orders by
        /// the current culture.
        /// </summary>
        private void OnSortSongs(object param)
        {
            if (_isSort == true)
            {
                _listItems.DescendingSort((x, y) => x.Title.CompareTo(y.Title));
            }
            else
            {
                _listItems.Sort((x, y) => x.Title.CompareTo(y.Title));
            }
            _isSort = !_isSort;
            // Raised so bindings re-read ListItems after the reorder.
            OnPropertyChanged("ListItems");
        }

        /// <summary>
        /// Same toggle pattern, keyed on TimeLength with _isTimeSort.
        /// </summary>
        private void OnSortTime(object param)
        {
            if (_isTimeSort == true)
            {
                _listItems.DescendingSort((x, y) => x.TimeLength.CompareTo(y.TimeLength));
            }
            else
            {
                _listItems.Sort((x, y) => x.TimeLength.CompareTo(y.TimeLength));
            }
            _isTimeSort = !_isTimeSort;
            OnPropertyChanged("ListItems");
        }

        /// <summary>
        /// Same toggle pattern, keyed on Artist with _isArtistSort.
        /// </summary>
        private void OnSortArtist(object param)
        {
            if (_isArtistSort == true)
            {
                _listItems.DescendingSort((x, y) => x.Artist.CompareTo(y.Artist));
            }
            else
            {
                _listItems.Sort((x, y) => x.Artist.CompareTo(y.Artist));
            }
            _isArtistSort = !_isArtistSort;
            OnPropertyChanged("ListItems");
        }

        /// <summary>
        /// Same toggle pattern, keyed on Genre with _isGenresSort.
        /// </summary>
        private void OnSortGenres(object param)
        {
            if (_isGenresSort == true)
            {
                _listItems.DescendingSort((x, y) => x.Genre.CompareTo(y.Genre));
            }
            else
            {
                _listItems.Sort((x, y) => x.Genre.CompareTo(y.Genre));
            }
            _isGenresSort = !_isGenresSort;
            OnPropertyChanged("ListItems");
        }

        /// <summary>
        /// Same toggle pattern, keyed on Album with _isAlbumSort.
        /// </summary>
        private void OnSortAlbum(object param)
        {
            if (_isAlbumSort == true)
            {
                _listItems.DescendingSort((x, y) => x.Album.CompareTo(y.Album));
            }
            else
            {
                _listItems.Sort((x, y) => x.Album.CompareTo(y.Album));
            }
            _isAlbumSort = !_isAlbumSort;
            OnPropertyChanged("ListItems");
        }

#endregion
        /// <summary>
        /// Empty hook. OnSearchMusicListResponse forwards successful search results here, so an
        /// override handles both listing and search responses.
        /// </summary>
        protected virtual void OnMusicListResponse(XElement root)
        {
        }

        /// <summary>
        /// Forwards only when the response element's result attribute is "ok". Otherwise it leaves
        /// search mode and clears IsBusy on the ServiceBaseViewModel.
        /// </summary>
        protected virtual void OnSearchMusicListResponse(XElement obj)
        {
            if (obj.Element("response").GetElementAttrValue("result") == "ok")
            {
                OnMusicListResponse(obj);
            }
            else
            {
                IsSearching = false;
                _serviceBaseViewModel.IsBusy = false;
            }
        }
        /// <summary>
        /// Handles the now-playing info enabled by PlayCheckedExecute. The objectid goes to
        /// SetFocuSong on the selected, queue and favorite playlists wherever each exists. This
        /// list then marks the matching row as playing and clears the rest; an empty id leaves the
        /// row flags unchanged.
        /// </summary>
        private void OnMusicInfoResponse(XElement obj)
        {
            if (obj != null)
            {
                string objectId = obj.GetElementValue("objectid");
                if (MyPcPlaylists.Instance != null)
                {
                    MyPcPlaylist selPlayList = MyPcPlaylists.Instance.SelectedPlaylist;
                    if (selPlayList != null)
                    {
                        selPlayList.SetFocuSong(objectId);
                    }
                }
                if (MyPcPlaylists.Instance != null)
                {
                    MyPcQueuelist selPlayList = MyPcPlaylists.Instance.QueuePlaylist;
                    if (selPlayList != null)
                    {
                        selPlayList.SetFocuSong(objectId);
                    }
                }
                if(MyPcPlaylists.Instance != null)
                {
                    MyPcPlaylist selPlayList = MyPcPlaylists.Instance.FavoritePlaylist;
                    if (selPlayList != null)
                    {
                        selPlayList.SetFocuSong(objectId);
                    }
                }
                if (!string.IsNullOrEmpty(objectId))
                {
                    foreach (var item in _listItems)
                    {
                        if (item.ObjectID != objectId)
                        {
                            item.IsPlaying = false;
                        }
                        else
                        {
                            item.IsPlaying = true;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Empty paging hook behind LoadNextPageCommand.
        /// </summary>
        protected virtual void LoadNextPageExecute()
        {
        }

        /// <summary>
        /// Rebuilds the list from three full DMS fetches, appended as artists, then albums, then
        /// songs. IsRoot is forced true so ShowSearchResults turns on even after a drill-down. The
        /// query is lowercased once here because the Search methods compare it against lowercased
        /// titles.
        /// </summary>
        protected virtual void SearchExecute()
        {
            IsSearching = true;
            IsRoot = true;
            string search_str = _searchString.ToLower();
            ListItems.Clear();
            SearchArtists(search_str);
            SearchAlbums(search_str);
            SearchSongs(search_str);
        }
        /// <summary>
        /// Empty hooks for reloading, reloading by path and going up a level.
        /// </summary>
        protected virtual void RefreshMusicListExecute()
        {
        }
        protected virtual void RefreshMusicListFromPath()
        {
        }
        protected virtual void GetUpperExecute()
        {
        }

        /// <summary>
        /// Sets IsActivated without raising a change notification.
        /// </summary>
        public virtual void Activate()
        {
            this.IsActivated = true;
        }

        public virtual void Deactivate()
        {
             this.IsActivated = false;
        }

#endregion
#endregion
	}
}
