/*
 * The Albums tab of the global search: the albums the services found (opened at the service by
 * their media id), and the albums of My PC whose title holds the search text, opened into their
 * songs from the PC's media library.
 */
using CategoryInfo = WirelessAudio.Services.MyPC.Models.CategoryInfo;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using DMSLibWrapper;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.Services.MyPC.ViewModels;

namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    /// <summary>
    /// Fills one album list from two sources: a service's search reply through ProcessListResponse
    /// and addItem, and the PC's media library through ProcessMyPcResponse. GetAlbumSongsCommand
    /// then replaces the My PC album rows with that album's songs.
    /// </summary>
    internal class GlobalSearchAlbumsListItem : GlobalSearchBaseMenuItem
    {
        /// <summary>
        /// Set by ProcessMyPcResponse and handed to every My PC row, including the song rows that
        /// AlbumCommandExecute builds later.
        /// </summary>
        protected ServiceBaseViewModel _serviceBaseViewModel;
        /// <summary>
        /// Service name from the last list reply, which addItem stamps on each row as its group and
        /// icon.
        /// </summary>
        private string strcpname;
        private ICommand _getAlbumSongsCommand;

        public GlobalSearchAlbumsListItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
            TabName = Common.COM_SID_ALBUM;
        }

        public override void ProcessListResponse(XElement root)
        {
            // Read before the rows are parsed, because addItem tags each row with it.
            strcpname = XmlServiceHelper.GetElementValue(root, "cpname");
            base.ProcessAlbumListResponse(root);
            UseGroups = true;
        }

        public override void ProcessMyPcResponse(string searchString, ServiceBaseViewModel serviceBaseViewModel)
        {
            _serviceBaseViewModel = serviceBaseViewModel;
            // Asks for every album, from index 0 with count int.MaxValue, and filters them here.
            LMC_Info lmc = DmsServerController.Instance.LMC_GetAlbumList(0, int.MaxValue);
            // A null reply adds no rows, but grouping is still switched on below.
            if (lmc != null)
            {
                foreach (LMC_ObjectInfo o in lmc.lmcList)
                {
                    // Only container entries are albums; any other entry is skipped.
                    if (o.type != (int)PcBrowseItemType.CONTAINER) continue;
                    var item = (LMC_ContainerInfo)o.@object;
                    // Lowercases both strings for a case-insensitive substring match: the search
                    // "abba" matches the title "ABBA Gold". An empty search string matches every
                    // album.
                    if (!item.title.ToLower().Contains(searchString.ToLower())) continue;
                    // Title and Album both take the container title. Each row shares
                    // GetAlbumSongsCommand, so opening a row lists its songs.
                    _listItems.Add(new MyPcAlbumListItem(_serviceBaseViewModel, item.browseID, DmsHelper.DmsUid)
                    {
                        Title = item.title,
                        Artist = item.artist,
                        Album = item.title,
                        Thumbnail = item.albumArtUri,
                        NewPlayCommand = GetAlbumSongsCommand,
                        Categoryinfo = new CategoryInfo { Title = "Albums" },
                        Category = Common.Title_MyPC,
                        GroupIcon = "/Resources/Images/icon_source_pc.png"
                    });
                }
            }
            // Marks the album list as the top level; AlbumCommandExecute sets this to true once it
            // shows songs.
            IsNotRoot = false;
            UseGroups = true;
        }

        /// <summary>Opens a My PC album into its songs.</summary>
        public ICommand GetAlbumSongsCommand
        {
            get
            {
                // Created once and cached. The parameter is cast with "as", so anything other than
                // a MyPcBaseMusicListItem arrives as null.
                return _getAlbumSongsCommand ??
                       (_getAlbumSongsCommand = new RelayCommand(e => AlbumCommandExecute(e as MyPcBaseMusicListItem)));
            }
        }

        private void AlbumCommandExecute(MyPcBaseMusicListItem album)
        {
            // A null album, or a null reply below, leaves the current list as it is.
            if (album == null) return;
            LMC_Info lmc = DmsServerController.Instance.LMC_GetContentsOfAlbum(album.ObjectID, 0, int.MaxValue);
            if (lmc == null) return;
            // Clears the rows only after a reply has arrived, so the songs replace the albums in
            // place.
            ListItems.Clear();
            // Counts only music entries: for a reply holding a container and then two songs, the
            // songs get 0 and 1.
            int index = 0;
            foreach (LMC_ObjectInfo o in lmc.lmcList)
            {
                if (o.type != (int)PcBrowseItemType.MUSIC) continue;
                var itemInfo = (LMC_ItemInfo)o.@object;
                _listItems.Add(new MyPcSongListItem(_serviceBaseViewModel, itemInfo.browseID, DmsHelper.DmsUid, itemInfo.parentID)
                {
                    Title = itemInfo.title,
                    Artist = itemInfo.artist,
                    Album = itemInfo.album,
                    Thumbnail = itemInfo.albumArtLocalPath,
                    Genre = itemInfo.genre,
                    TimeLength = ServiceHelper.MillisecondsToPlaytime(itemInfo.duration),
                    PlayIndex = index++,
                    Categoryinfo = new CategoryInfo { Title = itemInfo.album, Thumbnail = itemInfo.albumArtLocalPath },
                    CreatePlaylistCommand = MyPcPlaylists.Instance.CreatePlaylistFromMenuSearchCommand,
                    Category = Common.Title_MyPC,
                    GroupIcon = "/Resources/Images/icon_source_pc.png"
                });
            }
            IsNotRoot = true;
            UseGroups = true;
        }

        protected override void addItem(XElement item, int itemType)
        {
            DefaultListItem listItem;
            // Music rows play when selected and album rows open their list. Any other type becomes
            // a plain row without the service group.
            switch (itemType)
            {
                case (int)GblsearchDataType.GBLSEARCH_MUSICLIST:
                    listItem = new GblSearchTrackListItem(item, SetPlaySelectCommand);
                    break;
                case (int)GblsearchDataType.GBLSEARCH_ALBUMLIST:
                    listItem = new GblSrchAlbumListItem(item, GetSelectRadioListCommand);
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    return;
            }
            // Groups the row under the name of the service that sent the reply, with that
            // service's icon.
            listItem.Category = strcpname;
            listItem.GroupIcon = CpIcon(strcpname);
            _listItems.Add(listItem);
        }
    }
}
