/*
 * Browses the PC music library by artist: the root lists every artist from the media server, and
 * selecting one shows that artist's songs. _currentParentId is "artist" at the root and the chosen
 * artist id otherwise; refresh and IsRoot branch on it. Search, and going back while searching,
 * are delegated to the base class's search.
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
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcArtistMenuItem : MyPcBaseMenuItem
    {
        private ICommand _getArtistsCommand;

        public MyPcArtistMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
            // "artist" marks the root level. Any other value is an artist id.
            _currentParentId = "artist";
        }

        public override void Activate()
        {
            base.Activate();
            // The artist list is fetched only on the first activation.
            if (!_isLoaded)
            {
                _isLoaded = true;
                GetArtistsExecute();
            }
        }

        protected override void RefreshMusicListExecute()
        {
            if (_currentParentId == "artist")
            {
                GetArtistsExecute();
            }
            else
            {
                // Inside an artist, a refresh fetches all of that artist's contents and keeps only
                // type 2 song entries.
                LMC_Info info = DmsServerController.Instance.LMC_GetContentsOfArtist(this._currentParentId, 0, int.MaxValue);
                if (info != null)
                {
                    ListItems.Clear();
                    // counter advances only for songs, so PlayIndex stays contiguous: entries
                    // [other, song, song] give 0 and 1.
                    int counter = 0;
                    foreach (LMC_ObjectInfo currentObject in info.lmcList)
                    {
                        if (currentObject.type == 2)
                        {
                            LMC_ItemInfo itemInfo = (LMC_ItemInfo)currentObject.@object;
                            MyPcBaseMusicListItem item = ParseMusicObject(itemInfo, counter);
                            counter++;
                            ListItems.Add(item);
                        }
                    }
                }
            }

            IsRoot = _currentParentId == "artist";
        }

        protected override void RefreshMusicListFromPath()
        {
            // After the server rescans its content paths, the view returns to the artist root.
            DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
            GetArtistsExecute();
        }

        protected override void GetUpperExecute()
        {
            // While searching, going up reruns the base search; otherwise it reloads the artist
            // root.
            if (IsSearching)
            {
                base.SearchExecute();
            }
            else
            {
                GetArtistsExecute();
            }
        }

        protected override void SearchExecute()
        {
            base.SearchExecute();
        }

        public ICommand GetArtistsCommand {
            
            get {
                return _getArtistsCommand ?? (_getArtistsCommand = new RelayCommand(e => this.GetArtistsExecute()));
            }
        }

        private void GetArtistsExecute()
        {
            // When the reply is null nothing changes, including IsRoot and _currentParentId.
            LMC_Info info = DmsServerController.Instance.LMC_GetArtistList(0, int.MaxValue);
            if (info != null)
            {
                ListItems.Clear();
                _currentParentId = "artist";
                // Each entry is read as a container and wired to the base GetArtistSongsCommand,
                // so selecting an artist opens its songs.
                foreach (LMC_ObjectInfo currentObject in info.lmcList)
                {
                    LMC_ContainerInfo container = (LMC_ContainerInfo)currentObject.@object;
                    MyPcArtistListItem item = ParseContainerObject(container, PcMusicItemType.Artist) as MyPcArtistListItem;
                    item.ItemSelectCommand = GetArtistSongsCommand;
                    ListItems.Add(item);
                }

                IsRoot = true;
            }
        }

    }
}
