/*
 * Routes context-menu and speaker-picker commands that start playback of a chosen library item on
 * a chosen speaker. Each command takes an object array whose first element is the target device
 * and whose second is the item. The item's runtime type decides what happens: either a DMS
 * folder-playback request is queued on the target's communicator, or the item's own
 * play-on-other-device command is run. One shared instance is reached through Instance. Initialize
 * must hand it the speaker list view model before SpeakerList, the play paths or the command
 * guards use it. The select-and-play variants also make the target the selected speaker.
 */
namespace WirelessAudio.Helpers {
    using System.Windows.Input;
    using DMSLibWrapper;
    using System.Collections.ObjectModel;
    using System;
    using System.Collections.Specialized;
    using WirelessAudio.Controllers.Communicators.UicCpm;
    using WirelessAudio.Devices;
    using WirelessAudio.DMS.Controller;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services._PlayerViewModels;
    using WirelessAudio.Services.Devices;
    using WirelessAudio.Services.MyPC.Models;
    using WirelessAudio.Services.MyPC.ViewModels;
    using WirelessAudio.ViewModels;

    public class SelectSpeakerHelper : ViewModelBase, IDisposable {
        private static SelectSpeakerHelper _instance;
        /// <summary>
        /// Backing store for CurrentSpeaker, kept apart from the speaker list view model's
        /// CurrentSpeaker, which is the one the play paths and command guards actually read.
        /// </summary>
        private IDevice _currentSpeaker;

        /// <summary>
        /// Each command is built on first access and then cached, so every read of a command
        /// property returns the same instance.
        /// </summary>
        private ICommand _contextMenuPlayCommand;
        private ICommand _contextMenuSelectAndPlayCommandSearch;
        private ICommand _contextMenuSelectAndPlayCommand;
        private ICommand _selectSpeakerCommand;
        private ICommand _selectSpeakerForContainerCommand;
        private SpeakerListViewModel _speakerListViewModel;

        /// <summary>
        /// Re-raises any add, remove or replace in the Speakers collection as a SpeakerList
        /// property change, because SpeakerList returns that same collection.
        /// </summary>
        private void OnSpeakerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged("SpeakerList");
        }

        /// <summary>
        /// Narrows a command argument to a device only when it is one of the three speaker view
        /// model kinds, tested in this order; any other object, including null, yields null.
        /// </summary>
        private IDevice DefineSpeaker(object device) {
            IDevice deviceSpeaker = null;

            if (device is BaseSpeakerViewModel) {
                deviceSpeaker = device as BaseSpeakerViewModel;
            } else if (device is GroupedSpeakerViewModel) {
                deviceSpeaker = device as GroupedSpeakerViewModel;
            } else if (device is SurroundViewModel) {
                deviceSpeaker = device as SurroundViewModel;
            }

            return deviceSpeaker;
        }

        /// <summary>
        /// Must run before SpeakerList or any play command is used, since those read
        /// _speakerListViewModel without a null check. Calling it again with another list leaves
        /// the earlier list's handler attached, because Dispose only detaches from the current one.
        /// </summary>
        public void Initialize(SpeakerListViewModel speakerListViewModel) {
            _speakerListViewModel = speakerListViewModel;
            _speakerListViewModel.Speakers.CollectionChanged += OnSpeakerCollectionChanged;
        }

        /// <summary>
        /// Detaches the collection handler from the list given to Initialize; before Initialize the
        /// null check makes this do nothing.
        /// </summary>
        public void Dispose() {
            if (_speakerListViewModel != null) {
                _speakerListViewModel.Speakers.CollectionChanged -= OnSpeakerCollectionChanged;
            }
        }

        public static SelectSpeakerHelper Instance {
            get {
                // Creates the shared instance on first read; Initialize is a separate step the
                // caller must still perform.
                return _instance ?? (_instance = new SelectSpeakerHelper());
            }
        }

        /// <summary>
        /// Reading this before Initialize throws NullReferenceException, since the list view model
        /// is still null.
        /// </summary>
        public ObservableCollection<IDevice> SpeakerList {
            get {
                return _speakerListViewModel.Speakers;
            }
        }

        public IDevice CurrentSpeaker {
            get {
                return _currentSpeaker;
            }

            set {
                _currentSpeaker = value;
                OnPropertyChanged("CurrentSpeaker");
            }
        }

        public ICommand ContextMenuPlayCommand {
            get {
                // Plays on the target without changing the selected speaker; the parameter shape
                // is the one ContextMenuPlayExecute expects.
                return _contextMenuPlayCommand ?? (_contextMenuPlayCommand = new RelayCommand(e => ContextMenuPlayExecute(e)));
            }
        }

        /// <summary>
        /// Search-results counterpart of ContextMenuPlayExecute. The dispatch is identical except
        /// that the first branch matches the global-search song type and also queues the song
        /// through ContextMenuPlayMyPcSongSearch.
        /// </summary>
        private void ContextMenuPlayExecuteSearch(object param, bool selectTarget = false) {
            var param1 = param as object[];

            // An argument that is not an array of at least two elements is ignored entirely, so in
            // that case no speaker is selected either.
            if (param1 == null || param1.Length < 2) {
                return;
            }

            var playTarget = param1[0] as IDevice;
            if (param1[1] is WirelessAudio.Services.GlobalSearch.Models.MyPcSongListItem) {
                ContextMenuPlayMyPcSongSearch(playTarget, param1[1] as WirelessAudio.Services.GlobalSearch.Models.MyPcSongListItem);
            } else if (param1[1] is BaseListItem) {//base class for "AudioListViewItem" and "FolderListViewItem"
                ContextMenuPlayDevicesSong(playTarget, param1[1] as BaseListItem);
            } else if (param1[1] is MyPcBaseMusicListItem) {
                // Same container handling as in ContextMenuPlayExecute.
                LMC_Info lmc = DmsServerController.Instance.LMC_GetContentsOfGenre((param1[1] as MyPcBaseMusicListItem).ObjectID, 0, 1);
                if (lmc != null && lmc.count == 1) {
                    LMC_ObjectInfo lmcObject = lmc.lmcList[0];
                    if (lmcObject.type == (int)LMC_Info.LMC_Type.LMCTYPE_ITEM) {
                        var lmcObjectItem = (LMC_ItemInfo)lmcObject.@object;
                        playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                            RequestsFactoryDms.SetFolderPlaybackControl(
                                DmsHelper.DmsUid,
                                lmcObjectItem.parentID,
                                lmcObjectItem.browseID
                                )
                            );
                    }
                }
            }

            // Selection runs even when no branch matched or playback was skipped.
            if (selectTarget) {
                _speakerListViewModel.SelectedSpeaker = playTarget;
            }
        }

        private void ContextMenuPlayExecute(object param, bool selectTarget = false) {
            var param1 = param as object[];

            if (param1 == null || param1.Length < 2) {
                return;
            }

            // The first element is taken as the target device. The second element's type picks the
            // branch, and the first test that matches wins, so the order of these checks matters
            // if the types overlap.
            var playTarget = param1[0] as IDevice;
            if (param1[1] is MyPcSongListItem) {
                ContextMenuPlayMyPcSong(playTarget, param1[1] as MyPcSongListItem);
            } else if (param1[1] is BaseListItem) {
                ContextMenuPlayDevicesSong(playTarget, param1[1] as BaseListItem);
            } else if (param1[1] is MyPcBaseMusicListItem) {
                // For a music container, asks the DMS controller for genre contents with arguments
                // 0 and 1. It plays only when exactly one entry comes back and that entry is an
                // item. The request uses the item's parent and browse IDs, so playback starts
                // within its folder.
                LMC_Info lmc = DmsServerController.Instance.LMC_GetContentsOfGenre((param1[1] as MyPcBaseMusicListItem).ObjectID, 0, 1);
                if (lmc != null && lmc.count == 1) {
                    LMC_ObjectInfo lmcObject = lmc.lmcList[0];
                    if (lmcObject.type == (int)LMC_Info.LMC_Type.LMCTYPE_ITEM) {
                        var lmcObjectItem = (LMC_ItemInfo)lmcObject.@object;
                        playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                            RequestsFactoryDms.SetFolderPlaybackControl(
                                DmsHelper.DmsUid,
                                lmcObjectItem.parentID,
                                lmcObjectItem.browseID
                                )
                            );
                    }
                }
            }

            // The target becomes the selected speaker even if nothing was queued above.
            if (selectTarget) {
                _speakerListViewModel.SelectedSpeaker = playTarget;
            }
        }

        /// <summary>
        /// Works like ContextMenuPlayMyPcSong, but after queuing the playback request it also adds
        /// the song to a queue on the target through MyPcPlaylists.
        /// </summary>
        private void ContextMenuPlayMyPcSongSearch(IDevice playTarget, WirelessAudio.Services.GlobalSearch.Models.MyPcSongListItem song) {
            if (song == null) {
                return;
            }

            // The source mode is decided by the list's current speaker, not by playTarget. Without
            // a current BaseSpeakerViewModel nothing is played.
            var currentSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;

            if (currentSpeaker == null) {
                return;
            }

            var playerViewModel = currentSpeaker.Player as MyPcPlayerViewModel;
            if (playerViewModel != null && playerViewModel.MyPCPlayerType == "allshare") {
                playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                    RequestsFactoryDms.SetFolderPlaybackControl(
                        playerViewModel.DeveiceDmsUuid,
                        song.ParentId,
                        song.ObjectID,
                        song.PlayIndex,
                        "allshare",
                        playerViewModel.MyPCPlayerType
                        )
                    );
            } else {
                playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                    RequestsFactoryDms.SetFolderPlaybackControl(
                        DmsHelper.DmsUid,
                        song.ParentId,
                        song.ObjectID,
                        song.PlayIndex
                        )
                    );
            }

            MyPcPlaylists.Instance.AddToQueueExecuteFromSearch(song, playTarget);
        }

        private void ContextMenuPlayMyPcSong(IDevice playTarget, MyPcSongListItem song) {
            if (song == null) {
                return;
            }

            var currentSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;

            if (currentSpeaker == null) {
                return;
            }

            var playerViewModel = currentSpeaker.Player as MyPcPlayerViewModel;
            // When the current speaker's player is a MyPC player in "allshare" mode, the request
            // names that player's DMS device and passes the mode. Otherwise the shared
            // DmsHelper.DmsUid is used, with only the song's parent, object ID and play index.
            if (playerViewModel != null && playerViewModel.MyPCPlayerType == "allshare") {
                playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                    RequestsFactoryDms.SetFolderPlaybackControl(
                        playerViewModel.DeveiceDmsUuid,
                        song.ParentId,
                        song.ObjectID,
                        song.PlayIndex,
                        "allshare",
                        playerViewModel.MyPCPlayerType
                        )
                    );
            } else {
                playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                    RequestsFactoryDms.SetFolderPlaybackControl(
                        DmsHelper.DmsUid,
                        song.ParentId,
                        song.ObjectID,
                        song.PlayIndex
                        )
                    );
            }
        }

        /// <summary>
        /// Hands device-library items to their own PlayItemOnDifferentDeviceCommand, together with
        /// the target and the item's object ID. BaseListItem kinds other than audio and folder
        /// items are ignored.
        /// </summary>
        private void ContextMenuPlayDevicesSong(IDevice playTarget, BaseListItem song) {
            if (song is AudioListViewItem) {
                var s = song as AudioListViewItem;
                s.PlayItemOnDifferentDeviceCommand.Execute(new SelectSpeakerMenuItemCommandArgs(playTarget, s.ObjectID));
            } else if (song is FolderListViewItem) {
                var s = song as FolderListViewItem;
                s.PlayItemOnDifferentDeviceCommand.Execute(new SelectSpeakerMenuItemCommandArgs(playTarget, s.ObjectID));
            }
        }

        public ICommand ContextMenuSelectAndPlayCommandSearch {
            get {
                return _contextMenuSelectAndPlayCommandSearch ?? (_contextMenuSelectAndPlayCommandSearch = new RelayCommand(e => ContextMenuPlayExecuteSearch(e, true)));
            }
        }

        public ICommand ContextMenuSelectAndPlayCommand {
            get {
                return _contextMenuSelectAndPlayCommand ?? (_contextMenuSelectAndPlayCommand = new RelayCommand(e => ContextMenuPlayExecute(e, true)));
            }
        }

        public ICommand SelectSpeakerCommand {
            get {
                // Enabled only after Initialize and only while the list has a current speaker.
                return _selectSpeakerCommand ?? (_selectSpeakerCommand = new RelayCommand(e => SelectSpeakerExecute(e), p => _speakerListViewModel != null && _speakerListViewModel.CurrentSpeaker != null));
            }
        }

        /// <summary>
        /// Expects the same [device, song] array, but casts directly, so an argument of another
        /// type throws InvalidCastException. It accepts only the three speaker view model kinds via
        /// DefineSpeaker and handles only MyPcSongListItem. It always uses DmsHelper.DmsUid and
        /// never changes the selection.
        /// </summary>
        private void SelectSpeakerExecute(object param) {
            var param1 = (object[])param;

            if (param1 != null) {
                var playTarget = DefineSpeaker(param1[0]);
                var song = param1[1] as MyPcSongListItem;

                if (playTarget != null && song != null) {
                    playTarget.Communicator.RequestsQueueManager.EnqueueRequest(
                        RequestsFactoryDms.SetFolderPlaybackControl(
                            DmsHelper.DmsUid,
                            song.ParentId,
                            song.ObjectID,
                            song.PlayIndex
                            )
                        );
                }
            }
        }

        public ICommand SelectSpeakerForContainerCommand {
            get {
                // Behaves like ContextMenuSelectAndPlayCommand but is guarded like
                // SelectSpeakerCommand, so it is disabled when there is no current speaker.
                return _selectSpeakerForContainerCommand ?? (_selectSpeakerForContainerCommand = new RelayCommand(e => ContextMenuPlayExecute(e, selectTarget: true),
                    p => _speakerListViewModel != null && _speakerListViewModel.CurrentSpeaker != null));
            }
        }
    }
}
