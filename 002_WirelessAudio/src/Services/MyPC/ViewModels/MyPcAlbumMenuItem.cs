/*
 * Browses the PC music library by album: the root level lists album containers from the media
 * server, and selecting one drills into that album's songs. _currentParentId holds "album" at the
 * root and the album id inside one; refresh and IsRoot both branch on it. Activate loads the album
 * list only the first time. Search clears the list and queries albums, artists and songs in that
 * order.
 */
using System.Windows.Input;
using DMSLibWrapper;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Server;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcAlbumMenuItem : MyPcBaseMenuItem
    {
        private ICommand _getAlbumsCommand; 

        public MyPcAlbumMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
            // "album" marks the root level. Any other value is the id of the album being shown.
            _currentParentId = "album";
        }

        public override void Activate()
        {
            base.Activate();
            // _isLoaded makes only the first activation load the albums; later activations keep
            // the current list and level.
            if (!_isLoaded)
            {
                _isLoaded = true;
                GetAlbumsExecute();
            }
        }

        /// <summary>
        /// Builds a playable song item from a server item record. It converts the millisecond
        /// duration to play time, records index as the play position and gives the category the
        /// artist and album art.
        /// </summary>
        protected MyPcBaseMusicListItem ParseMusicObject(LMC_ItemInfo itemInfo, int index)
        {
            
            return new MyPcSongListItem(this._serviceBaseViewModel, itemInfo.browseID, DmsHelper.DmsUid, itemInfo.parentID, null,null, null)
                {
                    Title = itemInfo.title,
                    Artist = itemInfo.artist,
                    Album = itemInfo.album,
                    Genre = itemInfo.genre,
                    Thumbnail = itemInfo.albumArtUri,
                    TimeLength = ServiceHelper.MillisecondsToPlaytime(itemInfo.duration),
                    PlayIndex = index,
                    Category = new CategoryInfo() { Title = itemInfo.artist, Thumbnail = itemInfo.albumArtUri },
                    CreatePlaylistCommand = CreatePlaylistFromMenuCommand
                };
        }

        protected override void RefreshMusicListExecute()
        {
            // At the root, a refresh reloads all albums. Inside an album, it reloads that album's
            // songs over the full range 0..int.MaxValue.
            if (_currentParentId == "album")
            {
                GetAlbumsExecute();
            }
            else
            {
                LMC_Info info = DmsServerController.Instance.LMC_GetContentsOfAlbum(this._currentParentId, 0, int.MaxValue);
                if (info != null)
                {
                    // The list is cleared only when the server returned data, so a null reply
                    // leaves the current songs shown.
                    ListItems.Clear();

                    for (int i = 0; i < info.lmcList.Count; i++)
                    {
                        LMC_ObjectInfo currentObject = info.lmcList[i];
                        // Only type 2 entries become songs. PlayIndex is the position in the raw
                        // server list, so with entries [other, song, song] the songs get 1 and 2.
                        if (currentObject.type == 2)
                        {
                            LMC_ItemInfo itemInfo = (LMC_ItemInfo)currentObject.@object;
                            MyPcBaseMusicListItem item = ParseMusicObject(itemInfo, i);
                            ListItems.Add(item);
                        }
                    }
                }
            }

            // IsRoot is derived after the branch and is true only at the album level.
            IsRoot = _currentParentId == "album";
        }

        protected override void RefreshMusicListFromPath()
        {
            // Rescans the configured content paths on the server, then returns to the album root,
            // so any open album is left.
            DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
            GetAlbumsExecute();
        }

        protected override void GetUpperExecute()
        {
            // Going up from a search rebuilds the search results; otherwise it returns to the
            // album list.
            if (IsSearching)
            {
                SearchExecute();
            }
            else
            {
                GetAlbumsExecute();
            }
        }

        protected override void SearchExecute()
        {
            this.IsSearching = true;
            this.IsRoot = true;
            string searchQuery = _searchString.ToLower();
        
            // The list is emptied first. Albums, artists and songs are then searched in that order
            // with the lowercased query.
            ListItems.Clear();
            SearchAlbums(searchQuery);
            SearchArtists(searchQuery);
            SearchSongs(searchQuery);
        }

        public ICommand GetAlbumsCommand {
            get {
                return _getAlbumsCommand ?? (_getAlbumsCommand = new RelayCommand(e => GetAlbumsExecute()));
            }
        }

        private void GetAlbumsExecute()
        {
            LMC_Info info = DmsServerController.Instance.LMC_GetAlbumList(0, int.MaxValue);
            // A null reply leaves the list, IsRoot and _currentParentId as they were.
            if (info != null)
            {
                ListItems.Clear();
                IsRoot = true;
                _currentParentId = "album";

                foreach (LMC_ObjectInfo currentObject in info.lmcList)
                {
                    // Only type 1 container entries are turned into albums. Selecting one runs the
                    // base GetAlbumSongs command.
                    if (currentObject.type == 1)
                    {
                        LMC_ContainerInfo album = (LMC_ContainerInfo)currentObject.@object;

                        MyPcAlbumListItem item = ParseContainerObject(album, PcMusicItemType.Album) as MyPcAlbumListItem;
                        item.ItemSelectCommand = GetAlbumSongs;
                        _listItems.Add(item);
                    }
                }
            }
        }
    }
}
