/*
 * Drives playlist actions for the music service player: it asks the speaker for the user's
 * playlists, opens modal windows bound to itself, and enqueues add or create requests on the
 * communicator's request queue. Speaker replies come back by name to the handlers registered in
 * the constructor and again with each add or create request. Each reply handler checks that the
 * result attribute is "ok", asks for a fresh current list, and shows a toast. The add command
 * stores the target playlist name in a field, and the added-reply handler reads it later. So the
 * command must run before its reply arrives for the toast to name the right playlist.
 */
namespace WirelessAudio.Services._PlayerViewModels
{
    using Controllers.Communicators;
    using PrimitivesMVVM;
    using System.Windows.Controls;
    using System.Collections.ObjectModel;
    using System.Linq;
    using ViewModels;
    using Helpers;
    using System.Xml.Linq;
    using Services._Helpers;
    using Services._ServiceBase;
    using Views.PlayListWindow;
    using System.Windows;
    using Models;
    using System.Text;

    public class _7digitalPlayerViewModel : RhapsodyPlayerViewModel
    {
        #region fields

        /// <summary>
        /// Taken from the volume view model. Every request this class sends goes through this
        /// communicator's RequestsQueueManager at normal priority.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;

        /// <summary>
        /// Readonly and only ever cleared and refilled, so windows bound to PlaylistItems keep
        /// seeing the same instance.
        /// </summary>
        private readonly ObservableCollection<_7DigitalPlaylist> _playlistItems = new ObservableCollection<_7DigitalPlaylist>();

        private string _serviceName;

        /// <summary>
        /// Both fields are reset by the add-completed command and read by the added and removed
        /// reply handlers, so they carry state from a request to its reply.
        /// </summary>
        private int itemscount = 0;
        private string playlistname = string.Empty;
        #endregion

        #region constructors

        public _7digitalPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName) :
            base(volumeViewModel, serviceName)
        {
            _communicator = volumeViewModel.Communicator;
            _serviceName = serviceName;
            // Each name ties a speaker reply to its handler. The first handler takes an object and
            // casts it, while the others are declared with XElement parameters.
            RegisterCallBack("UserPlaylists", new STARelayCommand(OnUserPlaylistsResponse));
            RegisterPlaylistCallBacks();
            AddToPlayListCommand = new RelayCommand(OnAddToPlayListCommand);
            AddToPlayListCompletedCommand = new RelayCommand(OnAddToPlayListCompletedCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            CreatePlayListCommand = new RelayCommand(OnCreatePlayListCommand);
        }

        // 7digital's Your Music tab registers the same reply names; each request of the player takes them back, so its reply comes here.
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
        #endregion

        #region aux methods  
        /// <summary>
        /// Closes whichever window passed itself in, so only one dialog is open at a time. A fresh
        /// NewPlaylistItem gives the create window an empty item to bind to. ShowDialog blocks
        /// until that window closes.
        /// </summary>
        void OnCreatePlayListCommand(object param)
        {
            if (param != null)
                (param as Window).Close();
            NewPlaylistItem = new _7DigitalPlaylist();
            CreatePlayListWindow window = new CreatePlayListWindow() { DataContext = this };
            window.ShowDialog();
        }
        void OnAddToPlayListCommand(object param)
        {
            // The request is queued before the modal window opens, so PlaylistItems fills in when
            // the UserPlaylists reply arrives while the window is showing.
            _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetMyPlaylists", 0, 25), ActionPriority.Normal);
            _7DigitalPlayListWindow window = new _7DigitalPlayListWindow() { DataContext = this };
            window.ShowDialog();
        }

        private void OnUserPlaylistsResponse(object param)
        {
            var root = param as XElement;
            if (root == null)
            {
                return;
            }
            else
            {
                // Only the exact value "ok" counts as success. Any other value shows the error
                // toast and leaves the current list untouched.
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
                if (result)
                {
                    // Clearing first replaces the list rather than appending to it, so opening the
                    // window again does not duplicate entries.
                    _playlistItems.Clear();
                
                    // Descendants searches at every depth, so each menuitem anywhere in the reply
                    // becomes one playlist entry.
                    var ss = from el in root.Descendants("menuitem")
                             select el;


                    foreach (var el in ss)
                    {
                        _playlistItems.Add(new _7DigitalPlaylist(el));
                    }
                    OnPropertyChanged("PlaylistItems");

                }
                else
                     PopUpFactory.ToastMessage("Error in getting playlists.", 6000, 440, 160);
                }
        }

        //multiparam[1] is either create playlist window or add to playlist window - depending on which is opened
        private void OnAddToPlayListCompletedCommand(object multiparam)
        {
            RegisterPlaylistCallBacks();
            // Element 0 is the playlist item, either the one selected or the new one being
            // created. Element 1 is the window that sent the command, and its type decides which
            // request is sent.
            object[] multiparamObjects = multiparam as object[]; // must always have two objects 
            StringBuilder sb = new StringBuilder();
            itemscount = 0;
            playlistname = string.Empty;
            // The add branch formats the selected playlist's ContentId into the request template.
            // It also keeps the name for the toast that OnPlaylistAddedResponse shows later.
            if (multiparamObjects[1] != null && multiparamObjects[1] is _7DigitalPlayListWindow)
            {
                _communicator.RequestsQueueManager.EnqueueRequest(string.Format(CPMRequestFactory.Get("AddToPlaylistCurrentPlaying"),
                    (multiparamObjects[0] as _7DigitalPlaylist).ContentId), ActionPriority.Normal);
                playlistname = (multiparamObjects[0] as _7DigitalPlaylist).PlaylistName;
                itemscount = 1;
            }
            else if (multiparamObjects[1] != null && multiparamObjects[1] is CreatePlayListWindow)
            {
                // The create branch sends only the name held by the item, so the new playlist
                // starts without items.
                _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("CreatePlaylistWithoutItems", (multiparamObjects[0] as _7DigitalPlaylist).PlaylistName), ActionPriority.Normal);
            }
            // The window is closed after the request is queued. A window of any other type is
            // still closed, but no request is sent for it.
            if(multiparamObjects[1] != null)
                (multiparamObjects[1] as Window).Close();
        }

        void OnCancelCommand(object param)
        {
            if (param != null)
                (param as Window).Close();
        }

        private void OnPlaylistAddedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }
            else
            {
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
                if (result)
                {
                    // update contents of playlist
                    _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30), ActionPriority.Normal);
                    // For example, with playlistname "Road" and itemscount 3, the toast reads "3
                    // item(s) added to <<Road>>".
                    var addString = "{0} item(s) added to <<{1}>>";
                    PopUpFactory.ToastMessage(string.Format(addString, itemscount, playlistname), 6000, 440, 160);
                }
                else
                {

                    PopUpFactory.ToastMessage("Failed to add items in playlist", 6000, 440, 160);
                }
            }
        }

        private void OnPlaylistRemovedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }
            else
            {
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
                if (result)
                {
                    // update contents of playlist
                    _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 200), ActionPriority.Normal);
                    var addString = "{0} item(s) removed from playlist(s)";
                    // Only itemscount is formatted here, so no playlist name appears in the
                    // message.
                    PopUpFactory.ToastMessage(string.Format(addString, itemscount), 6000, 440, 160);
                }
                else
                {

                    PopUpFactory.ToastMessage("Failed to remove from playlist", 6000, 440, 160);
                }
            }
        }

        private void OnPlaylistDeletedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }
            else
            {
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
                if (result)
                {
                    // After a successful delete, the current list is requested again so the
                    // deleted playlist no longer shows.
                    _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30), ActionPriority.Normal);
                    PopUpFactory.ToastMessage("Playlist(s) deleted", 6000, 440, 160);
                }
                else
                {

                    PopUpFactory.ToastMessage("Failed to delete playlist", 6000, 440, 160);
                }
            }
        }

        private void OnPlaylistCreatedResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }
            else
            {
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
                if (result)
                {
                    // The refresh is queued before the toast, so the new playlist appears once the
                    // list reply comes back.
                    _communicator.RequestsQueueManager.EnqueueRequest(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30), ActionPriority.Normal);
                    PopUpFactory.ToastMessage("Playlist created", 6000, 440, 160);
                }
                else
                {

                    PopUpFactory.ToastMessage("Failed to create playlist", 6000, 440, 160);
                }
            }
        }
        #endregion
    }
}
