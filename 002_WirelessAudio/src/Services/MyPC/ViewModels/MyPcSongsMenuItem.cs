/*
 * Lists every song in the PC music library and reports whether any music is available. GetSongs
 * asks the media server for all songs and retries once after a short pause if the reply is null or
 * empty. It then sets the available and not-available visibilities on itself and on the main
 * window's view model, and fills the list only when start-up media paths exist. When the server
 * returns null, it subscribes once to the server status event and reloads when the server reports
 * Running. Search queries songs, artists and albums in that order.
 */
using WirelessAudio.Services.MyPC.Models;
using System;
using System.Threading;
using System.Windows;
using DMSLibWrapper;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Server;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcSongsMenuItem : MyPcBaseMenuItem
    {
        /// <summary>
        /// True while a status-changed subscription is pending, so repeated null replies do not
        /// attach the handler twice.
        /// </summary>
        bool _isWaitingForDmsRunning;

        public MyPcSongsMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName)
        {
            // Stores this service view model on the shared MyPcPlaylists instance as a side effect
            // of construction.
            MyPcPlaylists.Instance._serviceBaseViewModel = serviceBaseViewModel;
        }

        private void GetSongs()
        {
            LMC_Info info = DmsServerController.Instance.LMC_GetSongs(0, int.MaxValue);
            
            // The main window's view model is optional. When its data context is another type,
            // only this menu item's visibilities change.
            MainApplicationViewModel viewModel = System.Windows.Application.Current.MainWindow.DataContext as MainApplicationViewModel;
            // A null or empty reply is retried once after 100 ms, and Thread.Sleep blocks the
            // calling thread for that pause.
            if (info == null || (info != null && info.count == 0))
            {
                Thread.Sleep(100);
                info = DmsServerController.Instance.LMC_GetSongs(0, int.MaxValue);
            }
            // Availability is judged on the retried reply: null or a zero count hides the music
            // list and shows the not-available view.
            if (info == null || info.count == 0)
            {
                if (viewModel != null)
                {
                    viewModel.IsMusicAvailable = Visibility.Collapsed;
                }
                this.IsMusicAvailable = Visibility.Collapsed;
                this.IsMusicNotAvailable = Visibility.Visible;
            }
            else
            {
                if (viewModel != null)
                {
                    viewModel.IsMusicAvailable = Visibility.Visible;
                }
                this.IsMusicAvailable = Visibility.Visible;
                this.IsMusicNotAvailable = Visibility.Collapsed;
            }
            int i = 0;
            if (info != null)
            {
                ListItems.Clear();
                // TotalItems counts every returned entry, while LoadedItems counts only the type 2
                // songs actually added.
                TotalItems = info.lmcList.Count;
                // Songs are added only when media paths were configured at start. Otherwise the
                // list stays empty even though the reply had entries.
                if (DmsServerController.Instance.MediaPathOnStart.Count > 0)
                {
                    foreach (LMC_ObjectInfo currentObject in info.lmcList)
                    {
                        if (currentObject.type == 2)
                        {
                            LMC_ItemInfo itemInfo = (LMC_ItemInfo)currentObject.@object;
                            MyPcBaseMusicListItem item = ParseMusicObject(itemInfo, i);
                            this._listItems.Add(item);
                            i++;
                        }
                    }
                    this.LoadedItems = this._listItems.Count;
                }
            }
            else {
                ListItems.Clear();
                // The handler is attached once, so the list reloads when the server reaches
                // Running.
                if (_isWaitingForDmsRunning == false)
                {
                    _isWaitingForDmsRunning = true;
                    DmsServerController.Instance.OnServerStatusChanged += OnDmsServerStatusChanged;
                }
            }

            IsRoot = true;
        }

        private void RefreshSearchQuery()
        {
            // Calls the base search directly, bypassing this class's override that clears the list
            // and sets IsSearching.
            base.SearchExecute();
        }

        public override void Activate()
        {
            base.Activate();
            if (!_isLoaded)
            {
                _isLoaded = true;
                GetSongs();
            }
        }

        /// <summary>
        /// Songs have no parent level, so going up only matters while searching, where it rebuilds
        /// the results.
        /// </summary>
        protected override void GetUpperExecute()
        {
            if (IsSearching)
            {
                SearchExecute();
            }
        }

        protected override void RefreshMusicListExecute()
        {
            // Errors from loading are shown to the user in a message box instead of propagating.
            try
            {
                GetSongs();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void RefreshMusicListFromPath()
        {
            try
            {
                DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
                GetSongs();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void SearchExecute()
        {
            this.IsSearching = true;
            this.IsRoot = true;
            string searchQuery = _searchString.ToLower();

            // The list is emptied first, then songs, artists and albums are searched in that order
            // with the lowercased query.
            ListItems.Clear();
            SearchSongs(searchQuery);
            SearchArtists(searchQuery);
            SearchAlbums(searchQuery);
            
        }
        private void OnDmsServerStatusChanged(DMSServerStatus oldValue,DMSServerStatus newValue)
        {
            // Only the change to Running matters. The handler detaches itself and clears the flag
            // before reloading, so a later null reply can subscribe again.
            if (newValue == DMSServerStatus.Running)
            {
                DmsServerController.Instance.OnServerStatusChanged -= OnDmsServerStatusChanged;
                _isWaitingForDmsRunning = false;
                // The reload is run through DispatcherWrapper.STASyncInvoke rather than called
                // directly from the server event.
                DispatcherWrapper.STASyncInvoke(new Action(()=>
                {
                    GetSongs();
                }));
            }
            
        }
    }
}
