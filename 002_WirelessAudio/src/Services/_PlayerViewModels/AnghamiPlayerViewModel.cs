/*
 * Drives the Anghami player screen on top of the shared player. It sends playlist, like and
 * equalizer requests to the speaker and turns the XML replies into a playlist list and toast
 * messages. Opening the add-to-playlist window queues a GetMyPlaylists request, and the
 * UserPlaylists reply fills PlaylistItems, which the modal window binds to. Choosing a playlist or
 * typing a new name runs OnAddToPlayListCompletedCommand, which saves the target name and queues
 * the add or create request. The PlaylistAdded or PlaylistCreated reply then reports the outcome,
 * using the itemscount and playlistname fields carried over from that request.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;
using System;
using WirelessAudio.Services._ServiceBase.Player;
using System.Linq;
using WirelessAudio.Views.PlayListWindow;

namespace WirelessAudio.Services._PlayerViewModels
{
    class AnghamiPlayerViewModel : RhapsodyPlayerViewModel
    {
        /// <summary>
        /// Taken from the volume view model; playlist requests go through its request queue, while
        /// like and equalizer requests use SendRequest.
        /// </summary>
        readonly ISpeakerCommunicator _communicator;
        private ObservableCollection<_7DigitalPlaylist> _playlistItems = new ObservableCollection<_7DigitalPlaylist>();
        private String _serviceName;
        /// <summary>
        /// Set by OnAddToPlayListCompletedCommand and read by the reply handlers to fill the toast
        /// text; both are reset to 0 and empty before each add or create request.
        /// </summary>
        int itemscount = 0;
        String playlistname = String.Empty;
        
        public AnghamiPlayerViewModel(IVolumeViewModel volumeViewModel, String serviceName) : base(volumeViewModel, serviceName)
        {
            _communicator = volumeViewModel.Communicator;
            // Runs after base(...), so it replaces the icon the Rhapsody constructor picked from
            // the service name.
            _serviceIcon = "/Resources/Images/icon_s_service_anghami.png";
            _serviceName = serviceName;

            // UserPlaylists replies go to OnUserPlaylistsResponse, which refills PlaylistItems for
            // the playlist window.
            RegisterCallBack("UserPlaylists", new STARelayCommand(OnUserPlaylistsResponse));
            RegisterPlaylistCallBacks();

            AddToPlayListCommand = new RelayCommand(OnAddToPlayListCommand);
            AddToPlayListCompletedCommand = new RelayCommand(OnAddToPlayListCompletedCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            CreatePlayListCommand = new RelayCommand(OnCreatePlayListCommand);

        }

        // Anghami's Explore tab registers the same reply names; each request of the player takes them back, so its reply comes here.
        private void RegisterPlaylistCallBacks()
        {
            RegisterCallBack("PlaylistAdded", new XSTARelayCommand(OnPlaylistAddedResponse));
            RegisterCallBack("PlaylistCreated", new XSTARelayCommand(OnPlaylistCreatedResponse));
            RegisterCallBack("PlaylistDeleted", new XSTARelayCommand(OnPlaylistDeletedResponse));
            RegisterCallBack("PlaylistRemoved", new XSTARelayCommand(OnPlaylistRemovedResponse));
        }

        public ObservableCollection<_7DigitalPlaylist> PlaylistItems
        {
            get
            {
                return _playlistItems;
            }
        }

        private void OnCreatePlayListCommand(Object param)
        {
            // param is the window that raised the command, if any; it is closed first, and then
            // the create dialog opens.
            if(param != null)
            {
                ((Window)param).Close();
            }

            // A fresh item for each dialog, so a name typed earlier is not carried over into the
            // new one.
            NewPlaylistItem = new _7DigitalPlaylist();
            var wind = new CreatePlayListWindow() { DataContext = this };
            // ShowDialog blocks until the create dialog is closed.
            wind.ShowDialog();
        }

        private void OnAddToPlayListCommand(object param)
        {
            // Queued before the window opens; the list shows up when the UserPlaylists reply
            // reaches OnUserPlaylistsResponse and fills PlaylistItems.
            _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetMyPlaylists", 0, 25), ActionPriority.Normal);
            var wind = new _7DigitalPlayListWindow() { DataContext = this };
            wind.ShowDialog();
        }

        private void OnUserPlaylistsResponse(object param)
        {
            var root = param as XElement;

            if (root == null)
            {
                return;
            }

            // Success only when the response element's result attribute is exactly "ok"; any other
            // value counts as failure.
            bool success = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok" ? true : false;

            if (success)
            {
                // The old list is cleared only on success, so a failed refresh keeps what was
                // shown, while a reply with no menuitem elements leaves the list empty.
                _playlistItems.Clear();

                // Descendants matches menuitem elements at any depth; each one becomes a single
                // playlist built from its element.
                var res = root.Descendants("menuitem").Select(el => el);

                foreach (var item in res)
                {
                    _playlistItems.Add(new _7DigitalPlaylist(item));
                }

                OnPropertyChanged("PlaylistItems");
            }
            else
            {
                PopUpFactory.ToastMessage("Error in getting playlists.", 6000, 440, 160);
            }
        }

        private void OnAddToPlayListCompletedCommand(Object multiparam)
        {
            // Registers the reply handlers again just before the request is queued, for the reason
            // given above RegisterPlaylistCallBacks.
            RegisterPlaylistCallBacks();
            // multiparam is expected as an object array: [0] is the chosen or new
            // _7DigitalPlaylist and [1] is the window that sent it; the window's type decides
            // between add and create.
            var multiobjects = multiparam as object[];
            itemscount = 0;
            playlistname = String.Empty;

            if (multiobjects[1] != null && multiobjects[1] is _7DigitalPlayListWindow)
            {
                // The AddToPlaylistCurrentPlaying template is filled with the chosen playlist's
                // ContentId through string.Format, and the name is kept for the PlaylistAdded
                // toast.
                _communicator.RequestsQueueManager.EnqueueRequest(string.Format(CPMRequestFactory.Get("AddToPlaylistCurrentPlaying", null), (multiobjects[0] as _7DigitalPlaylist).ContentId), ActionPriority.Normal);
                playlistname = (multiobjects[0] as _7DigitalPlaylist).PlaylistName;
            }else if (multiobjects[1] != null && multiobjects[1] is CreatePlayListWindow)
            {
                // Only the typed PlaylistName is sent; playlistname stays empty because the
                // created reply shows a fixed message.
                _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("CreateAnghamiPlaylist", (multiobjects[0] as _7DigitalPlaylist).PlaylistName), ActionPriority.Normal);
            }

            // Closes whichever window sent the command, even when it is neither of the two known
            // types.
            if (multiobjects[1] != null)
            {
                ((Window)multiobjects[1]).Close();
            }
        }

        private void OnCancelCommand(Object param)
        {
            if (param != null)
            {
                ((Window)param).Close();
            }
        }

        private void OnPlaylistAddedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            bool success = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok" ? true : false;

            if (success)
            {
                // Example: after adding to "Road Trip", the count is set to 1 here and the toast
                // reads "1 item(s) added to <<Road Trip>>".
                itemscount = 1;
                String message = "{0} item(s) added to <<{1}>>";
                PopUpFactory.ToastMessage(string.Format(message, itemscount, playlistname), 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to add items in playlist", 6000, 440, 160);
            }
        }

        private void OnPlaylistRemovedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            bool success = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok" ? true : false;

            if (success)
            {
                String message = "{0} item(s) removed from playlist(s)";
                // itemscount is whatever the last add left: 0 after a create or before any add,
                // and 1 after a successful add.
                PopUpFactory.ToastMessage(string.Format(message, itemscount), 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to remove from playlist", 6000, 440, 160);
            }
        }

        private void OnPlaylistDeletedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            bool success = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok" ? true : false;

            if (success)
            {
                // On success the list is requested again through GetCurrentRadioList before the
                // toast is shown.
                _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30), ActionPriority.Normal);
                PopUpFactory.ToastMessage("Playlist(s) deleted", 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to delete playlist", 6000, 440, 160);
            }
        }

        private void OnPlaylistCreatedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            bool success = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok" ? true : false;

            if (success)
            {
                // Same refresh as after a deletion, so the new playlist can appear in the list.
                _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30), ActionPriority.Normal);
                PopUpFactory.ToastMessage("Playlist created", 6000, 440, 160);
            }
            else
            {
                PopUpFactory.ToastMessage("Failed to create playlist", 6000, 440, 160);
            }
        }
        
        private bool _showMenu;
        public bool ShowMenu
        {
            get
            {
                return _showMenu;
            }
            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                _showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }

        private bool _isLike;
        public bool IsLike
        {
            get
            {
                return _isLike;
            }
            set
            {
                // Setting IsLike only updates the view; the speaker is told only through
                // LikeCommand.
                _isLike = value;
                OnPropertyChanged("IsLike");
            }
        }

        private ICommand _likeCommand;
        public ICommand LikeCommand
        {
            get
            {
                // Built on first read and reused after that; the other commands here follow the
                // same pattern.
                return _likeCommand ?? (_likeCommand = new Command(ExecuteLikeCommand));
            }
        }

        private void ExecuteLikeCommand(object parameter)
        {
            // Flips the local state first, then sends 1 for liked or 0 for not liked; for example,
            // false becomes true and SetLikeStatus is sent with 1.
            _isLike = !_isLike;
            SendRequest(CPMRequestFactory.Get("SetLikeStatus", _isLike ? 1 : 0), ActionPriority.Normal);
            OnPropertyChanged("IsLike");
        }

        private ICommand _addToPlaylistCommand;
        public ICommand AddToPlaylistCommand
        {
            get
            {
                return _addToPlaylistCommand ?? (_addToPlaylistCommand = new Command(ExecutePlaylistCommand));
            }
        }
        
        private void ExecutePlaylistCommand(object parameter)
        {
            // Same flow as OnAddToPlayListCommand: queue the playlist request, then open the modal
            // picker bound to this view model.
            _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetMyPlaylists", 0, 25), ActionPriority.Normal);
            var wind = new _7DigitalPlayListWindow() { DataContext = this };
            wind.ShowDialog();
        }

        private ICommand _trackRadioCommand;
        public ICommand TrackRadioCommand
        {
            get
            {
                return _trackRadioCommand ?? (_trackRadioCommand = new Command(ExecuteRadioCommand));
            }
        }

        private void ExecuteRadioCommand(object parameter)
        {
            // Sends the request built by RequestsFactoryPandora.SetCreateNewStation; no reply
            // handler is registered for it here.
            SendRequest(RequestsFactoryPandora.SetCreateNewStation(), ActionPriority.Normal);
        }

        private ICommand _equalizerCommand;
        public ICommand EqualizerCommand
        {
            get
            {
                return _equalizerCommand ?? (_equalizerCommand = new Command(ExecuteEqualizerCommand));
            }
        }

        private void ExecuteEqualizerCommand(object parameter)
        {
            // Sends the equalizer request without touching ShowMenu.
            SendRequest(CPMRequestFactory.AddEqualizer(), ActionPriority.Normal);
        }
    }
}
