/*
 * Shows seven browse categories for the music server on the user's computer and keeps one of them
 * active through CurrentServiceItem, which deactivates the old item before activating the new one.
 * Each category is built with the server id and this view model. Server-selection responses arrive
 * through a subscription. On success the first category opens and a pending startup playlist may
 * start. On failure the request is resent every 1.5 seconds, up to seven times, before
 * IsUnableToConnect is set. The OK and Cancel commands act on a dialog window passed as the
 * parameter.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Services.MyPC.ViewModels;

#endregion

namespace WirelessAudio.Services._ChiefViewModels
{
    public class MyPcSourceViewModel : ServiceBaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Holds the last non-null item assigned to CurrentServiceItem, so Activate can reopen that
        /// category instead of the first.
        /// </summary>
        private MyPcBaseMenuItem _previousMenuItem;

        /// <summary>
        /// Filled from DmsHelper in Initialize and compared with device_udn in each response, so
        /// replies for other servers are ignored.
        /// </summary>
        private string _dmsUid = string.Empty;

        /// <summary>
        /// Counts failed responses; the first seven failures each schedule a resend, and the eighth
        /// stops retrying.
        /// </summary>
        private int count;
        private ICommand _hideQueueCommand;
        private bool _isUnableToConnect;
        private Visibility _showQueueList = Visibility.Collapsed;

        /// <summary>
        /// Order matters: index 0, the songs category, is what opens after a successful connection
        /// and on first activation.
        /// </summary>
        private readonly ObservableCollection<MyPcBaseMenuItem> _serviceItems =
            new ObservableCollection<MyPcBaseMenuItem>();

        private MyPcBaseMenuItem _currentServiceItem;

        private ICommand _cancelButtonCommand;
        private ICommand _okButtonCommand;
        #endregion

        #region Constructors and destructor

        public MyPcSourceViewModel(ISpeakerCommunicator communicator, bool isDefault)
            : base(communicator, 0, isDefault)
        {
            _serviceName = Common.Title_MyPC;
            _serviceTitle = Common.Title_MyPC;
            _serviceIcon = "/Resources/Images/icon_s_devices_pc.png";
            Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Always true for this source.
        /// </summary>
        public bool HasQueueList {
            get { return true; }
        }
        #endregion

        private void Initialize()
        {
            // The id must be read before the items are built, since each item is given it.
            _dmsUid = DmsHelper.DmsUid;
            _serviceItems.Add(new MyPcSongsMenuItem(this, _dmsUid, Common.MyPC_Songs));
            _serviceItems.Add(new MyPcAlbumMenuItem(this, _dmsUid, Common.MyPC_Albums));
            _serviceItems.Add(new MyPcArtistMenuItem(this, _dmsUid, Common.MyPC_Artists));
            _serviceItems.Add(new MyPcGenresMenuItem(this, _dmsUid, Common.MyPC_Genres));
            _serviceItems.Add(new MyPcFoldersMenuItem(this, _dmsUid, Common.MyPC_Folders));
            _serviceItems.Add(new MyPcPlayListMenuItem(this, _dmsUid, Common.Amazon_Playlists));
            _serviceItems.Add(new MyPcFavoritesMenuItem(this, _dmsUid, Common.COM_SID_FAVORITES));
            
            // The subscription comes after the items are added, so a response always finds the
            // list filled.
            communicator.SpeakerResponseEventProvider.OnReturnDmsResponse += OnReturnRmsResponse;
        }
        private void OnReturnRmsResponse(object obj)
        {
            // All handling is wrapped in one action run synchronously on the UI thread, because it
            // changes bound properties, commands and pop-ups.
            Action action = () =>
            {
                var response = obj as XElement;
                if (response != null)
                {
                    // device_udn and the result attribute are both read from the inner response
                    // element, not from the root.
                    var element = response.Element("response");
                    string deviceUdn = XmlServiceHelper.GetElementValue(element, "device_udn");
                    if (_dmsUid == deviceUdn)
                    {
                        if (XmlServiceHelper.GetElementAttrValue(element, "result") == "ok")
                        {
                            count = 0;
                            // IsBusy is cleared on success only through this branch, together with
                            // opening the first category.
                            if (_serviceItems.Count > 0)
                            {
                                IsBusy = false;
                                CurrentServiceItem = _serviceItems[0];
                            }
                            // A startup playlist is used only when this view model's communicator
                            // is the one the shared playlist store targets. It is cleared
                            // afterwards whether it was found or not, so it is tried once.
                            if (!string.IsNullOrEmpty(MyPcPlaylists.Instance.SturtUpPlaylist) && communicator.Equals(MyPcPlaylists.Instance.CurrentCommunicator))
                            {
                                MyPcPlaylist playList = MyPcPlaylists.Instance.PlaylistItems.FirstOrDefault(p => p.ObjectID == MyPcPlaylists.Instance.SturtUpPlaylist);
                                if (playList != null)
                                {
                                    MyPcPlaylists.Instance.SelectedPlaylist = playList;
                                    playList.PlayPlaylistCommand.Execute(null);
                                    MyPcPlaylists.Instance.IsRoot = false;
                                }
                                else
                                {
                                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, "Playlist not found"), EPopUpActions.Ok);
                                }
                                MyPcPlaylists.Instance.SturtUpPlaylist = null;
                            }
                        }
                        else
                        {
                            // For example, after seven failures count is 7 and a resend is queued;
                            // the next failure makes it 8, which ends the retries and shows the
                            // error state.
                            count++;
                            if (count < 8)
                            {
                                // The 1.5 second wait runs on a pool thread so the UI thread is
                                // not blocked.
                                ThreadPool.QueueUserWorkItem(o =>
                                {
                                    Thread.Sleep(1500);
                                    SendRequest(RequestsFactoryDms.SetDMS(_dmsUid), ActionPriority.Normal, false);
                                });
                            }
                            else
                            {
                                IsBusy = false;
                                IsUnableToConnect = true;
                            }
                        }
                    }
                }
            };
            DispatcherWrapper.STASyncInvoke(action);
        }

        #region ActivateCommand  : ICommand

        public void Activate()
        {
            foreach (var menuItem in _serviceItems)
            {
                menuItem.IsLoaded = false;
            }
            // Index 0 exists because Initialize always adds seven items.
            CurrentServiceItem = _previousMenuItem == null ? _serviceItems[0] : _previousMenuItem;
        }

        public override ICommand ActivateCommand {
            get {
                // The command is built on first read and cached in the base-class field.
                return _activateCommand ?? (_activateCommand = new RelayCommand((e) =>
                {
                    // The speaker is pointed at this PC's server; its ReturnDms reply opens the songs.
                    SendRequest(RequestsFactoryDms.SetDMS(_dmsUid), ActionPriority.Normal, false);
                    Activate();
                }));
            }
        }
        #endregion
        public Visibility ShowQueueList
        {
            get { return _showQueueList; }
            set
            {
                _showQueueList = value;
                OnPropertyChanged("ShowQueueList");
            }
        }
        #region  - - HideQueueCommand - -


        public ICommand HideQueueCommand {
            get {
                return _hideQueueCommand ?? (_hideQueueCommand = new RelayCommand((e) =>
                {
                    HideQueueFunction();
                }));
            }
        }

        private void HideQueueFunction()
        {
            // The queue state changes only when the current player is a MyPcPlayerViewModel: its
            // playlist is shown and this queue is collapsed. For any other player nothing changes.
            var locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
            var currentPlayerViewModel = locator.CurrentPlayer as MyPcPlayerViewModel;
            if (currentPlayerViewModel != null)
            {
                currentPlayerViewModel.IsPlayListVisible = true;
                ShowQueueList = Visibility.Collapsed;
            }
        }
        #endregion
        #region Public Properties
        public bool IsUnableToConnect
        {
            get { return _isUnableToConnect; }
            private set
            {
                _isUnableToConnect = value;
                OnPropertyChanged("IsUnableToConnect");
            }
        }

        public virtual string StreamType { get; set; }


        public ObservableCollection<MyPcBaseMenuItem> ServiceItems
        {
            get { return _serviceItems; }
        }

        public MyPcBaseMenuItem CurrentServiceItem
        {
            get
            {
                return _currentServiceItem;
            }
            set
            {
                // The old item is deactivated first. Assigning null deactivates it without
                // changing _previousMenuItem.
                if (_currentServiceItem != null)
                {
                    _currentServiceItem.Deactivate();
                }
                _currentServiceItem = value;
                if (_currentServiceItem != null)
                {
                    _currentServiceItem.Activate();
                    _previousMenuItem = _currentServiceItem;
                }
                OnPropertyChanged("CurrentServiceItem");
            }
        }

        public MyPcBaseMenuItem CurrentSelectedItem {
            get {
               
                // Looks up the songs category by its display name, which Initialize always adds,
                // and activates it on read if it is not already active.
                var selectedItem = ServiceItems.First(item => item.DisplayName.Equals(Common.MyPC_Songs));
                if (!selectedItem.IsActivated)
                {
                    selectedItem.Activate();
                }
                return selectedItem;
            }
        }
      
        #endregion
        #region Operations

        #region Commands

        #region CancelCommand: ICommand
        public ICommand CancelButtonCommand
        {
            get { return _cancelButtonCommand ?? (_cancelButtonCommand = new RelayCommand(OnCancelButtonCommand)); }
        }

        private void OnCancelButtonCommand(object param)
        {
            // The parameter is expected to be the dialog window that is closed.
            if (param != null)
            {
                (param as Window).Close();
            }
        }
        #endregion

        #region OkButtonCommand: ICommand
        public ICommand OkButtonCommand
        {
            get { return _okButtonCommand ?? (_okButtonCommand = new RelayCommand(OnOkButtonCommand)); }
        }

        private void OnOkButtonCommand(object param)
        {
            if (param != null)
            {
                // Only items marked IsSelected are taken, copied into a list before being handed
                // to the shared playlist store.
                var itemsToBeAdded = CurrentSelectedItem.ListItems.Where(e => e.IsSelected).ToList();
                // The list of items to add is built first, then AddSelectedSongsToPlaylist is
                // called, and the dialog closes last.
                MyPcPlaylists.Instance.CreateListForItemsToBeAddedInPLaylist(itemsToBeAdded);
                MyPcPlaylists.Instance.AddSelectedSongsToPlaylist();
                (param as Window).Close();
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
