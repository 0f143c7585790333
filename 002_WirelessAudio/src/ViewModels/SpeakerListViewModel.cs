/*
 * Keeps the speaker panel's lists in step with discovery and with the grouping replies that
 * speakers send. AllSpeakers holds every created speaker. Speakers holds the top-level entries:
 * lone speakers, groups, surround sets and HtsDevice objects. ViewedSpeakers and ExtraSpeakers
 * split those entries between the visible list and the "more" popup. Discovered builds a
 * communicator, waits for its main info, hooks its replies and lets CreateSpeaker place the device
 * by its reported group fields, while reply handlers swap member entries for the
 * GroupedSpeakerViewModel or SurroundViewModel that holds them. Selection flows from
 * SelectedSpeaker to CurrentGroup to CurrentSpeaker, which is a group's master.
 */
using AppCoreSpace;
using MVVM.Behaviors.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Devices;
using WirelessAudio.Devices.HTSDevice;
using WirelessAudio.Devices.HUBDevice;
using WirelessAudio.Devices.Views;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Logging;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Properties;
using WirelessAudio.Resources;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Views.Surround;
using WirelessAudio.Views.UserControls.VolumeControl;

namespace WirelessAudio.ViewModels
{
    /// <summary>
    /// One instance is expected: the constructor stores itself in a static field that getInstance
    /// returns, and it hooks singleton server events that Dispose has to unhook.
    /// </summary>
    public class SpeakerListViewModel : ViewModelBase, IDisposable, ISynchronizedAppCoreListener
    {
        /// <summary>
        /// synchronized application core
        /// </summary>
        /// 
        #region Fields ... Core

        private SynchronizedAppCore _syncCore;

        #endregion

        #region Fields ...

        /// <summary>
        /// OnMultispkGroupStartEvent resets this and OnMultispkGroup sets it when the master's
        /// reply arrives. The thread started for each group start waits on it for up to 30 seconds,
        /// and the new group replaces its master in the visible list only if it is set in time.
        /// </summary>
        public ManualResetEventSlim _groupHandle = new ManualResetEventSlim(false);

        /// <summary>
        /// Holds the stored visibility of the "more" button; IsMoreVisible returns Hidden instead
        /// while ExtraSpeakers is empty, whatever this field holds.
        /// </summary>
        private Visibility _isMoreVisible = Visibility.Hidden;

        /// <summary>
        /// Holds every speaker CreateNewSpeaker made, including ones later folded into a group or
        /// surround and so absent from _speakers. UnDiscovered searches here by MAC and
        /// GetHtsMainInfo by communicator IP, so members stay reachable. HtsDevice entries created
        /// from AvSource replies are not added here.
        /// </summary>
        private readonly ObservableCollection<IDevice> _allSpeakers =
            new ObservableCollection<IDevice>();

        /// <summary>
        /// Holds the entries shown in the list, drawn from _speakers; UpdateSpeakerList trims it to
        /// the number of slots and moves the surplus to _extraSpeakers.
        /// </summary>
        private readonly ObservableCollection<IDevice> _viewedSpeakers =
            new ObservableCollection<IDevice>();

        /// <summary>
        /// Holds the top-level entries: ungrouped speakers, GroupedSpeakerViewModel,
        /// SurroundViewModel and HtsDevice objects. When a group or surround forms, its members are
        /// removed from here and the group object is added, so members are reached through the
        /// group. A group entry is found either by its MasterSpeakerIp or by its communicator's IP.
        /// </summary>
        private readonly ObservableCollection<IDevice> _speakers =
                    new ObservableCollection<IDevice>();
        /// <summary>
        /// Holds hubs keyed by IP: CreateHub skips an IP already present, and UnDiscovered removes
        /// one by IP when the lost device's model is "WAM250-1".
        /// </summary>
        private readonly ObservableCollection<IDevice> _hubs =
            new ObservableCollection<IDevice>();
        /// <summary>
        /// Scratch collection that is cleared and refilled on each read of LeftSpeakers; callers
        /// get the same instance every time.
        /// </summary>
        private readonly ObservableCollection<IDevice> _leftspeakers =
            new ObservableCollection<IDevice>();

        /// <summary>
        /// Holds the entries that do not fit the visible list and are shown in the "more" popup.
        /// UpdateSpeakerList and SelectedItemFromDropDown fill it; ObjectDropExecute and the
        /// removal paths drain it.
        /// </summary>
        private readonly ObservableCollection<IDevice> _extraSpeakers =
            new ObservableCollection<IDevice>();
        /// <summary>
        /// The constructor sets this to the newest instance; getInstance returns it, and it stays
        /// null until one is built.
        /// </summary>
        private static SpeakerListViewModel _spkListView;
        static int inc = 0;

        /// <summary>
        /// Returns surroundViewModel, which CreateSpeaker sets for each avsync device and
        /// ExecuteSetSurroundCommandCommand replaces when the surround dialog opens.
        /// </summary>
        public SurroundViewModel getSurroundObject
        {
            get
            {
                return this.surroundViewModel;
            }
        }
        private SurroundViewModel surroundViewModel;

        /// <summary>
        /// Exposed so callers can start it around a surround request. After 30 seconds
        /// SurroundTimerElapsed closes the transparent window and stops it; a successful
        /// OnMultichGroup reply stops it first.
        /// </summary>
        public System.Timers.Timer Surroundtimer
        {
            get { return _Surroundtimer; }
        }
        /// <summary>
        /// Cleanup timer with a 30-second interval, started by Discovered, UnDiscovered and the
        /// group replies. TimerElapsed stops it at the end of its pass, so it runs one cleanup per
        /// period in which it was started.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// ObjectDropExecute sets this flag. The next SelectedIndexDropDown assignment then only
        /// clears it, so an index change that arrives with a drop does not also move an item out of
        /// ExtraSpeakers.
        /// </summary>
        private bool _isDropped = false;
        /// <summary>
        /// -1 means no dropdown item is chosen. SelectedItemFromDropDown writes -1 here directly,
        /// bypassing the SelectedIndexDropDown setter.
        /// </summary>
        private int _selectedIndexInDropDown = -1;
        /// <summary>
        /// True while GroupOnMasterDiscover is attached to the current group's OnMasterDiscover, so
        /// repeated CurrentSpeaker reads attach it only once; GroupOnMasterDiscover clears it.
        /// </summary>
        private bool tryFindMaster;
        private System.Timers.Timer _Surroundtimer;

        private IDevice _selectedSpeaker;
        private IDevice _selectedItemFromDropDown;
        /// <summary>
        /// The entry chosen in the list, set through CurrentGroup from SelectedSpeaker;
        /// CurrentSpeaker resolves it to a group's master or returns it unchanged.
        /// </summary>
        private IDevice _currentGroup;
        private AlarmViewModel _alarmViewModel;
        /// <summary>
        /// Created, already signaled, on first use of SpeakersListIsEmptyHandle.
        /// </summary>
        private System.Threading.ManualResetEvent _speakersListIsEmptyHandle;
        private bool _isShowMorePopupOpened;

        #endregion Fields ...
        public SurroundViewModel EditSurroundObject
        {
            get { return _editSurroundObj; }
            set
            {
                _editSurroundObj = value;
            }
        }
        private SurroundViewModel _editSurroundObj;

        #region Constructors


        /// <summary>
        /// A view-model for speaker listview "bottom-left viewer"
        /// </summary>
        public SpeakerListViewModel(string[] args)
        {
            // Created before anything else because AddSpeaker, CreateSpeaker and the group
            // handlers register speakers with it and remove them from it.
            _alarmViewModel = new AlarmViewModel();
            // Scans the command line for "-puid" followed by a value and stores that value as the
            // startup playlist. Only the first pair counts, and a "-puid" at the end with nothing
            // after it is ignored. For {"-x", "-puid", "p1"}, the loop reaches i = 1, sees that i
            // + 1 = 2 is below the length 3, and stores "p1".
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-puid" && args.Length > i + 1)
                {
                    MyPcPlaylists.Instance.SturtUpPlaylist = args[i + 1];
                    break;
                }
            }

            // Hands this instance to SelectSpeakerHelper early; OnCurrentGroupChanged later pushes
            // CurrentSpeaker into the helper's CurrentSpeaker.
            SelectSpeakerHelper.Instance.Initialize(this);

            // The SpeakerLocator resource gets this instance as its DataContext; the as cast
            // yields null for a resource of another type, and then nothing is bound.
            SpeakerLocator speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
            if (speakerLocator != null) speakerLocator.DataContext = this;
            // On these server events, blocked devices stop their MyPc playback and a status change
            // marks or refreshes MyPc sources. Dispose removes the same three handlers.
            DmsServerController.Instance.DeviceBlockedEvent += StopPlayerInBlockedSpeaker;
            DmsServerController.Instance.AllDeviceBlockedEvent += StopAllMyPCPlayerInSpeaker;
            DmsServerController.Instance.OnServerStatusChanged += OnDmsServerStatusChanged;
            // The core receives this instance as its listener; CoreRestartCommand exposes the
            // core's RestartCommand.
            this._syncCore = new SynchronizedAppCore(this);
            setInstance(this);
            // Both timers use 30000 ms and start disabled. With no SynchronizingObject, their
            // Elapsed handlers run on thread-pool threads.
            this._timer = new System.Timers.Timer(30000);
            _timer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);

            this._Surroundtimer = new System.Timers.Timer(30000);
            _Surroundtimer.Elapsed += new ElapsedEventHandler(SurroundTimerElapsed);
        }


        /// <summary>
        /// Detaches the handlers the constructor added and disables both timers. It leaves the
        /// lists, the communicators and the static instance as they are; RemoveAllDevices is what
        /// disposes communicators.
        /// </summary>
        public void Dispose()
        {
            DmsServerController.Instance.DeviceBlockedEvent -= StopPlayerInBlockedSpeaker;
            DmsServerController.Instance.AllDeviceBlockedEvent -= StopAllMyPCPlayerInSpeaker;
            DmsServerController.Instance.OnServerStatusChanged -= OnDmsServerStatusChanged;

            _timer.Enabled = false;
            _timer.Elapsed -= TimerElapsed;
            _Surroundtimer.Enabled = false;
            _Surroundtimer.Elapsed -= SurroundTimerElapsed;
        }
        #endregion Constructors

        #region Properties ...

        /// <summary>
        /// Visibility of the "more" button
        /// </summary>
        public Visibility IsMoreVisible
        {
            get
            {
                // Returns Hidden whenever ExtraSpeakers is empty, even if UpdateSpeakerList last
                // set Visible. The removal paths raise IsMoreVisible after draining ExtraSpeakers
                // so the binding reads this again.
                return _extraSpeakers.Count == 0 ? Visibility.Hidden : _isMoreVisible;
            }
            set
            {
                _isMoreVisible = value;
                OnPropertyChanged("IsMoreVisible");
            }
        }

        /// <summary>
        /// stores list of all spekaers discovered
        /// </summary>
        public ObservableCollection<IDevice> AllSpeakers
        {
            get
            {
                return _allSpeakers;
            }
        }

        public ObservableCollection<IDevice> ViewedSpeakers
        {
            get
            {
                return _viewedSpeakers;
            }
        }

        private void setInstance(SpeakerListViewModel Instance)
        {
            _spkListView = Instance;
        }

        public static SpeakerListViewModel getInstance()
        {
            return _spkListView;
        }
        /// <summary>
        /// stores list of in use speakers
        /// </summary>
        public ObservableCollection<IDevice> Speakers
        {
            get
            {
                return _speakers;
            }
        }
        /// <summary>
        /// stores list of discovered hubs
        /// </summary>
        public ObservableCollection<IDevice> Hubs
        {
            get
            {
                return _hubs;
            }
        }
        /// <summary>
        /// list of speakers without current speaker
        /// </summary>
        public ObservableCollection<IDevice> LeftSpeakers
        {
            get
            {
                // Rebuilt on every read, on the UI thread. It holds all non-null top-level entries
                // except the first whose SpeakerIp equals the selected speaker's. With Speakers
                // [A, B, group G] and A selected, the result is [B, G]. The SelectedSpeaker setter
                // raises LeftSpeakers so bindings read it again.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    _leftspeakers.Clear();
                    foreach (IDevice spkr in _speakers)
                    {

                        if (spkr != null)
                            _leftspeakers.Add(spkr);
                    }
                    if (_selectedSpeaker != null)
                    {
                        // Matches by IP rather than by reference, so the entry removed can be a
                        // different object that carries the selected speaker's IP.
                        var speaker =
                            _leftspeakers.FirstOrDefault(i => i.SpeakerIp == _selectedSpeaker.SpeakerIp);

                        if (speaker != null)
                        {
                            if (_leftspeakers.Contains(speaker))
                            {
                                _leftspeakers.Remove(speaker);
                            }
                        }
                    }
                }));
                return _leftspeakers;
            }
        }

        /// <summary>
        ///  Extra speakers which populated when user select \"more\"
        /// </summary>
        public ObservableCollection<IDevice> ExtraSpeakers
        {
            get
            {
                return _extraSpeakers;
            }
        }

        public IDevice SelectedSpeaker
        {
            get
            {

                // Reading this can activate a service. Once the selected speaker's sources are
                // loaded and it is not yet initialized, the service whose name equals its player's
                // ServiceName becomes current and its ActivateCommand runs. IsSpkInitialized then
                // blocks later matches, so this happens once per speaker.
                if (_selectedSpeaker != null && _selectedSpeaker is BaseSpeakerViewModel && (_selectedSpeaker as BaseSpeakerViewModel).Sources != null && (_selectedSpeaker as BaseSpeakerViewModel).Sources.ServicesFullList.Count > 0)
                {
                    foreach (var sources in (_selectedSpeaker as BaseSpeakerViewModel).Sources.ServicesFullList)
                    {
                        if (sources.ServiceName.Equals((_selectedSpeaker as BaseSpeakerViewModel).Player.ServiceName) && (_selectedSpeaker as BaseSpeakerViewModel).Sources.IsCpLoaded && !(_selectedSpeaker as BaseSpeakerViewModel).IsSpkInitialized)
                        {
                            (_selectedSpeaker as BaseSpeakerViewModel).Sources.CurrentService = sources;
                            (_selectedSpeaker as BaseSpeakerViewModel).Sources.CurrentService.ActivateCommand.Execute(null);
                            (_selectedSpeaker as BaseSpeakerViewModel).IsSpkInitialized = true;
                        }
                    }
                }

                return _selectedSpeaker;
            }
            set
            {
                _selectedSpeaker = value;
                var baseSpkr = _selectedSpeaker;
                // Applies to a plain speaker (not a surround, group or HtsDevice) that plays
                // through MyPcPlayerViewModel with its playlist hidden: every MyPcSourceViewModel
                // among its DMSServices shows the queue list.
                if (baseSpkr != null && !(baseSpkr is SurroundViewModel) && !(baseSpkr is GroupedSpeakerViewModel) && !(baseSpkr is HtsDevice) && (baseSpkr as BaseSpeakerViewModel).Player is MyPcPlayerViewModel && !(baseSpkr as BaseSpeakerViewModel).Player.IsPlayListVisible)
                {
                    foreach (var service in (baseSpkr as BaseSpeakerViewModel).Sources.DMSServices)
                    {
                        if (service != null && service is MyPcSourceViewModel)
                        {
                            (service as MyPcSourceViewModel).ShowQueueList = Visibility.Visible;
                        }
                    }
                }
                // UpdateSGVisibility recounts the group and surround options, then CurrentGroup
                // takes the same entry. A null selection leaves CurrentGroup unchanged because
                // that setter ignores null.
                this.UpdateSGVisibility();
                this.CurrentGroup = _selectedSpeaker;

                // Raising LeftSpeakers makes its getter rebuild the list without the new
                // selection.
                OnPropertyChanged("LeftSpeakers");
                OnPropertyChanged("CurrentGroup");
                OnPropertyChanged("SelectedSpeaker");

            }
        }

        /// <summary>
        /// Swaps the picked popup entry into the visible list: the first viewed entry moves to
        /// ExtraSpeakers, and the picked one is inserted at the front and removed from
        /// ExtraSpeakers. With viewed [A, B, C] and extra [D, E], picking E gives viewed [E, B, C]
        /// and extra [D, A]. If the picked entry is already viewed, only the first entry moves out.
        /// Null is ignored.
        /// </summary>
        public IDevice SelectedItemFromDropDown
        {
            get { return _selectedItemFromDropDown; }
            set
            {
                if (value == null)
                    return;
                _selectedItemFromDropDown = value;

                Action wpfAction = () =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _extraSpeakers.Add(ViewedSpeakers[0]);
                        ViewedSpeakers.RemoveAt(0);

                        if (!ViewedSpeakers.Contains(_selectedItemFromDropDown))
                        {
                            ViewedSpeakers.Insert(0, _selectedItemFromDropDown);

                            SelectedSpeaker = ViewedSpeakers.ElementAt(0);
                        }

                        _extraSpeakers.Remove(_selectedItemFromDropDown);
                    }));
                };

                // SelectedSpeaker is set again after the swap, so the selection ends on the picked
                // entry whether or not the inner block inserted it.
                DispatcherWrapper.STASyncInvoke(wpfAction);

                SelectedSpeaker = _selectedItemFromDropDown;
                // Resets the backing field rather than SelectedIndexDropDown, whose setter would
                // pick an item from ExtraSpeakers again; the popup is then closed.
                _selectedIndexInDropDown = -1;
                IsShowMorePopupOpened = false;

                OnPropertyChanged("IsShowMorePopupOpened");
                OnPropertyChanged("SelectedIndexDropDown");
                OnPropertyChanged("Speakers");
                OnPropertyChanged("ExtraSpeakers");
                OnPropertyChanged("SelectedSpeaker");
            }
        }
        /// <summary>
        /// Holds currently selected speaker in the volume control
        /// </summary>
        public IDevice CurrentSpeaker
        {
            // Resolves the current entry for volume and playback: a group yields its master, and
            // anything else yields itself. Reading this has side effects. For a
            // GroupedSpeakerViewModel, the VolumeControl instance gets the group as DataContext
            // and the master shows its volume control. A group master that has services but no
            // current one gets Services[0].
            get
            {

                if (_currentGroup == null)
                    return null;
                if (_currentGroup is IGroup)
                {
                    var group = _currentGroup as IGroup;
                    if (group != null)
                    {
                        VolumeControl volumectrl = VolumeControl.getInstance();
                        if (volumectrl != null)
                        {
                            Action wpfActionDataContext = () =>
                            {
                                if (group is GroupedSpeakerViewModel)
                                    volumectrl.DataContext = group;
                            };

                            DispatcherWrapper.STASyncInvoke(wpfActionDataContext);
                        }



                        // When the master is already known, it is returned directly. Otherwise the
                        // master is looked up in AllSpeakers by MasterSpeakerIp, which covers a
                        // master discovered after the group object was built.
                        IDevice master = group.Master;

                        if (master != null)
                        {
                            if (master is BaseSpeakerViewModel)
                            {
                                if (group is GroupedSpeakerViewModel)
                                {
                                    (master as BaseSpeakerViewModel).ShowVolumeControl = true;
                                }
                                if ((master as BaseSpeakerViewModel).Sources != null && (master as BaseSpeakerViewModel).Sources.Services != null && (master as BaseSpeakerViewModel).Sources.Services.Count > 0 && (master as BaseSpeakerViewModel).Sources.CurrentService == null)
                                {
                                    (master as BaseSpeakerViewModel).Sources.CurrentService =
                                        (master as BaseSpeakerViewModel).Sources.Services[0];
                                }
                            }

                            return master;
                        }

                        master = AllSpeakers.FirstOrDefault(i => i.SpeakerIp == group.MasterSpeakerIp);

                        // If the master is still unknown, null is returned and
                        // GroupOnMasterDiscover is attached once, so the group's OnMasterDiscover
                        // later recomputes CurrentSpeaker.
                        if (master == null)
                        {
                            if (!tryFindMaster)
                            {
                                tryFindMaster = true;
                                if (tryFindMaster)
                                    group.OnMasterDiscover += GroupOnMasterDiscover;
                            }
                        }

                        return master;

                    }
                }
                // A plain speaker hides its own volume control; an HtsDevice entry is returned
                // untouched.
                if (!(_currentGroup is HtsDevice))
                    (_currentGroup as BaseSpeakerViewModel).ShowVolumeControl = false;
                return _currentGroup;
            }
        }

        /// <summary>
        /// Runs when the group reports its master. It detaches itself, pushes the now resolvable
        /// CurrentSpeaker through OnCurrentGroupChanged, and clears tryFindMaster so a later
        /// missing master can attach again. If the current entry is no longer a group, nothing
        /// happens.
        /// </summary>
        void GroupOnMasterDiscover()
        {


            if (_currentGroup is IGroup)
            {
                var group = _currentGroup as IGroup;
                group.OnMasterDiscover -= GroupOnMasterDiscover;
                OnCurrentGroupChanged();
                tryFindMaster = false;
            }
        }




        public IDevice CurrentGroup
        {
            get
            {
                return _currentGroup;
            }
            set
            {
                // Null is ignored, so the previous entry stays current; a new value recomputes
                // CurrentSpeaker and raises it.
                if (value == null)
                    return;
                _currentGroup = value;
                this.OnCurrentGroupChanged();
                OnPropertyChanged("CurrentSpeaker");
            }
        }

        /// <summary>
        /// Each read of CurrentSpeaker runs that getter's side effects, so they run twice here. The
        /// resolved speaker goes to SelectSpeakerHelper even when it is null because the master is
        /// not yet found, and a BaseSpeakerViewModel result is told that its group changed.
        /// </summary>
        private void OnCurrentGroupChanged()
        {
            SelectSpeakerHelper.Instance.CurrentSpeaker = CurrentSpeaker;
            var currentSpeaker = CurrentSpeaker as BaseSpeakerViewModel;
            if (currentSpeaker == null) return;
            currentSpeaker.OnCurrentGroupChanged();
        }

        public AlarmViewModel AlarmViewModel

        {
            get
            {
                return _alarmViewModel;
            }
            set
            {
                _alarmViewModel = value;
                OnPropertyChanged("AlarmViewModel");
            }
        }

        /// <summary>
        /// Signaled while there are no speakers. It is created signaled, reset at the start of each
        /// Discovered call, and set by RemoveAllDevices and by UnDiscovered when _speakers becomes
        /// empty; a waiter can block on it until the list empties.
        /// </summary>
        public System.Threading.ManualResetEvent SpeakersListIsEmptyHandle
        {
            get
            {
                return _speakersListIsEmptyHandle ?? (_speakersListIsEmptyHandle = new System.Threading.ManualResetEvent(true));
            }
        }
        /// <summary>
        /// Whether the "more" popup is open
        /// </summary>
        public bool IsShowMorePopupOpened
        {
            get
            {
                return _isShowMorePopupOpened;
            }
            set
            {
                _isShowMorePopupOpened = value;
                OnPropertyChanged("IsShowMorePopupOpened");
            }
        }
        #endregion Properties ...
        #region Commands

        /// <summary>
        /// Handler for AllDeviceBlockedEvent. Every top-level entry goes through StopMyPcPlayer,
        /// which skips entries that are not a BaseSpeakerViewModel playing through
        /// MyPcPlayerViewModel.
        /// </summary>
        private void StopAllMyPCPlayerInSpeaker()
        {
            foreach (IDevice spk in _speakers)
            {
                StopMyPcPlayer(spk);
            }
        }

        /// <summary>
        /// The reply's speakerip goes through the same path as a blocked device; the empty name is
        /// not used there.
        /// </summary>
        private void OnLastMusicEventResponse(XElement obj)
        {
            var ip = XmlServiceHelper.GetElementValue(obj, "speakerip");
            StopPlayerInBlockedSpeaker(ip, "");
        }

        /// <summary>
        /// Handler for DeviceBlockedEvent. It stops every top-level entry whose SpeakerIp equals
        /// ip; the name is not compared, and members inside groups are not searched.
        /// </summary>
        private void StopPlayerInBlockedSpeaker(string ip, string name)
        {
            foreach (IDevice spk in _speakers)
            {
                if (spk.SpeakerIp == ip)
                {
                    StopMyPcPlayer(spk);
                }
            }
        }

        // A speaker the media server no longer serves can't go on with My PC music: it is told to stop,
        // and its StopPlaybackEvent resets the player.
        private static void StopMyPcPlayer(IDevice spk)
        {
            var speaker = spk as BaseSpeakerViewModel;
            if (speaker != null && speaker.Player is MyPcPlayerViewModel)
            {
                spk.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetPlaybackControl("stop"), ActionPriority.Normal);
            }
        }
        /// <summary>
        /// Refreshing marks the MyPc source of each speaker in AllSpeakers busy and unloads every
        /// menu item. A return to Running from Refreshing clears busy on each top-level entry's
        /// MyPc source, reaching a group or surround through its master, and refreshes the current
        /// service item's music list. Running reached from any other status, and every other new
        /// status, changes nothing.
        /// </summary>
        private void OnDmsServerStatusChanged(DMSServerStatus oldValue, DMSServerStatus newValue)
        {
            switch (newValue)
            {
                case DMSServerStatus.Running:
                    if (oldValue == DMSServerStatus.Refreshing)
                    {
                        foreach (IDevice spkViewModel in _speakers)
                        {
                            BaseSpeakerViewModel baseSpeakerViewModel = null;

                            if (spkViewModel is BaseSpeakerViewModel)
                            {
                                baseSpeakerViewModel = spkViewModel as BaseSpeakerViewModel;
                            }
                            else if (spkViewModel is GroupedSpeakerViewModel)
                            {
                                baseSpeakerViewModel = (spkViewModel as GroupedSpeakerViewModel).Master as BaseSpeakerViewModel;
                            }
                            else if (spkViewModel is SurroundViewModel)
                            {
                                baseSpeakerViewModel = (spkViewModel as SurroundViewModel).Master as BaseSpeakerViewModel;
                            }

                            if (baseSpeakerViewModel != null && baseSpeakerViewModel.Sources.MyPcService != null)
                            {
                                baseSpeakerViewModel.Sources.MyPcService.IsBusy = false;
                                BaseSpeakerViewModel baseSpeakerViewModelBuff = baseSpeakerViewModel;
                                if (baseSpeakerViewModelBuff != null)
                                {
                                    Action wpfAction = () =>
                                    {
                                        MyPcSourceViewModel myPcSource =
                                            baseSpeakerViewModelBuff.Sources.MyPcService as MyPcSourceViewModel;

                                        if (myPcSource != null)
                                        {
                                            // With no current item, the first ServiceItems entry
                                            // is chosen before refreshing, so the refresh has an
                                            // item to run on.
                                            if (myPcSource.CurrentServiceItem == null)
                                            {
                                                myPcSource.CurrentServiceItem = myPcSource.ServiceItems[0];
                                            }
                                            myPcSource.CurrentServiceItem.RefreshMusicListCommand.Execute(null);
                                        }
                                    };
                                    DispatcherWrapper.STASyncInvoke(wpfAction);
                                }

                            }
                        }

                        break;
                    }
                    break;
                case DMSServerStatus.Refreshing:

                    // Walks AllSpeakers rather than _speakers, so members inside groups and
                    // surrounds are marked too.
                    foreach (IDevice spkViewModel in _allSpeakers)
                    {
                        BaseSpeakerViewModel baseSpeakerViewModel = spkViewModel as BaseSpeakerViewModel;

                        if (baseSpeakerViewModel != null && baseSpeakerViewModel.Sources.MyPcService != null)
                        {
                            MyPcSourceViewModel myPcSource = baseSpeakerViewModel.Sources.MyPcService as MyPcSourceViewModel;

                            if (myPcSource != null)
                            {
                                myPcSource.IsBusy = true;

                                foreach (MyPcBaseMenuItem menuItem in myPcSource.ServiceItems)
                                {
                                    menuItem.IsLoaded = false;
                                }
                            }
                        }
                    }

                    break;
            }
        }
        #endregion
        #region Events


        /// <summary>
        /// Adds a speaker to the speaker lists
        /// </summary>
        /// <param name="speakerViewModel">DMR to add</param>
        public void AddSpeaker(IDevice speakerViewModel, bool isMaster = false)
        {
            // Runs on the UI thread. An HtsDevice is appended to _speakers only, with no duplicate
            // check and without entering ViewedSpeakers. Other devices that are not
            // BaseSpeakerViewModel are ignored, as is a speaker already present. A new speaker is
            // marked ungrouped, given the group and surround commands, appended to both lists,
            // registered with AlarmViewModel and counted by UpdateSGVisibility.
            Action wpfAction = () =>
            {

                if (speakerViewModel is HtsDevice)
                {
                    _speakers.Add(speakerViewModel);
                    return;
                }
                if (!(speakerViewModel is BaseSpeakerViewModel)) return;

                BaseSpeakerViewModel baseSpeakerVm = speakerViewModel as BaseSpeakerViewModel;
                if (_speakers.Contains(baseSpeakerVm)) return;

                baseSpeakerVm.IsGrouped = false;
                speakerViewModel.ShowGroupViewCommand = this.ShowGroupViewCommand;
                speakerViewModel.SetSurroundCommand = this.SetSurroundCommand;
                _speakers.Add(speakerViewModel);
                if (!ViewedSpeakers.Contains(speakerViewModel))
                {
                    _viewedSpeakers.Add(speakerViewModel);
                }
                AlarmViewModel.AddSpeaker(baseSpeakerVm);
                this.UpdateSGVisibility();
            };

            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Removes a speaker from the speaker lists
        /// </summary>
        /// <param name="speakerViewModel">DMR to delete</param>
        public void RemoveSpeaker(IDevice speakerViewModel)
        {
            // Removal from _speakers runs as its own UI-thread call before the viewed and extra
            // lists are cleaned; AllSpeakers and AlarmViewModel keep the device.
            Action removeAction = () => { _speakers.Remove(speakerViewModel); };
            DispatcherWrapper.STASyncInvoke(removeAction);

            Action wpfAction = () =>
            {
                //checking remove from viewed
                if (ViewedSpeakers.Contains(speakerViewModel))
                {
                    _viewedSpeakers.Remove(speakerViewModel);
                }

                //checking remove from extra speakers
                if (_extraSpeakers.Contains(speakerViewModel))
                {
                    _extraSpeakers.Remove(speakerViewModel);
                    // Raised because emptying ExtraSpeakers makes the IsMoreVisible getter return
                    // Hidden.
                    OnPropertyChanged("IsMoreVisible");
                }

                this.UpdateSGVisibility();
            };
            DispatcherWrapper.STASyncInvoke(wpfAction);

            OnPropertyChanged("Speakers");
            OnPropertyChanged("ViewedSpeakers");
        }

        /// <summary>
        /// A callback called by discovey to notify discover a new speaker or belkin
        /// </summary>
        /// <param name="coreDevice">a device reaturn from core application</param>
        /// <param name="cancelToken">Cancellation token to use in this operation</param>
        public void Discovered(DeviceInfo coreDevice, CancellationToken cancelToken)
        {
            // Runs on the discovery thread and can block. Reset first marks the list as no longer
            // empty, then both communicator handles are awaited with the token. Cancellation
            // raises OperationCanceledException, which is logged, and the device is dropped; any
            // other failure is logged too. CurrentSpeaker is raised in every case.
            try
            {
                this.SpeakersListIsEmptyHandle.Reset();
                SpeakerCommunicator communicator = new SpeakerCommunicator(coreDevice);

                communicator._mainInfoLoadedHandle.Wait(cancelToken);
                communicator._spkNameLoadedHandle.Wait(cancelToken);

                // The handlers are attached before CreateSpeaker places the device; UnDiscovered
                // detaches exactly these nine.
                communicator.SpeakerResponseEventProvider.OnMultichGroup += OnMultichGroup;
                communicator.SpeakerResponseEventProvider.OnMultispkGroupStartEvent += OnMultispkGroupStartEvent;
                communicator.SpeakerResponseEventProvider.OnMultispkGroup += OnMultispkGroup;
                communicator.SpeakerResponseEventProvider.OnAvSourceAll += OnAvSourceAll;
                communicator.SpeakerResponseEventProvider.OnAvSourceAddedEvent += OnAvSourceAdded;
                communicator.SpeakerResponseEventProvider.OnAvSourceDeletedEvent += OnAvSourceDeleted;
                communicator.SpeakerResponseEventProvider.OnHtsMainInfo += OnHtsMainInfo;
                communicator.SpeakerResponseEventProvider.OnHtsMultispkGroup += OnHtsMultispkGroup;
                communicator.SpeakerResponseEventProvider.OnLastMusicEventResponse += OnLastMusicEventResponse;

                CreateSpeaker(communicator);
                // Starts the 30-second cleanup pass in TimerElapsed, which checks group membership
                // after devices have had time to appear.
                _timer.Start();
            }
            catch (System.OperationCanceledException ex)
            {
                Logger.GetLogger.Warn("Create new SpeakerCommunicator operation canceled : " + ex.Message);
            }
            catch (Exception ex)
            {
                Logger.GetLogger.Warn("Can't create SpeakerCommunicator object: " + ex.Message);
            }

            OnPropertyChanged("CurrentSpeaker");

        }


        /// <summary>
        /// Closes the transparent window shown during a surround request and stops the timer, so it
        /// fires once per start.
        /// </summary>
        public void SurroundTimerElapsed(object sender, ElapsedEventArgs e)
        {
            PopUpFactory.TransparentWindowClose();
            _Surroundtimer.Stop();
        }

        /// <summary>
        /// Cleanup pass that runs on a pool thread; it is skipped when there are no top-level
        /// entries, and the timer stops afterwards either way. It first waits up to 20000 ms for
        /// every handle in SpeakerCommunicator.HandleList, then empties that list before judging
        /// grouping.
        /// </summary>
        public void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_speakers.Count() > 0)
            {
                if (SpeakerCommunicator.HandleList.Count() > 0)
                {
                    System.Threading.WaitHandle.WaitAll(SpeakerCommunicator.HandleList.ToArray(), 20000);
                    SpeakerCommunicator.HandleList.Clear();
                }

                // The lists belong to the UI thread; the timer runs on a pool thread.
                Action wpfAction = () =>
                {
                    foreach (var spk in _allSpeakers)
                    {
                        // First pass: a device reporting group type "S" whose GroupMainIp matches
                        // no top-level entry's communicator IP is told to ungroup. A group entry
                        // matches its master's IP here, since OnMultispkGroup also finds groups by
                        // communicator IP.
                        if (spk.Communicator != null && spk.Communicator.MainInfoModel.GroupType.Equals("S"))
                        {
                            var master = _speakers.FirstOrDefault(obj => obj.Communicator != null && obj.Communicator.Ip == spk.Communicator.MainInfoModel.GroupMainIp);

                            if (master == null)
                            {
                                spk.Communicator
                                            .RequestsQueueManager
                                            .EnqueueRequest(RequestsFactoryUic.SetUngroup(),
                                            ActionPriority.Normal, false);
                            }
                        }
                    }

                    // Second pass: a group left with fewer than two speakers is ungrouped, for
                    // example after UnDiscovered removed one of its two members.
                    foreach (var spk in _speakers)
                    {
                        if (spk is GroupedSpeakerViewModel)
                        {
                            var spkViewModel = spk as GroupedSpeakerViewModel;
                            if (spkViewModel.Speakers.Count() < 2)
                            {
                                spkViewModel.UnGroupCommand.Execute(null);
                            }
                        }
                    }

                    // Third pass: a surround that has a communicator and whose name is "No Name"
                    // or empty is ungrouped.
                    foreach (var spk in _speakers)
                    {
                        if (spk is SurroundViewModel)
                        {
                            var surSpkViewModel = spk as SurroundViewModel;
                            if (surSpkViewModel.Communicator != null)
                            {
                                if (surSpkViewModel.SpeakerName.Equals("No Name") || surSpkViewModel.SpeakerName.Equals(""))
                                {
                                    surSpkViewModel.UnGroupCommand.Execute(null);
                                }
                            }
                        }
                    }
                };
                DispatcherWrapper.STASyncInvoke(wpfAction);
            }
            _timer.Stop();

        }

        /// <summary>
        /// A discovey will call this function when discover a new hub
        /// </summary>
        /// <param name="coreDevice"></param>
        /// <param name="cancelToken"></param>
        public void HubDiscovered(DeviceInfo coreDevice, CancellationToken cancelToken)
        {
            // Unlike Discovered, this awaits no handles and attaches no reply handlers; CreateHub
            // ignores a hub whose IP is already listed.
            SpeakerCommunicator communicator = new SpeakerCommunicator(coreDevice);
            CreateHub(communicator);
        }

        #region API Callback Functions

        /// <summary>
        /// Handles the surround setup reply. The transparent window is closed first. Then, on the
        /// UI thread, the cleanup timer starts, and an "ok" reply with group type "M" builds the
        /// surround; any other reply changes nothing else.
        /// </summary>
        private void OnMultichGroup(XElement e)
        {
            Action wpfAction = () =>
                {
                    this._timer.Start();
                    if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") == "ok")
                    {
                        // A successful reply stops the surround timeout.
                        this._Surroundtimer.Stop();
                        var grouptype = XmlServiceHelper.GetElementValue(e, "grouptype");
                        if (grouptype == "M") // I am master
                        {
                            var spknum = XmlServiceHelper.GetIntValue(e, "spknum");
                            var masterIp = XmlServiceHelper.GetElementValue(e, "speakerip");
                            // The master is the first top-level entry that is not a group and
                            // whose communicator IP is the reply's speakerip; without it the reply
                            // is dropped.
                            var master =
                                _speakers.FirstOrDefault(
                                    obj => !(obj is IGroup) && obj.Communicator != null && obj.Communicator.Ip == masterIp);
                            if (master != null)
                            {
                                var channeltype = XmlServiceHelper.GetElementValue(e, "channeltype");
                                var volume = XmlServiceHelper.GetIntValue(e, "channelvolume");
                                // spknum sizes the surround, and the master joins with the
                                // channeltype and channelvolume from the reply, flagged as master.
                                var surround =
              new SurroundViewModel(this, spknum) { ObjectDropCommand = this.SpeakerDropCommand };
                                surround.MasterSpeakerIp = masterIp;
                                surround.AddSpeaker(master, channeltype, volume, true);
                                _speakers.Add(surround);

                                if (!this.ViewedSpeakers.Contains(surround))
                                {
                                    _viewedSpeakers.Add(surround);
                                }

                                var subSpeakers = e.Descendants("subspk").Select(el => el);
                                // Each subspk found among the top-level entries leaves _speakers,
                                // the viewed and extra lists and AlarmViewModel. It then joins
                                // with its subchanneltype and the volume from its own
                                // MainInfoModel rather than from the reply, and its player is no
                                // longer busy. Entries that are not found are skipped.
                                foreach (var subspk in subSpeakers)
                                {
                                    var slaveIp = XmlServiceHelper.GetElementValue(subspk, "subspkip");
                                    var subSpk =
                                        _speakers.FirstOrDefault(
                                            obj => obj.Communicator != null && obj.Communicator.Ip == slaveIp);
                                    if (subSpk != null)
                                    {
                                        var subchanneltype = XmlServiceHelper.GetElementValue(subspk, "subchanneltype");
                                        AlarmViewModel.RemoveSpeaker(subSpk.SpeakerIp);
                                        _speakers.Remove(subSpk);

                                        if (_viewedSpeakers.Contains(subSpk))
                                        {
                                            _viewedSpeakers.Remove(subSpk);
                                        }

                                        if (_extraSpeakers.Contains(subSpk))
                                        {
                                            _extraSpeakers.Remove(subSpk);
                                            OnPropertyChanged("IsMoreVisible");
                                        }
                                        surround.AddSpeaker(subSpk, subchanneltype, XmlServiceHelper.GetIntValue(subSpk.Communicator.MainInfoModel.ChannelVolume));


                                        if (subSpk is BaseSpeakerViewModel)
                                        {
                                            (subSpk as BaseSpeakerViewModel).Player.IsBusy = false;
                                        }

                                    }
                                }
                                (surround.Master as BaseSpeakerViewModel).IsSurroundStatus = true;
                                // The surround copies the master's equalizer visibility.
                                if (surround.Master is BaseSpeakerViewModel &&
                                 (surround.Master as BaseSpeakerViewModel).ShowEquilizer == Visibility.Visible)
                                {
                                    surround.ShowEquilizer = System.Windows.Visibility.Visible;
                                }
                                this.UpdateSGVisibility();
                                // The master leaves the top-level, viewed and extra lists. The
                                // surround was already added above, and the checks below only keep
                                // it from appearing twice before it becomes the selection.
                                _speakers.Remove(master);

                                if (_viewedSpeakers.Contains(master))
                                {
                                    _viewedSpeakers.Remove(master);
                                }

                                if (_extraSpeakers.Contains(master))
                                {
                                    _extraSpeakers.Remove(master);
                                    OnPropertyChanged("IsMoreVisible");
                                }
                                if (!_speakers.Contains(surround))
                                {
                                    _speakers.Add(surround);
                                }

                                if (!this.ViewedSpeakers.Contains(surround))
                                {
                                    _viewedSpeakers.Add(surround);
                                }
                                this.SelectedSpeaker = surround;
                            }
                        }
                    }

                };
            // The transparent window closes before the reply is processed, whatever the result.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
            }));
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Handles the reply that a speaker started grouping. On "ok" it resets _groupHandle and
        /// finds the master by communicator IP, stopping if that entry is already a group. It then
        /// builds a GroupedSpeakerViewModel around the master and swaps it into _speakers at once.
        /// The visible list changes only later, on a background thread, once OnMultispkGroup sets
        /// the handle.
        /// </summary>
        private void OnMultispkGroupStartEvent(XElement e)
        {
            Action wpfAction = () =>
                {
                    if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") == "ok")
                    {
                        this._groupHandle.Reset();
                        var masterIp = XmlServiceHelper.GetElementValue(e, "speakerip");

                        var master = _speakers.FirstOrDefault(
                            obj => obj.Communicator != null && obj.Communicator.Ip == masterIp);

                        if (master is GroupedSpeakerViewModel)
                        {
                            return;
                        }

                        if (master is BaseSpeakerViewModel && (master as BaseSpeakerViewModel).Sources != null)
                        {
                            // A master playing from OtherSourcesService is switched to its MyPc
                            // service before grouping.
                            IServiceBase myPcService = (master as BaseSpeakerViewModel).Sources.MyPcService;
                            IServiceBase currentService = (master as BaseSpeakerViewModel).Sources.CurrentService;

                            if (currentService != null && currentService == (master as BaseSpeakerViewModel).Sources.OtherSourcesService)
                            {
                                (master as BaseSpeakerViewModel).Sources.CurrentService = myPcService;
                            }
                        }

                        var group = new GroupedSpeakerViewModel(this);

                        group.ObjectDropCommand = this.SpeakerDropCommand;
                        group.ShowGroupViewCommand = this.ShowGroupViewCommand;
                        group.SetSurroundCommand = this.SetSurroundCommand;
                        // GroupingStarted takes the master, and _speakers swaps the master for the
                        // group right away, so OnMultispkGroup can find the group when it looks it
                        // up by communicator IP.
                        group.MasterSpeakerIp = masterIp;
                        group.GroupingStarted(master);
                        _speakers.Remove(master);
                        _speakers.Add(group);

                        // Waits off the UI thread for up to 30 seconds. On timeout, the group's
                        // name becomes Common.HTS_SID_NOT_ABLE_GROUP_SPEAKER_TAP_UNGROUP and the
                        // master stays in the viewed list. Otherwise, on the UI thread, the master
                        // leaves the viewed and extra lists, and the group joins the viewed list
                        // and is selected.
                        Thread t = new Thread(delegate()
                        {
                            if (!_groupHandle.Wait(30 * 1000))
                            {
                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                }));
                                group.SpeakerName = Common.HTS_SID_NOT_ABLE_GROUP_SPEAKER_TAP_UNGROUP;
                                return;
                            };

                            Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (_viewedSpeakers.Contains(master))
                                {
                                    _viewedSpeakers.Remove(master);
                                }

                                if (_extraSpeakers.Contains(master))
                                {
                                    _extraSpeakers.Remove(master);
                                }

                                if (!this.ViewedSpeakers.Contains(group))
                                {
                                    _viewedSpeakers.Add(group);
                                }


                                // The group is found again by its master's communicator IP; since
                                // the master itself has left _speakers, the match is the group.
                                var spk =
                                    _speakers.FirstOrDefault(
                                        obj => obj.Communicator != null && obj.Communicator.Ip == group.MasterSpeakerIp) as GroupedSpeakerViewModel;
                                if (spk != null)
                                {
                                    this.SelectedSpeaker = spk;
                                }
                            }));
                        });
                        t.Start();
                    }
                };
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }


        /// <summary>
        /// Handles the group result reply. On "ok" with group type "M", it sets _groupHandle to
        /// release the thread waiting in OnMultispkGroupStartEvent, then fills the group. A reply
        /// that is not "ok" offers to ungroup through a Yes/No popup. The cleanup timer starts on
        /// every reply.
        /// </summary>
        private void OnMultispkGroup(XElement e)
        {
            Action wpfAction = () =>
                {
                    this._timer.Start();
                    if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") == "ok")
                    {
                        var grouptype = XmlServiceHelper.GetElementValue(e, "grouptype");

                        if (grouptype == "M") // I am master
                        {
                            // The handle is set before the group is looked up, so the waiting
                            // thread is released even if no group entry is found.
                            _groupHandle.Set();

                            var masterIp = XmlServiceHelper.GetElementValue(e, "speakerip");
                            var master =
                                _speakers.FirstOrDefault(
                                    obj => obj.Communicator != null && obj.Communicator.Ip == masterIp) as
                                GroupedSpeakerViewModel;
                            if (master != null)
                            {
                                (master.Master as BaseSpeakerViewModel).IsGrouped = true;
                                if ((master.Master as BaseSpeakerViewModel).ShowEquilizer == Visibility.Visible)
                                {
                                    master.ShowEquilizer = System.Windows.Visibility.Visible;
                                }
                                // SpeakersCount follows the reply's spknum; CreateSpeaker later
                                // compares a slave's reported count with it.
                                master.SpeakersCount = XmlServiceHelper.GetIntValue(e, "spknum");
                                var subspeakers = e.Descendants("subspk").Select(el => el);
                                // Each subspk found among the top-level entries records the
                                // master's IP and the reply's audiosourcemacaddr. It leaves
                                // _speakers, the viewed and extra lists and AlarmViewModel, and is
                                // added as a slave whose player is no longer busy. Members not yet
                                // discovered are skipped.
                                foreach (var subspk in subspeakers)
                                {
                                    var slaveIp = XmlServiceHelper.GetElementValue(subspk, "subspkip");
                                    var sub =
                                        _speakers.FirstOrDefault(
                                            obj => obj.Communicator != null && obj.Communicator.Ip == slaveIp);
                                    if (sub != null)
                                    {
                                        sub.MasterSpeakerIp = masterIp;
                                        sub.MasterSpeakerMac = XmlServiceHelper.GetElementValue(e, "audiosourcemacaddr");
                                        AlarmViewModel.RemoveSpeaker(sub.SpeakerIp);
                                        _speakers.Remove(sub);

                                        if (_viewedSpeakers.Contains(sub))
                                        {
                                            _viewedSpeakers.Remove(sub);
                                        }

                                        if (_extraSpeakers.Contains(sub))
                                        {
                                            _extraSpeakers.Remove(sub);
                                            OnPropertyChanged("IsMoreVisible");
                                        }
                                        master.AddSlaveSpeaker(sub);

                                        if (sub is BaseSpeakerViewModel)
                                        {
                                            (sub as BaseSpeakerViewModel).Player.IsBusy = false;
                                        }

                                    }
                                }
                                // GroupingCompleted closes the build; the options are then
                                // recounted and the group is selected.
                                master.GroupingCompleted();
                                this.UpdateSGVisibility();
                                this.SelectedSpeaker = master;
                            }
                        }
                    }
                    else
                    {
                        // Failure path: choosing Yes on the popup finds the group by the reply's
                        // speakerip, clears its master's grouped flag, and runs UnGroupCommand if
                        // it can execute.
                        var popup = new PopUpModel(Common.Speaker_UnGroup, Common.SurroundExitMessage);
                        EPopUpActions popUpKind = EPopUpActions.Yes | EPopUpActions.No;

                        Action okClicked = () =>
                        {
                            var masterIp = XmlServiceHelper.GetElementValue(e, "speakerip");

                            var master =
                                _speakers.FirstOrDefault(
                                    obj => obj.Communicator != null && obj.Communicator.Ip == masterIp) as
                                GroupedSpeakerViewModel;
                            if (master != null)
                            {
                                (master.Master as BaseSpeakerViewModel).IsGrouped = false;
                                if (master != null && master.UnGroupCommand.CanExecute(null))
                                {
                                    master.UnGroupCommand.Execute(null);
                                }
                            }
                        };

                        // UpdateSGVisibility runs right away, not after the popup choice.
                        PopUpFactory.CreateUngroupPopUp(popup, popUpKind, okClicked);
                        this.UpdateSGVisibility();
                    }
                };
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
            }));
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }
        #endregion API Callback Functions
        #endregion Events
        #region Methods

        /// <summary>
        /// Places a newly discovered device on the UI thread according to its MainInfoModel. Group
        /// type "N" makes a lone speaker, GroupMode "avsync" joins a surround, and then "M" and "S"
        /// join a group; any other group type creates nothing. Groups and surrounds are keyed by a
        /// MasterSpeakerIp equal to the reported GroupMainIp, so members arriving in any order meet
        /// in one object.
        /// </summary>
        private void CreateSpeaker(ISpeakerCommunicator communicator)
        {
            Action wpfAction = () =>
            {
                var mainInfo = communicator.MainInfoModel;
                var group = mainInfo.GroupType;
                var groupIp = mainInfo.GroupMainIp;
                var avsync = mainInfo.GroupMode == "avsync";

                if (group == "N")
                {
                    var speaker = CreateNewSpeaker(communicator);
                    if (speaker != null)
                    {
                        AlarmViewModel.AddSpeaker(speaker as BaseSpeakerViewModel);
                        AddSpeaker(speaker);
                        // CreateNewSpeaker has just added to AllSpeakers, so this count test holds
                        // and the new lone speaker becomes the selection.
                        if (AllSpeakers.Count >= 1)
                        {
                            SelectedSpeaker = speaker;
                        }
                    }
                    return;
                }

                if (avsync)
                {
                    // The first member discovered creates the surround with the reported
                    // GroupSpkNum; later members with the same GroupMainIp find it here.
                    var surround = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == groupIp) as SurroundViewModel;
                    if (surround == null)
                    {
                        surround = new SurroundViewModel(this, XmlServiceHelper.GetIntValue(mainInfo.GroupSpkNum));
                        surround.ObjectDropCommand = this.SpeakerDropCommand;
                        surround.MasterSpeakerIp = groupIp;
                        _speakers.Add(surround);
                        if (!this.ViewedSpeakers.Contains(surround))
                        {
                            _viewedSpeakers.Add(surround);
                        }
                    }

                    var speaker = CreateNewSpeaker(communicator);
                    if (speaker != null)
                    {
                        // The last argument marks the master. Only the master is registered with
                        // AlarmViewModel, and every member shows surround status.
                        surround.AddSpeaker(speaker, mainInfo.ChannelType, XmlServiceHelper.GetIntValue(mainInfo.ChannelVolume), group == "M");
                        if (speaker is BaseSpeakerViewModel)
                        {
                            if (group == "M")
                            {
                                AlarmViewModel.AddSpeaker(speaker as BaseSpeakerViewModel);
                            }
                            (speaker as BaseSpeakerViewModel).IsSurroundStatus = true;
                            (speaker as BaseSpeakerViewModel).IsSurroundVisible = true;
                            IsSurroundStatus = true;
                        }
                    }
                    surroundViewModel = surround;
                    // The selection moves only when the new device is the master, since only then
                    // is its IP the surround's MasterSpeakerIp.
                    var spk = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as SurroundViewModel;
                    if (AllSpeakers.Count >= 1 && spk != null)
                    {
                        this.SelectedSpeaker = spk;
                    }
                    this.UpdateSGVisibility();
                    return;
                }

                if (group == "M")
                {
                    var speaker = CreateNewSpeaker(communicator);
                    if (speaker != null)
                    {
                        AlarmViewModel.AddSpeaker(speaker as BaseSpeakerViewModel);
                        // A group already created by an earlier slave in the "S" branch is
                        // completed with this master; otherwise a new group is built from the
                        // reported count and listed.
                        var group_ =
                            _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == groupIp) as GroupedSpeakerViewModel;
                        if (group_ != null)
                        {
                            group_.GroupingStarted(speaker);
                            group_.GroupingCompleted();
                        }
                        else
                        {
                            group_ = new GroupedSpeakerViewModel(this);
                            group_.ObjectDropCommand = this.SpeakerDropCommand;
                            group_.SpeakersCount = XmlServiceHelper.GetIntValue(mainInfo.GroupSpkNum);
                            group_.MasterSpeakerIp = groupIp;
                            group_.GroupingStarted(speaker);
                            group_.GroupingCompleted();
                            _speakers.Add(group_);
                            if (!this.ViewedSpeakers.Contains(group_))
                            {
                                _viewedSpeakers.Add(group_);
                            }
                        }
                        var spk = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as GroupedSpeakerViewModel;
                        if (AllSpeakers.Count >= 1 && spk != null)
                        {
                            this.SelectedSpeaker = spk;
                        }
                        this.UpdateSGVisibility();
                    }
                }
                else if (group == "S")
                {
                    var speaker = CreateNewSpeaker(communicator);
                    if (speaker != null)
                    {
                        speaker.MasterSpeakerIp = groupIp;
                        speaker.IsGrouped = true;
                        var spkCount = (XmlServiceHelper.GetIntValue(mainInfo.GroupSpkNum));

                        // A slave whose group exists joins it directly when its reported count
                        // equals the group's SpeakersCount. On a different count, the slave is
                        // listed on its own and EditSpeakersGroup resends the group setup
                        // including it. For a group of 3 and a slave reporting 4, the slave
                        // appears as a lone entry while the requests go out.
                        var group_ = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == groupIp) as GroupedSpeakerViewModel;
                        if (group_ != null)
                        {
                            if (spkCount != group_.SpeakersCount)
                            {
                                _speakers.Add(speaker);
                                if (!this.ViewedSpeakers.Contains(speaker))
                                {
                                    _viewedSpeakers.Add(speaker);
                                }
                                EditSpeakersGroup(group_, speaker);
                            }
                            else
                            {
                                group_.AddSlaveSpeaker(speaker);
                            }
                        }
                        else
                        {
                            // No group yet. If the master is already a top-level entry, a group is
                            // built around it, the slave is added, and the group replaces the
                            // master in every list. Otherwise a group holding only the slave waits
                            // for the master, which the "M" branch later finds by MasterSpeakerIp.
                            var masterSpk = _speakers.FirstOrDefault(obj => obj.SpeakerIp == groupIp);
                            if (masterSpk != null)
                            {
                                group_ = new GroupedSpeakerViewModel(this);
                                group_.ObjectDropCommand = this.SpeakerDropCommand;
                                group_.SpeakersCount = spkCount;
                                group_.MasterSpeakerIp = groupIp;
                                group_.GroupingStarted(masterSpk);
                                group_.GroupingCompleted();
                                group_.AddSlaveSpeaker(speaker);

                                _speakers.Remove(masterSpk);

                                if (_viewedSpeakers.Contains(masterSpk))
                                {
                                    _viewedSpeakers.Remove(masterSpk);
                                    OnPropertyChanged("IsMoreVisible");
                                }
                                if (_extraSpeakers.Contains(masterSpk))
                                {
                                    _extraSpeakers.Remove(masterSpk);
                                    OnPropertyChanged("IsMoreVisible");
                                }
                                _speakers.Add(group_);

                                if (!this.ViewedSpeakers.Contains(group_))
                                {
                                    _viewedSpeakers.Add(group_);
                                }
                            }
                            else
                            {
                                group_ = new GroupedSpeakerViewModel(this);
                                group_.ObjectDropCommand = this.SpeakerDropCommand;
                                group_.SpeakersCount = spkCount;
                                group_.MasterSpeakerIp = groupIp;
                                group_.AddSlaveSpeaker(speaker);
                                _speakers.Add(group_);
                                if (!this.ViewedSpeakers.Contains(group_))
                                {
                                    _viewedSpeakers.Add(group_);
                                }
                            }
                        }

                        var spk = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as GroupedSpeakerViewModel;
                        if (AllSpeakers.Count >= 1 && spk != null)
                        {
                            this.SelectedSpeaker = spk;
                        }
                        this.UpdateSGVisibility();
                    }
                }
            };
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        private void CreateHub(ISpeakerCommunicator communicator)
        {
            Action wpfAction = (() =>
            {
                var ret = _hubs.FirstOrDefault(o => o.SpeakerIp == communicator.Ip);
                if (ret != null) return;

                IDevice hc = new HubDeviceViewModel(communicator);
                _hubs.Add(hc);

            });
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Resends the group setup with one more speaker. Every current member except the master
        /// (filtered by IP), plus the new one, goes into data as (IP, MAC, name), and numSpeakers
        /// adds one for the master: slaves A and B plus new speaker C give data [A, B, C] and
        /// numSpeakers 4. The master receives SpkInGroup and SetMultispkGroup. Each member then
        /// gets its sub request, HtsDevice members through the master's communicator. Without a
        /// BaseSpeakerViewModel master, nothing is sent.
        /// </summary>
        private static void EditSpeakersGroup(GroupedSpeakerViewModel groupSpeaker, IDevice speakerViewModel)
        {
            var master = groupSpeaker.Master as BaseSpeakerViewModel;
            if (master == null)
            {
                return;
            }

            // Collect all other speakers data
            var data = new List<Tuple<string, string, string>>();

            List<IDevice> spks = groupSpeaker.Speakers.Where(o => o.SpeakerIp != master.SpeakerIp).ToList();
            spks.Add(speakerViewModel);
            foreach (var spk in spks)
            {
                data.Add(new Tuple<string, string, string>(spk.SpeakerIp, spk.SpeakerMAC, spk.SpeakerName));
            }

            var numSpeakers = data.Count() + 1;
            master.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup(), ActionPriority.Normal);
            master.Communicator.RequestsQueueManager.EnqueueRequest(
                RequestsFactoryUic.SetMultispkGroup(numSpeakers, master.SpeakerMAC, master.SpeakerName, data, master.ConnectionSource.SelectedSource), ActionPriority.Normal);
            foreach (var spk in spks)
            {
                if (spk is HtsDevice)
                {
                    master.Communicator.RequestsQueueManager.EnqueueRequest(
               RequestsFactoryUic.SetHtsMultispkGroup(numSpeakers, master.SpeakerIp, master.SpeakerMAC, master.SpeakerName, spk.SpeakerMAC, spk.SpeakerName), ActionPriority.Normal);
                }
                else
                {
                    spk.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMultispkGroupSub(numSpeakers, master.SpeakerIp, master.SpeakerMAC, master.SpeakerName, spk.SpeakerName, master.ConnectionSource.SelectedSource),
                    ActionPriority.Normal);
                }

            }

        }

        /// <summary>
        /// The factory may return null, which the callers check. A speaker without a current
        /// service gets its MyPc service made current and activated. Every created speaker joins
        /// AllSpeakers and gets the drop command; placing it in _speakers is left to the caller.
        /// </summary>
        private IDevice CreateNewSpeaker(ISpeakerCommunicator communicator)
        {
            IDevice speaker = SpeakersFactory.CreateSpeaker(communicator);
            if (speaker != null)
            {
                if (speaker is BaseSpeakerViewModel && (speaker as BaseSpeakerViewModel).Sources.CurrentService == null)
                {
                    var myPcSrv = (speaker as BaseSpeakerViewModel).Sources.MyPcService;
                    if (myPcSrv != null)
                    {
                        (speaker as BaseSpeakerViewModel).Sources.CurrentService = myPcSrv;
                        (speaker as BaseSpeakerViewModel).Sources.CurrentService.ActivateCommand.Execute(null);
                    }
                }

                AllSpeakers.Add(speaker);
                speaker.ObjectDropCommand = this.SpeakerDropCommand;
            }
            return speaker;
        }

        /// <summary>
        /// Clears everything on the UI thread: alarms first, then each communicator in AllSpeakers
        /// is disposed, then all five collections are emptied and the empty handle is set.
        /// </summary>
        public void RemoveAllDevices()
        {
            Action wpfAction = () =>
                {
                    _alarmViewModel.DeleteAllSpeakers();

                    foreach (IDevice dev in _allSpeakers)
                    {
                        if (dev.Communicator != null)
                        {
                            dev.Communicator.Dispose();
                        }
                    }

                    _speakers.Clear();
                    _extraSpeakers.Clear();
                    _hubs.Clear();
                    _viewedSpeakers.Clear();
                    _allSpeakers.Clear();

                    this.SpeakersListIsEmptyHandle.Set();
                    OnPropertyChanged("IsMoreVisible");
                };
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Removes a lost device on the UI thread. A "WAM250-1" device is also looked up in Hubs by
        /// IP. The speaker is then found in AllSpeakers by MAC; with no match, nothing else
        /// happens. Its nine reply handlers are detached and it is disposed before it leaves every
        /// group and surround, AlarmViewModel and all lists.
        /// </summary>
        public void UnDiscovered(DeviceInfo coreDevice)
        {
            Action wpfAction = delegate()
                {
                    this._timer.Start();
                    if (coreDevice.ModelName.Equals("WAM250-1"))
                    {
                        var hub = _hubs.FirstOrDefault(o => o.SpeakerIp == coreDevice.IP);
                        if (hub != null)
                        {
                            _hubs.Remove(hub);
                        }
                    }

                    // Speakers are matched by MAC, while the hub lookup above uses IP.
                    var spk = _allSpeakers.FirstOrDefault(d => d.MAC == coreDevice.MAC);
                    if (spk == null) return;
                    if (spk.Communicator != null)
                    {
                        spk.Communicator.SpeakerResponseEventProvider.OnMultichGroup -= OnMultichGroup;
                        spk.Communicator.SpeakerResponseEventProvider.OnMultispkGroupStartEvent -= OnMultispkGroupStartEvent;
                        spk.Communicator.SpeakerResponseEventProvider.OnMultispkGroup -= OnMultispkGroup;
                        spk.Communicator.SpeakerResponseEventProvider.OnAvSourceAll -= OnAvSourceAll;
                        spk.Communicator.SpeakerResponseEventProvider.OnAvSourceAddedEvent -= OnAvSourceAdded;
                        spk.Communicator.SpeakerResponseEventProvider.OnAvSourceDeletedEvent -= OnAvSourceDeleted;
                        spk.Communicator.SpeakerResponseEventProvider.OnHtsMainInfo -= OnHtsMainInfo;
                        spk.Communicator.SpeakerResponseEventProvider.OnHtsMultispkGroup -= OnHtsMultispkGroup;
                        spk.Communicator.SpeakerResponseEventProvider.OnLastMusicEventResponse -= OnLastMusicEventResponse;
                    }
                    spk.Dispose();

                    var groups = _speakers.Where(s => s is IGroup).Cast<IGroup>().ToList();
                    // Membership is tested for a GroupedSpeakerViewModel, as a member or as the
                    // master; a SurroundViewModel is asked to remove the device without a
                    // membership test.
                    foreach (var group in groups)
                    {
                        var g = group as GroupedSpeakerViewModel;
                        if (g != null)
                        {
                            if (g.Speakers.Contains(spk) || g.Master == spk)
                            {
                                if (spk != null)
                                {
                                    g.RemoveSpeaker(spk);
                                }
                            }
                        }

                        var surround = group as SurroundViewModel;

                        if (surround != null)
                        {
                            surround.RemoveSpeaker(spk);
                        }
                    }

                    _alarmViewModel.RemoveSpeaker(spk.SpeakerIp);
                    _speakers.Remove(spk);
                    if (_viewedSpeakers.Contains(spk))
                    {
                        _viewedSpeakers.Remove(spk);
                    }
                    if (_extraSpeakers.Contains(spk))
                    {
                        _extraSpeakers.Remove(spk);
                        OnPropertyChanged("IsMoreVisible");
                    }
                    _allSpeakers.Remove(spk);
                    // When no top-level entries remain, the empty handle is set, which releases
                    // anything waiting for an empty list.
                    if (_speakers != null && _speakers.Count == 0)
                    {
                        this.SpeakersListIsEmptyHandle.Set();
                    }
                    OnPropertyChanged("CurrentSpeaker");
                };
            DispatcherWrapper.STASyncInvoke(wpfAction);

        }

        /// <summary>
        /// Handles the list of AV sources a speaker reports. Each avsource whose IP is not already
        /// top-level and whose avdevicetype is "bdhts" becomes an HtsDevice in _speakers, not in
        /// AllSpeakers or the visible list, and the reporting speaker is asked for its main info.
        /// Null replies and replies that are not "ok" are ignored.
        /// </summary>
        void OnAvSourceAll(XElement parameter)
        {
            Action wpfAction = () =>
            {
                if (parameter == null)
                {
                    return;
                }
                if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") != "ok")
                {
                    return;
                }
                var sources = parameter.Descendants("avsource");
                foreach (var source in sources.ToList())
                {

                    var sourceIp = XmlServiceHelper.GetElementValue(source, "avdeviceip");
                    var htsSrcExists = _speakers.FirstOrDefault(o => o.SpeakerIp == sourceIp);
                    if (htsSrcExists != null)
                        continue;

                    var devicetype = XmlServiceHelper.GetElementValue(source, "avdevicetype");

                    if (devicetype != "bdhts")
                    {
                        continue;
                    }

                    var macaddr = XmlServiceHelper.GetElementValue(source, "avdevicemacaddr");
                    var name = XmlServiceHelper.GetElementValue(source, "avdevicename");

                    IDevice htsDevice = new HtsDevice(macaddr, sourceIp, name);

                    var spk = _speakers.FirstOrDefault(o => o.SpeakerIp == htsDevice.SpeakerIp);
                    if (spk == null)
                    {
                        if (!_speakers.Contains(htsDevice))
                        {
                            _speakers.Add(htsDevice);
                        }
                        //makes HTS be reacheable
                        GetHtsMainInfo(macaddr, XmlServiceHelper.GetElementValue(parameter, "speakerip"));
                    }
                }
            };

            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Single-source form of OnAvSourceAll. It also calls InvalidateRequerySuggested, since
        /// CanExecuteShowGroupViewCommand becomes true as soon as any HtsDevice is listed.
        /// </summary>
        void OnAvSourceAdded(XElement parameter)
        {
            Action wpfAction = () =>
            {
                if (parameter == null)
                {
                    return;
                }
                if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") != "ok")
                {
                    return;
                }

                var sourceIp = XmlServiceHelper.GetElementValue(parameter, "avdeviceip");
                var htsSrcExists = _speakers.FirstOrDefault(o => o.SpeakerIp == sourceIp);
                if (htsSrcExists != null)
                    return;

                var devicetype = XmlServiceHelper.GetElementValue(parameter, "avdevicetype");

                if (devicetype != "bdhts")
                {
                    return;
                }

                var macaddr = XmlServiceHelper.GetElementValue(parameter, "avdevicemacaddr");
                var name = XmlServiceHelper.GetElementValue(parameter, "avdevicename");

                IDevice htsDevice = new HtsDevice(macaddr, sourceIp, name);

                var spk = _speakers.FirstOrDefault(o => o.SpeakerIp == htsDevice.SpeakerIp);
                if (spk == null)
                {
                    if (!_speakers.Contains(htsDevice))
                    {
                        _speakers.Add(htsDevice);
                    }
                    CommandManager.InvalidateRequerySuggested();
                    //makes HTS be reacheable
                    GetHtsMainInfo(macaddr, XmlServiceHelper.GetElementValue(parameter, "speakerip"));
                }
            };

            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Removes the first top-level entry whose SpeakerIp equals avdeviceip, whatever its type,
        /// from every list including AllSpeakers, then lets commands requery.
        /// </summary>
        void OnAvSourceDeleted(XElement parameter)
        {
            Action wpfAction = () =>
            {
                if (parameter == null)
                {
                    return;
                }
                if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") != "ok")
                {
                    return;
                }

                var deviceToRemoveIp = XmlServiceHelper.GetElementValue(parameter, "avdeviceip");
                var spk = _speakers.FirstOrDefault(o => o.SpeakerIp == deviceToRemoveIp);
                if (spk != null)
                {
                    _speakers.Remove(spk);
                    if (_viewedSpeakers.Contains(spk))
                    {
                        _viewedSpeakers.Remove(spk);
                    }
                    if (_extraSpeakers.Contains(spk))
                    {
                        _extraSpeakers.Remove(spk);
                        OnPropertyChanged("IsMoreVisible");
                    }
                    _allSpeakers.Remove(spk);
                    CommandManager.InvalidateRequerySuggested();
                }
            };

            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        /// <summary>
        /// Finds the HtsDevice by htsmacaddr. With group type "S", it records the group master's IP
        /// and MAC. If a top-level GroupedSpeakerViewModel has that MAC as its SpeakerMAC, the
        /// HtsDevice leaves the top-level, viewed and extra lists and becomes its slave; otherwise
        /// it stays top-level with the master fields set.
        /// </summary>
        void OnHtsMainInfo(XElement e)
        {
            Action wpfAction = () =>
                {
                    if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") == "ok")
                    {
                        var htsMac = XmlServiceHelper.GetElementValue(e, "htsmacaddr");
                        var htsDevice = _speakers.FirstOrDefault(o => o.SpeakerMAC == htsMac);

                        if (htsDevice != null)
                        {
                            var grouptype = XmlServiceHelper.GetElementValue(e, "grouptype");
                            if (grouptype == "S")
                            {
                                htsDevice.MasterSpeakerIp = XmlServiceHelper.GetElementValue(e, "groupmainip");
                                htsDevice.MasterSpeakerMac = XmlServiceHelper.GetElementValue(e, "groupmainmacaddr");

                                var group = (_speakers.FirstOrDefault(d => d.SpeakerMAC == htsDevice.MasterSpeakerMac))
                                    as GroupedSpeakerViewModel;
                                if (group != null)
                                {
                                    _speakers.Remove(htsDevice);

                                    if (_viewedSpeakers.Contains(htsDevice))
                                    {
                                        _viewedSpeakers.Remove(htsDevice);
                                    }

                                    if (_extraSpeakers.Contains(htsDevice))
                                    {
                                        _extraSpeakers.Remove(htsDevice);
                                        OnPropertyChanged("IsMoreVisible");
                                    }
                                    group.AddSlaveSpeaker(htsDevice);
                                }
                            }
                        }
                    }
                };
            DispatcherWrapper.STASyncInvoke(wpfAction);
        }

        void OnHtsMultispkGroup(XElement e)
        {
            // The reply carries HtsMainInfo's fields: the home theatre (in _speakers) joins the group it names.
            OnHtsMainInfo(e);
        }

        void GetHtsMainInfo(string htsmacaddr, string speakerIp)
        {
            // Only the speaker the home theatre is connected to (the AvSource reply's) knows it.
            var device = _allSpeakers.FirstOrDefault(o => o.Communicator != null && o.Communicator.Ip == speakerIp);
            if (device == null)
            {
                return;
            }
            if (device.Communicator == null)
            {
                return;
            }
            device.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetHtsMainInfo(htsmacaddr), ActionPriority.Normal);
        }

        #region Selected Item Of Dropdown In Speaker List

        /// <summary>
        /// Setting an index picks the ExtraSpeakers entry at that position through
        /// SelectedItemFromDropDown, unless a drop has just happened, in which case only _isDropped
        /// is cleared. With ExtraSpeakers [D, A], index 1 selects A.
        /// </summary>
        public int SelectedIndexDropDown
        {
            get

            { return _selectedIndexInDropDown; }
            set
            {
                _selectedIndexInDropDown = value;

                if (_isDropped == false)
                {
                    SelectedItemFromDropDown = ExtraSpeakers.ElementAt(value);
                }
                else
                {
                    _isDropped = false;
                }
                OnPropertyChanged("SelectedIndexDropDown");
            }

        }
        #endregion

        #endregion Methods

        #region ICommand Properties ...
        public ICommand CoreRestartCommand
        {
            get { return this._syncCore.RestartCommand; }
        }

        /// <summary>
        /// Takes the device passed in or falls back to CurrentSpeaker, in both execute and
        /// can-execute, so the command is enabled only when one of them exists.
        /// </summary>
        public ICommand DeviceIDCommand
        {
            get
            {
                return _deviceIDCommand ??
                                       (_deviceIDCommand = new RelayCommand((e =>
                                           DeviceIDExecute(e as IDevice ?? CurrentSpeaker)), (p => (p as IDevice ?? CurrentSpeaker) != null)));
            }
        }
        /// <summary>
        /// Created lazily and handed to each speaker and group, so one command instance serves
        /// every entry.
        /// </summary>
        public ICommand ShowGroupViewCommand
        {
            get
            {
                return _speakerGroupCommand ??
                       (_speakerGroupCommand =
                        new RelayCommand((ExecuteShowGroupViewCommand), (CanExecuteShowGroupViewCommand)));
            }
        }
        /// <summary>
        /// Enabled when more than one top-level entry is a BaseSpeakerViewModel that is neither a
        /// SoundBarViewModel nor a LinkMateViewModel.
        /// </summary>
        public ICommand SetSurroundCommand
        {
            get
            {
                return _setSurroundCommand ??
                       (_setSurroundCommand =
                        new RelayCommand((p => ExecuteSetSurroundCommandCommand(p)), (e => _speakers.Where(s =>
                            s is BaseSpeakerViewModel && (!(s is SoundBarViewModel) && !(s is LinkMateViewModel))).Count() > 1)));
            }
        }


        /// <summary>
        /// Given to every created speaker, group and surround as its ObjectDropCommand; it reorders
        /// Speakers through OnSpeakerDrop.
        /// </summary>
        public ICommand SpeakerDropCommand
        {
            get
            {
                return _speakerDropCommand ??
                       (_speakerDropCommand =
                        new RelayCommand((p => OnSpeakerDrop(p))));
            }
        }
        public ICommand ShowMorePopupCommand
        {
            get
            {
                return _showMorePopupCommand ??
                       (_showMorePopupCommand =
                        new RelayCommand((p => OnShowMorePopup(p))));
            }
        }


        public ICommand SpeakerListViewDropCommand
        {
            get
            {
                return _speakerListViewDropCommand ??
                       (_speakerListViewDropCommand = new RelayCommand((ExecuteSpeakerListViewDrop),
                                                                       (e => e != null)));
            }
        }

        /// <summary>
        /// Moves an item from the popup into the visible list through ObjectDropExecute.
        /// </summary>
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ??
                       (_objectDropCommand = new RelayCommand((e => ObjectDropExecute(e))));
            }
        }

        /// <summary>
        /// Opens the popup when any top-level entry exists and closes it otherwise. The field is
        /// written directly and both properties are raised, so ExtraSpeakers is rebound on opening.
        /// </summary>
        private void OnShowMorePopup(object p)
        {
            if (_speakers.Count > 0)
            {
                _isShowMorePopupOpened = true;
            }
            else
            {
                _isShowMorePopupOpened = false;
            }

            OnPropertyChanged("ExtraSpeakers");
            OnPropertyChanged("IsShowMorePopupOpened");
        }
        /// <summary>
        /// Execute when speaker list view is droped
        /// </summary>
        /// <param name="parameter">Parameter from UI</param>
        private void ExecuteSpeakerListViewDrop(object parameter)
        {
            // Reorders ViewedSpeakers by drag. The dragged entry is the ListView's selected item,
            // and the target is the ListViewItem under the drop point, found by walking up from
            // the event's source. Their positions in the ListView index ViewedSpeakers: with [A,
            // B, C], dropping A on C moves index 0 to 2, giving [B, C, A]. Any missing piece ends
            // the method silently.
            ParameterWrapper paramWrap = parameter as ParameterWrapper;
            if (paramWrap == null) return;
            ListView sender = paramWrap.Sender as ListView;
            DragEventArgs e = paramWrap.E as DragEventArgs;
            if (e == null || sender == null) return;
            object source = sender.SelectedItem;
            if (source == null) return;
            ListViewItem targetItem = FindAncsestor<ListViewItem>((DependencyObject)e.OriginalSource);

            if (targetItem == null) return;

            ViewedSpeakers.Move(sender.Items.IndexOf(sender.SelectedItem),
                                sender.Items.IndexOf(targetItem.Content));
            OnPropertyChanged("Speakers");
        }

        /// <summary>
        /// Returns the element itself when it is a T, otherwise the nearest T among its visual
        /// parents, or null once the root is passed.
        /// </summary>
        private static T FindAncsestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary>
        /// Executed when Device ID is clicked in the speaker list: the hovered speaker's, else the current one's
        /// </summary>
        private void DeviceIDExecute(IDevice speaker)
        {
            // Shows the device's MAC in an Ok popup; a null MAC shows nothing.
            if (speaker.SpeakerMAC != null)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Menu_Settings_Support_DeviceID,
                    speaker.SpeakerMAC), EPopUpActions.Ok);
            }
        }

        /// <summary>
        /// Checks whether ShowGroup command can be executed
        /// </summary>
        /// <param name="parameter">parameter check condition can be this</param>
        /// <returns>can execute this command</returns>
        private bool CanExecuteShowGroupViewCommand(object parameter)
        {
            // True with more than one top-level BaseSpeakerViewModel or with any HtsDevice, so a
            // single speaker plus one HtsDevice still enables the command.
            if (_speakers.Count(o => o is BaseSpeakerViewModel) > 1)
            {
                return true;
            }

            if (_speakers.Any(o => o is HtsDevice))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputes the group and surround options for top-level BaseSpeakerViewModel entries
        /// whose IsMaster is not 1. Playable entries exclude LinkMateViewModel, and active entries
        /// also exclude SoundBarViewModel; group needs two playable entries and surround needs two
        /// active ones. Two plain speakers, one sound bar and one LinkMate give playable 3 and
        /// active 2, so both options show. One speaker and one sound bar give playable 2 and active
        /// 1, so only group shows.
        /// </summary>
        public void UpdateSGVisibility()
        {
            int activeSpeakersCount = 0;
            int playableSpeakers = 0;

            ObservableCollection<IDevice> speakers = new ObservableCollection<IDevice>();

            speakers = _speakers;

            foreach (var spk in speakers)
            {
                if (spk is BaseSpeakerViewModel && (spk as BaseSpeakerViewModel).IsMaster != 1)
                {
                    var isSoundBarSpeaker = spk is SoundBarViewModel;
                    var isLinkMateSpk = spk is LinkMateViewModel;
                    if (!isLinkMateSpk)
                        playableSpeakers++;
                    if (!isSoundBarSpeaker && !isLinkMateSpk)
                        activeSpeakersCount++;
                    (spk as BaseSpeakerViewModel).IsSurroundStatus = false;
                }
            }

            foreach (var spk in speakers)
            {
                if (spk is BaseSpeakerViewModel && (spk as BaseSpeakerViewModel).IsMaster != 1)
                {
                    var isLinkMate = spk is LinkMateViewModel;
                    if (isLinkMate)
                        (spk as BaseSpeakerViewModel).IsSurroundVisible = false;
                    if (playableSpeakers < 2)
                        (spk as BaseSpeakerViewModel).IsGroupVisible = false;
                    else
                        (spk as BaseSpeakerViewModel).IsGroupVisible = true;
                    if (activeSpeakersCount < 2)
                        (spk as BaseSpeakerViewModel).IsSurroundVisible = false;
                    else
                        (spk as BaseSpeakerViewModel).IsSurroundVisible = true;
                }
            }
        }

        /// <summary>
        /// Executed when "editgroup" or "group" is clicked from "right click" action
        /// </summary>
        /// <param name="parameter">device</param>
        public void ExecuteShowGroupViewCommand(object parameter)
        {
            // Chooses by the speaker's state. A surround master (IsMaster 1, not grouped, while a
            // surround view model exists) opens that surround's edit. A grouped speaker opens its
            // group's edit. Anything else is asked which group it is in, and SpeakerGroupView is
            // shown modally over Speakers. Errors are logged, not rethrown.
            var speaker = parameter as IDevice;
            if (speaker == null)
            {
                return;
            }

            if (surroundViewModel != null && speaker is BaseSpeakerViewModel && (speaker as BaseSpeakerViewModel).IsMaster == 1 && !(speaker as BaseSpeakerViewModel).IsGrouped)
            {
                SurroundViewModel surroundMaster = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as SurroundViewModel;
                if (surroundMaster != null)
                {
                    if (surroundMaster.EditCommand.CanExecute(null))
                    {
                        surroundMaster.EditCommand.Execute(null);
                    }
                }
                return;
            }
            try
            {
                if (speaker is BaseSpeakerViewModel && (speaker as BaseSpeakerViewModel).IsGrouped)
                {
                    GroupedSpeakerViewModel group =
                   _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as
                   GroupedSpeakerViewModel;
                    if (group != null)
                    {
                        group.ExecuteEditGroupCommand(speaker);
                    }
                }
                else
                {
                    speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup(), ActionPriority.Normal);
                    var data = new SpeakersGroupingViewModel(speaker, _speakers);
                    var view = new SpeakerGroupView();
                    view.DataContext = data;
                    view.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger.Error(ex);
            }
        }

        /// <summary>
        /// Executed when "Set Surround" clicked from right click menu
        /// </summary>
        /// <param name="parameter">Selected speaker from "right click" action</param>
        public void ExecuteSetSurroundCommandCommand(object parameter)
        {
            // Acts as a toggle. A surround master's surround is ungrouped, and a grouped speaker
            // loses its grouped flag while its group is ungrouped. Any other speaker opens
            // SurroundWindow modally with a new SurroundViewModel built around it, which replaces
            // surroundViewModel. Before the window opens, every top-level entry with a
            // communicator is asked for its channel volumes.
            var speaker = parameter as IDevice;

            if (speaker == null)
            {
                return;
            }

            if (surroundViewModel != null && speaker is BaseSpeakerViewModel && (speaker as BaseSpeakerViewModel).IsMaster == 1 && !(speaker as BaseSpeakerViewModel).IsGrouped)
            {
                SurroundViewModel surroundMaster = _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as SurroundViewModel;
                if ((surroundMaster != null) && surroundMaster != null && surroundMaster.UnGroupCommand.CanExecute(null))
                {
                    surroundMaster.UnGroupCommand.Execute(null);
                }
                return;
            }
            else if (speaker is BaseSpeakerViewModel && (speaker as BaseSpeakerViewModel).IsGrouped)
            {
                GroupedSpeakerViewModel group =
                    _speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == speaker.SpeakerIp) as
                        GroupedSpeakerViewModel;
                (speaker as BaseSpeakerViewModel).IsGrouped = false;
                if ((group != null) && group.UnGroupCommand.CanExecute(null))
                {
                    group.UnGroupCommand.Execute(null);
                }
                return;
            }
            try
            {
                surroundViewModel = new SurroundViewModel(this, parameter as IDevice) { ObjectDropCommand = null };
                foreach (var spk in _speakers)
                {
                    if (spk != null && spk.Communicator != null)
                    {
                        spk.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetChVolMultich(), ActionPriority.Normal);
                    }
                }

                var surroundWindow = new SurroundWindow();
                surroundWindow.DataContext = surroundViewModel;
                surroundWindow.ActionDone = surroundViewModel.OnDone;
                if (surroundWindow != null)
                {
                    surroundWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger.Error(ex);
            }
        }

        /// <summary>
        /// Drag and drop speakers for changing priority implementstion
        /// </summary>
        /// <param name="parameter">An array of speakers which being used in speaker drag and drop</param>
        private void OnSpeakerDrop(object parameter)
        {
            // Expects two devices and moves the entry at the second one's position to the first
            // one's position. With Speakers [A, B, C] and {A, C}, Move(2, 0) gives [C, A, B]. Any
            // other parameter is ignored.
            IDevice[] objArray = parameter as IDevice[];
            if (objArray != null && objArray.Length == 2)
            {
                Speakers.Move(Speakers.IndexOf(objArray[1]), Speakers.IndexOf(objArray[0]));
            }
        }

        /// <summary>
        /// Executed when speaker is moved from popup to visible list
        /// </summary>
        /// <param name="e">an array contains dragged items</param>
        private void ObjectDropExecute(object e)
        {
            // values[0] is the target index and values[1] is the device from the popup. A device
            // already viewed is not inserted again but still leaves ExtraSpeakers. Setting
            // _isDropped turns the next SelectedIndexDropDown assignment into a flag reset instead
            // of a pick.
            object[] values = (object[])e;
            object index = values[0];
            _isDropped = true;
            IDevice item = values[1] as IDevice;
            Action wpfAction = (() =>
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            // Convert.ToInt32 accepts the index as a boxed int or a numeric
                            // string; -1 becomes 0, so a drop outside any slot inserts at the
                            // front.
                            var ndx = Convert.ToInt32(index);
                            if (ndx == -1)
                            {
                                ndx = 0;
                            }
                            if (!ViewedSpeakers.Contains(item))
                            {
                                ViewedSpeakers.Insert(ndx, item);
                            }
                            _extraSpeakers.Remove(item);
                        }));
                });

            DispatcherWrapper.STASyncInvoke(wpfAction);
            OnPropertyChanged("IsShowMorePopupOpened");
            OnPropertyChanged("SelectedIndexDropDown");
            OnPropertyChanged("Speakers");
            OnPropertyChanged("ExtraSpeakers");
            OnPropertyChanged("SelectedSpeaker");
        }
        #endregion

        #region Views
        /// <summary>
        /// Fits the visible list to count slots; nothing happens when count is 0 or below or the
        /// visible list is empty. With too many entries, entries from the end move to ExtraSpeakers
        /// until count remain, though HtsDevice entries stay: viewed [A, B, C, D, E] with count 3
        /// moves E, then D, leaving [A, B, C]. The more button follows whether Speakers outnumbers
        /// the viewed list.
        /// </summary>
        public void UpdateSpeakerList(int count)
        {
            if (_viewedSpeakers != null && _viewedSpeakers.Count > 0 && (count > 0))
            {
                if (_viewedSpeakers.Count > count)
                {
                    var limit = _viewedSpeakers.Count;
                    for (int ret = limit - 1; ret >= count; ret--) // Move delta speaker to more speakers from viewed list
                    {
                        if (_viewedSpeakers[ret] is HtsDevice)
                        {
                            continue;
                        }
                        if (!_extraSpeakers.Contains(_viewedSpeakers[ret]))
                        {
                            _extraSpeakers.Add(_viewedSpeakers[ret]);
                        }
                        _viewedSpeakers.RemoveAt(ret);
                    }
                    IsMoreVisible = System.Windows.Visibility.Visible;
                    OnPropertyChanged("ViewedSpeakers");
                }
                else if ((_viewedSpeakers.Count < count) && (_speakers.Count >= count))
                {
                    // Entries of _speakers at positions from the current viewed count up to count
                    // - 1 are added, skipping HtsDevice. With 2 viewed, count 4 and 6 entries,
                    // positions 2 and 3 are added, and the more button shows since 6 > 4.
                    if (_speakers.Count > _viewedSpeakers.Count)
                    {
                        var totalViewed = _viewedSpeakers.Count;
                        for (int ret = totalViewed; ret < count; ret++)
                        {
                            if (_speakers.Count <= _viewedSpeakers.Count)
                            {
                                break;
                            }

                            if (_speakers[ret] is HtsDevice)
                            {
                                continue;
                            }
                            if (!_viewedSpeakers.Contains(_speakers[ret]))
                            {
                                _viewedSpeakers.Add(_speakers[ret]);
                            }
                            if (_extraSpeakers.Contains(_speakers[ret]))
                            {
                                _extraSpeakers.Remove(_speakers[ret]);
                            }
                        }
                        OnPropertyChanged("IsMoreVisible");
                        OnPropertyChanged("ViewedSpeakers");

                        if (_speakers.Count > _viewedSpeakers.Count)
                        {
                            IsMoreVisible = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            IsMoreVisible = System.Windows.Visibility.Hidden;
                        }
                    }
                }
                else if ((_viewedSpeakers.Count < count) && (_speakers.Count < count))
                {
                    // With fewer entries than slots, every non-HtsDevice entry not yet viewed is
                    // added and the more button is hidden.
                    if (_speakers.Count > _viewedSpeakers.Count)
                    {
                        for (int ret = 0; ret < _speakers.Count; ret++)
                        {
                            if (_speakers.Count <= _viewedSpeakers.Count)
                            {
                                break;
                            }

                            if (_speakers[ret] is HtsDevice)
                            {
                                continue;
                            }
                            if (!_viewedSpeakers.Contains(_speakers[ret]))
                            {
                                _viewedSpeakers.Add(_speakers[ret]);
                            }
                        }
                        IsMoreVisible = System.Windows.Visibility.Hidden;
                    }
                }
                else if (_viewedSpeakers.Count == count)
                {
                    if (_speakers.Count > _viewedSpeakers.Count)
                    {
                        IsMoreVisible = System.Windows.Visibility.Visible;
                    }
                    else if (_speakers.Count == _viewedSpeakers.Count)
                    {
                        IsMoreVisible = System.Windows.Visibility.Hidden;
                    }
                }
                // With at most two top-level entries, the group and surround options are
                // recounted.
                if (_speakers.Count <= 2)
                {
                    this.UpdateSGVisibility();
                }
            }

        }
        #endregion

        /// <summary>
        /// Reads CurrentSpeaker, so that getter's side effects run; returns false when the current
        /// speaker is not a BaseSpeakerViewModel.
        /// </summary>
        public bool IsAmazonTuneInOnlyTest
        {
            get
            {
                var spk = CurrentSpeaker as BaseSpeakerViewModel;
                return spk != null && spk.IsAmazonTuneInOnlyTest;
            }
        }


        /// <summary>
        /// Each command instance is created on the first read of its property and reused
        /// afterwards.
        /// </summary>
        private ICommand _deviceIDCommand;
        private ICommand _speakerGroupCommand;
        private ICommand _setSurroundCommand;
        private ICommand _speakerDropCommand;
        private ICommand _showMorePopupCommand;

        private ICommand _speakerListViewDropCommand;
        private ICommand _objectDropCommand;
    }     // class - SpeakerListViewModel
}
