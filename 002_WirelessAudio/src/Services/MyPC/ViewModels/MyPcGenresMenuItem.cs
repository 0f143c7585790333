/*
 * Browses the PC music library by genre: the root lists genre containers from the media server,
 * and choosing one loads that genre's songs. GetGenreSongsExecute records the chosen genre in
 * CurrItem and _currentParentId, then calls GetGenreSongsById. A later refresh reuses that stored
 * id. Going up reruns the base search while searching and otherwise reloads the genre list.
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
    public class MyPcGenresMenuItem : MyPcBaseMenuItem
    {
        private ICommand _getGenresCommand;
        private ICommand _getGenreSongsCommand;

        public MyPcGenresMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
            // "genre" marks the root. Otherwise the field holds the id of the open genre.
            _currentParentId = "genre";
        }
   
        public override void Activate()
        {
            base.Activate();
            // Genres are loaded only on the first activation.
            if (!_isLoaded)
            {
                _isLoaded = true;
                GetGenresExecute();
            }
        }

        protected override void GetUpperExecute()
        {
            if (IsSearching)
            {
                base.SearchExecute();
            }
            else {
                GetGenresExecute();
            }
        }

        protected override void RefreshMusicListFromPath()
        {
            // After the server rescans its content paths, the view returns to the genre root.
            DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
            GetGenresExecute();
        }

        protected override void RefreshMusicListExecute()
        {
            // Refreshing at the root reloads genres. Inside a genre, it reloads songs for the
            // stored id.
            if (this._currentParentId == "genre")
            {
                GetGenresExecute();
            }
            else
            {
                GetGenreSongsById(this._currentParentId);
            }
        }

        /// <summary>
        /// Replaces the list with the songs of one genre, numbering them by a counter that skips
        /// non-song entries, and marks the view as not root. A null reply leaves the list and
        /// IsRoot unchanged.
        /// </summary>
        private void GetGenreSongsById(string id)
        {
            LMC_Info info = DmsServerController.Instance.LMC_GetContentsOfGenre(
            id, 0, int.MaxValue);
            if (info != null)
            {
                int counter = 0;
                ListItems.Clear();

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

                IsRoot = false;
            }

        }

        public ICommand GetGenresCommand {
            get {
                return _getGenresCommand ?? (_getGenresCommand = new RelayCommand(e => GetGenresExecute()));
            }
        }

        public ICommand GetGenreSongsCommand {
            get {
                return _getGenreSongsCommand ?? (_getGenreSongsCommand = new RelayCommand(e => GetGenreSongsExecute(e)));
            }
        }

        private void GetGenresExecute()
        {
            // The root marker is set before the request. Even after a null reply, _currentParentId
            // is back at the root while the list stays as it was.
            _currentParentId = "genre";
            LMC_Info info = DmsServerController.Instance.LMC_GetGenreList(0, int.MaxValue);
            if (info != null)
            {
                ListItems.Clear();
                foreach (LMC_ObjectInfo currentObject in info.lmcList)
                {
                    // Only type 1 containers become genre items. Each is wired to
                    // GetGenreSongsCommand, so selecting one passes the item in as the parameter.
                    if (currentObject.type == 1)
                    {
                        LMC_ContainerInfo genre = (LMC_ContainerInfo)currentObject.@object;
                        MyPcBaseMusicListItem item = ParseContainerObject(genre, PcMusicItemType.Genre);
                        item.ItemSelectCommand = GetGenreSongsCommand;
                        ListItems.Add(item);
                    }
                }
                IsRoot = true;
            }
        }

        /// <summary>
        /// A non-null parameter becomes the new CurrItem, and a null one reuses the previously
        /// chosen genre. With no CurrItem at all, nothing happens.
        /// </summary>
        private void GetGenreSongsExecute(object parameter)
        {
            
            if (parameter != null)
                CurrItem = parameter as MyPcBaseMusicListItem;
            if (CurrItem != null)
            {
                this._currentParentId = CurrItem.ObjectID;
                // The genre title is shown as the current parent before its songs are fetched.
                this.CurrentParentObject = CurrItem.Title;
                GetGenreSongsById(this._currentParentId);
            }
        }
    }
}
