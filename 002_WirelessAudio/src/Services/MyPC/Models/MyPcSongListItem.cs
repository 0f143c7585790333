/*
 * A song entry in the PC music browser that starts playback of itself when selected. The
 * constructor stores the optional queue, favorite and notify commands and defaults the parent id.
 * ItemSelectCommand lazily builds a play command that sends one playlist playback request for this
 * song through the service view model, marks the item as playing and then passes it to the notify
 * command.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MyPC.Models {
    public class MyPcSongListItem : MyPcBaseMusicListItem {
        #region Fields
        private ICommand _noticeViewModelCommand;
        private ICommand _itemSelectCommand;
        private ICommand _addToQueueCommand;
        private ICommand _addToFavoriteCommand;
        private string _parentId = string.Empty;
        #endregion
        public MyPcSongListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid, string parentId, ICommand NoticeViewModelCommand = null,
            ICommand AddToQueueCommand = null, ICommand AddToFavoriteCommand = null)
            : base(serviceBaseViewModel, objectId, dmsUid) {
            _addToQueueCommand = AddToQueueCommand;
            _addToFavoriteCommand = AddToFavoriteCommand;
            // A null or empty parent id falls back to "songs", so ParentId is never empty.
            _parentId = string.IsNullOrEmpty(parentId) ? "songs" : parentId;
            if (NoticeViewModelCommand != null) {
                _noticeViewModelCommand = NoticeViewModelCommand;
            }
        }
        public string ParentId {
            get { return _parentId; }
        }
        #region Private Methods
        private void PlaySongExecute() {
            this._serviceBaseViewModel.SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, 1, _dmsUid, _objectId, DmsHelper.DMSDeviceName(), this.Title, this.Thumbnail, this.Artist), ActionPriority.Normal);
            // IsPlaying is set after the request is handed off, and the notify command, when
            // given, receives this item.
            IsPlaying = true;
            if (_noticeViewModelCommand != null) {
                _noticeViewModelCommand.Execute(this);
            }
        }
        #endregion

        #region Properties
        public ICommand CreatePlaylistCommand { get; set; }
        /// <summary>
        /// The default command is built on first read and can run only while a service view model
        /// is present. Assigning a value replaces it and raises a change for bindings.
        /// </summary>
        public override ICommand ItemSelectCommand {
            get {
                return _itemSelectCommand ?? (_itemSelectCommand = new RelayCommand(
                    e => this.PlaySongExecute(),
                    p => this._serviceBaseViewModel != null));
            }
            set {
                _itemSelectCommand = value;
                OnPropertyChanged("ItemSelectCommand");
            }
        }

        public ICommand AddToQueueCommand {
            get { return _addToQueueCommand; }
        }

        public ICommand AddToFavoriteCommand {
            get { return _addToFavoriteCommand; }
        }
        #endregion
    }
}
