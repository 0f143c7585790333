/*
 * Presents a group of speakers as one entry in the speaker list: a master device plus member
 * devices, whose joined names and volume model are pushed onto the master for display. A new group
 * starts busy with a once-a-second timer and a stopwatch that mark the master lost after 30
 * seconds, unless GroupingStarted installs a master first; GroupingCompleted then listens for the
 * master's ungroup responses. AddSlaveSpeaker and RemoveSpeaker change membership and wire each
 * member's ungroup and rename events. Ungroup replies arrive as XML and are handled through the
 * dispatcher wrapper, returning members to the speaker list and replacing the group with its
 * master when the master leaves. SyncMute and SyncVolume mirror mute and volume across
 * SyncSpeaker, scaling volume between speakers with different maximum levels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices.HTSDevice;
using WirelessAudio.Devices.Views;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Logging;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Properties;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices
{
    public class GroupedSpeakerViewModel : ViewModelBase, IGroup
    {
        /// <summary>
        /// Fires every second on a thread-pool thread, since no synchronizing object is set;
        /// TimerElapsed compares the stopwatch against the 30-second lost-master limit.
        /// </summary>
        private System.Timers.Timer _timer;
        private Stopwatch _stopwatch;
        private readonly SpeakerListViewModel _speakerListViewModel;
        /// <summary>
        /// Set only by the ungroup-all command; while it is true, OnUngroupResponse leaves IsBusy
        /// set and does not move the selection onto each speaker that reports back.
        /// </summary>
        private bool _unGroupAll;
        private TimeSpan _masterLosttimeoutSeconds = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Guards against repeated calls: a second GroupingStarted swaps out the old master, and a
        /// second GroupingCompleted returns before subscribing again.
        /// </summary>
        private bool _isGroupingStarted;
        private bool _isGroupingCompleted;

        public event Action OnMasterDiscover;
        private Visibility _showequilizer = Visibility.Collapsed;   
        public GroupedSpeakerViewModel(SpeakerListViewModel speakerListViewModel)
        {
            // Must run before the stopwatch and timer are used, because it is what creates them.
            CreateTimer();
            _unGroupAll = false;
            
            _stopwatch.Start();
            _timer.Enabled = true;
            IsBusy = true;
            GroupState = GroupState.IsBusy;
            _speakerListViewModel = speakerListViewModel;

        }

        private void CreateTimer()
        {
            _timer = new System.Timers.Timer(1000);
            _stopwatch = new Stopwatch();
            _timer.Elapsed += TimerElapsed;
        }

        public Visibility ShowEquilizer
        {
            get
            {
                return _showequilizer;
            }

            set
            {
                _showequilizer = value;
                OnPropertyChanged("ShowEquilizer");
            }
        }

        private List<ISpeakerCommunicator> _sync = new List<ISpeakerCommunicator>();

        public List<ISpeakerCommunicator> Sync
        {
            get
            {
                return _sync;
            }

            set
            {
                _sync = value;
                OnPropertyChanged("Sync");
            }
        }

        private List<IDevice> _syncSpeaker;
        public List<IDevice> SyncSpeaker
        {
            // Created empty on first read and never replaced, so SyncMute and SyncVolume only act
            // on devices that callers have added to this list.
            get { return _syncSpeaker ?? (_syncSpeaker = new List<IDevice>()); }
        }

        /// <summary>
        /// Maximum volume level of the speaker that owns the communicator passed to the latest
        /// SyncVolume call.
        /// </summary>
        private int _mainspkmaxvol;
        public bool _linkup = true;    // To link both volumes

        /// <summary>
        /// Sets Mute on each synced speaker and queues "on" or "off" from the value just stored. It
        /// returns true even when the list is empty and nothing is sent.
        /// </summary>
        public bool SyncMute(bool value)
        {
            foreach (var speaker in SyncSpeaker)
            {
                speaker.VolumeViewModel.Mute = value;

                speaker.VolumeViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMute(speaker.VolumeViewModel.Mute ? "on" : "off"), ActionPriority.Normal, true);

            }

            return true;
        }

        /// <summary>
        /// The speaker owning comm gets the volume unchanged, and every other synced speaker gets
        /// it rescaled to its own maximum level. Each speaker's view model is updated and a request
        /// is queued on its communicator.
        /// </summary>
        public bool SyncVolume(int volume, ISpeakerCommunicator comm)
        {
            // If several speakers share comm, the last one's maximum wins; if none do, the value
            // from the previous call (initially 0) is kept.
            foreach (var speaker in SyncSpeaker.Where(s => s.Communicator == comm))
                _mainspkmaxvol = speaker.VolumeViewModel.MaxVolumeLevel;

            foreach (var speaker in SyncSpeaker)
            {
                if (speaker.Communicator == comm)
                {
                    speaker.VolumeViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetVolume(volume), ActionPriority.Normal, true);
                }
                else
                {
                    // Example: volume 25 going to a speaker whose maximum is 30 gives 25 * 3 / 5 =
                    // 15, and to any other maximum gives 25 * 5 / 3 = 41. Integer division
                    // truncates, so 7 * 3 / 5 is 4.
                    int dest_vol = speaker.VolumeViewModel.MaxVolumeLevel == 30 ? volume * 3 / 5 : volume * 5 / 3;
                    // Speakers with the same maximum as the source speaker take the volume as is,
                    // so no scaling is applied.
                    if (_mainspkmaxvol == speaker.VolumeViewModel.MaxVolumeLevel)
                    { 
                        dest_vol = volume;
                    }

                    _linkup = false;
                    speaker.VolumeViewModel.Volume = dest_vol;
                    speaker.VolumeViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetVolume(dest_vol), ActionPriority.Normal, true);
                }
            }

            _linkup = true;

            return true;
        }

        /// <summary>
        /// Makes master the head of the group and stops the lost-master countdown. Members added
        /// before this call are copied into a fresh group volume model, and the joined name list is
        /// rebuilt.
        /// </summary>
        public void GroupingStarted(IDevice master)
        {
            
            IsBusy = true;
            GroupState = GroupState.IsBusy;
            if (_isGroupingStarted == true)
            {
                Logger.GetLogger.Debug("GroupingStarted() method: _isGroupingStarted == true");
                // On a repeated call the previous master is taken out first, so only one master
                // sits at the front of the list.
                _speakers.Remove(_master);
            }

            _master = master;

            // The master is kept at index 0 of _speakers, so it also counts in Count checks and
            // name joins.
            _speakers.Insert(0, _master);

            // Reset also stops the stopwatch, so TimerElapsed returns early from then on.
            if (_stopwatch.IsRunning)
            {
                _timer.Enabled = false;
                _stopwatch.Reset();
            }

            var speakerCore = _master as BaseSpeakerViewModel;
            if (speakerCore != null)
            {
                speakerCore.IsGrouped = true;
                // Written to the field directly, so the master's GroupSpeakersName briefly holds
                // only its own name until the setter call below rebuilds the full list.
                _speakersNames = speakerCore.SpeakerName;
                speakerCore.IsMaster = 2;
                speakerCore.GroupSpeakersName = SpeakersNames;
                speakerCore.GroupVolumeViewModel = new GroupVolumeViewModel(_master);
                // members found before their master are in the group already
                foreach (var slave in _speakers.Where(o => o != null && o != _master).ToList())
                {
                    (speakerCore.GroupVolumeViewModel as GroupVolumeViewModel).AddSlaveSpeker(slave);
                }
            }


            // Null entries are skipped. For a master "Living" and a member "Kitchen", the result
            // is "Living + Kitchen".
            SpeakersNames = string.Join(" + ", _speakers.ToList().Where(o => o != null).Select(o => o.SpeakerName));

            OnPropertyChanged("Master");
            

            _isGroupingStarted = true;
        }

        /// <summary>
        /// Clears the busy state on every call, but subscribes to the master's ungroup responses
        /// only once. It needs a master set by GroupingStarted beforehand.
        /// </summary>
        public void GroupingCompleted()
        {
            
            IsBusy = false;
            GroupState = GroupState.None;
            if (_isGroupingCompleted == true)
            {
                Logger.GetLogger.Debug("GroupingCompleted() method: _isGroupingCompleted == true");
                return;
            }

            _master.Communicator.SpeakerResponseEventProvider.OnUngroupResponse += OnUngroupResponse;

            _isGroupingCompleted = true;
        }

        private GroupState _groupState;

        public GroupState GroupState
        {
            get { return _groupState; }
            set
            {
                _groupState = value;
                OnPropertyChanged("GroupState");
            }
        }

        public IVolumeViewModel VolumeViewModel
        {
            get
            {
                // Uses the group volume model when the master has one, otherwise the master's own
                // model. A master must already be set.
                return (_master as BaseSpeakerViewModel)?.GroupVolumeViewModel ?? _master.VolumeViewModel;
            }
        }
        

        private volatile IDevice _master;

        public IDevice Master
        {
            get { return _master; }
            // Setting null marks the group as having lost its master; a non-null value raises
            // OnMasterDiscover after the change notification.
            set
            {
                if (value == null)
                {
                    GroupState = GroupState.LostMaster;
                }

                _master = value;
                OnPropertyChanged("Master");
                if (_master != null)
                {
                    OnMasterDiscover?.Invoke();
                }
            }
        }

        private string _speakerName;
        public string SpeakerName
        {
            // Always re-derived from the master on read, falling back to an empty string, so a
            // value stored through the setter lasts only until the next read.
            get
            {
                var baseSpeaker = _master as BaseSpeakerViewModel;
                if (baseSpeaker != null)
                    _speakerName = (_master as BaseSpeakerViewModel).SpeakerName;
                else
                    _speakerName = string.Empty;

                return _speakerName;
            }
            set
            {
                _speakerName = value;
                OnPropertyChanged("SpeakerName");
            }
        }


        /// <summary>
        /// Holds the master at index 0 followed by the members; observable so bound views follow
        /// additions and removals.
        /// </summary>
        private readonly ObservableCollection<IDevice> _speakers = new ObservableCollection<IDevice>();

        public ObservableCollection<IDevice> Speakers
        {
            get { return _speakers; }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public ICommand ShowGroupViewCommand { get; set; }
        public string MasterSpeakerIp { get; set; }
        public string MasterSpeakerMac { get; set; }
        public bool IsGrouped { get; set; }
        
        private int _speakersCount;
        /// <summary>
        /// Only ever decremented here, in RemoveSpeaker and OnUngroupResponse, so it relies on
        /// callers setting the starting count.
        /// </summary>
        public int SpeakersCount
        {
            get
            {
                return _speakersCount;
            }
            set
            {
                _speakersCount = value;
                OnPropertyChanged("SpeakersCount");
            }
        }

        public string SpeakerMAC
        {
            get
            {
                if (_master == null) return "";
                return _master.SpeakerMAC;
            }
        }

        public string SpeakerIp
        {
            get
            {
                if (_master == null) return "";
                return _master.SpeakerIp;
            }
        }

        public string MAC
        {
            get
            {
                if (_master == null) return "";
                return _master.MAC;
            }
        }

        public void AddtoSyncListCommand(Object parameter)
        {
            
        }

        public ISpeakerCommunicator Communicator
        {
            get
            {
                if (_master == null) return null;
                
                return _master.Communicator;
            }
        }

        private string _speakersNames;

        public string SpeakersNames
        {
            get { return _speakersNames; }
            // Every change is also copied to the master's GroupSpeakersName, so the master's own
            // view shows the group's names.
            set
            {
                _speakersNames = value;
                var baseSpeaker = _master as BaseSpeakerViewModel;
                if (baseSpeaker != null)
                    (_master as BaseSpeakerViewModel).GroupSpeakersName = _speakersNames;
                OnPropertyChanged("SpeakersNames");
            }
        }

        private ICommand _unGroupCommand;
        public ICommand UnGroupCommand
        {
            get { return _unGroupCommand ?? (_unGroupCommand = new RelayCommand(ExecuteUnGroupCommand)); }
        }

        /// <summary>
        /// Queues an ungroup request for every entry in _speakers and then for the master, and
        /// moves the selection onto each in turn, ending on the master. _unGroupAll keeps the view
        /// busy while the replies come in.
        /// </summary>
        private void ExecuteUnGroupCommand(object parameter)
        {
            IsBusy = true;
            _unGroupAll = true;
            
            foreach (var item in _speakers)
            {
                // HTS devices have no link of their own here; their ungroup goes through the
                // master's communicator, addressed by the HTS device's MAC.
                if (item is HtsDevice)
                {
                    if (_master != null)
                    {
                        _master.VolumeViewModel.Linked = false;
                        _master.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetHtsUngroup(item.SpeakerMAC), ActionPriority.Normal);
                    }
                }
                else
                {
                    item.VolumeViewModel.Linked = false;
                    item.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup(), ActionPriority.Normal);
                }
                SpeakerListViewModel.getInstance().SelectedSpeaker = item;
            }
            if (_master != null)
            {
                SpeakerListViewModel.getInstance().SelectedSpeaker = _master;
                _master.VolumeViewModel.Linked = false;
                _master.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup(), ActionPriority.Normal);
            }
        }

        

        private ICommand _editGroupCommand;
        public ICommand EditGroupCommand
        {
            get { return _editGroupCommand ?? (_editGroupCommand = new RelayCommand(ExecuteEditGroupCommand)); }
        }

        /// <summary>
        /// Ignores anything that is not a device. It asks that device and every group entry for
        /// their group membership, then opens the edit dialog modally; ShowDialog blocks until the
        /// window closes.
        /// </summary>
        public void ExecuteEditGroupCommand(Object parameter)
        {
            var parameterDevice = parameter as IDevice;
            if (parameterDevice == null)
            {
                return;
            }
            parameterDevice.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup(), ActionPriority.Normal);
            foreach (var item in _speakers)
            {
                item.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup(), ActionPriority.Normal);
            }

            var context = new SpeakersGroupingViewModel(this, _speakerListViewModel.Speakers); 
            var win = new EditSpeakerGroupView();
            win.DataContext = context;
            win.ShowDialog();
        }

        public ICommand SetSurroundCommand { get; set; }

        private ICommand _objectDropCommand;
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(ExecuteObjectDropCommand));
            }
            // Assigning does not replace the command returned by the getter; it stores the parent
            // handler that device drops are forwarded to.
            set
            {
                _parentObjectDropCommand = value;
            }
        }

        private ICommand _parentObjectDropCommand;

        /// <summary>
        /// A dropped device goes to the parent handler as a two-element array of this group and the
        /// device. Anything else, or any drop when no parent handler is set, goes to the master's
        /// own drop command.
        /// </summary>
        private void ExecuteObjectDropCommand(object parameter)
        {
            if (parameter is IDevice && _parentObjectDropCommand != null)
            {
                _parentObjectDropCommand.Execute(new[] { this, parameter as IDevice });
                return;
            }

            _master.ObjectDropCommand.Execute(parameter);
        }

        /// <summary>
        /// Duplicates and nested groups are ignored. HTS members are wired through the master's
        /// communicator, so a master must exist. Other members get their own ungroup and rename
        /// handlers, and each new member is also added to the master's group volume model.
        /// </summary>
        public void AddSlaveSpeaker(IDevice device)
        {
            if (_speakers.Contains(device)) { return; }

            if (device is GroupedSpeakerViewModel) { return; }

            if (device is HtsDevice)
            {
                _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup += OnUngroupResponse;
                (device as HtsDevice).GetCommunicator(_master.Communicator);
                if (!_speakers.Contains(device))
                {
                    _speakers.Add(device);
                }
                device.IsGrouped = true;
                SpeakersNames = string.Join(" + ", _speakers.ToList().Select(o => o.SpeakerName));
            }
            else
            {
                device.Communicator.SpeakerResponseEventProvider.OnUngroupResponse += OnUngroupResponse;

                _speakers.Add(device);
                var baseSpeaker = device as BaseSpeakerViewModel;

                if (baseSpeaker != null)
                {
                    baseSpeaker.IsGrouped = true;
                    baseSpeaker.OnSpeakerNameChangedEvent += OnSpeakerNameChangedEvent;

                    SpeakersNames = string.Join(" + ", _speakers.ToList().Select(o => o.SpeakerName));

                    var singleSoundBar = device as SoundBarViewModel;
                    // A soundbar joining the group has its dynamic range control switched off,
                    // unless its connection source is tv, bdp or bdhts.
                    if (singleSoundBar != null && baseSpeaker.ConnectionSource.ConnectionType != ConnectionType.tv && baseSpeaker.ConnectionSource.ConnectionType != ConnectionType.bdp && baseSpeaker.ConnectionSource.ConnectionType != ConnectionType.bdhts)
                    {
                        baseSpeaker.SendRequest(RequestsFactoryUic.SetEQDrc("off", false), ActionPriority.Normal);
                    }
                }
            }
            ((_master as BaseSpeakerViewModel)?.GroupVolumeViewModel as GroupVolumeViewModel)?.AddSlaveSpeker(device);
        }

        /// <summary>
        /// Undoes the wiring from AddSlaveSpeaker for a member. Removing the master restarts the
        /// lost-master countdown, and a group with no master and no members is dropped from the
        /// speaker list. The lost-speaker message is shown on every call, even for a device that
        /// was not in the group.
        /// </summary>
        public void RemoveSpeaker(IDevice device)
        {
            if (_speakers.Contains(device))
            {
                if (device is HtsDevice)
                {
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup -= OnUngroupResponse;
                    (device as HtsDevice).GetCommunicator(null);

                }
                else
                {
                    device.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUngroupResponse;
                    var baseSpeaker = device as BaseSpeakerViewModel;
                    if (baseSpeaker != null)
                    {
                        baseSpeaker.OnSpeakerNameChangedEvent -= OnSpeakerNameChangedEvent;
                    }
                }
                _speakers.Remove(device);
                ((_master as BaseSpeakerViewModel)?.GroupVolumeViewModel as GroupVolumeViewModel)?.RemoveSleaveSpeaker(device);
                SpeakersCount--;
                SpeakersNames = string.Join(" + ", _speakers.ToList().Select(o => o.SpeakerName));
            }
            if (_master == device)
            {
                Master = null;
                // Overrides the LostMaster state that the Master setter just set, so the group
                // shows as busy while the 30-second countdown runs.
                GroupState = GroupState.IsBusy;
                IsBusy = true;
                _stopwatch.Start();
                _timer.Enabled = true;
            }
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None);
            PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.COM_SID_GROUP, Common.SurroundSpeakerLost) , EPopUpActions.Ok);
            PopUpFactory.TransparentWindowClose();
            // A group with neither master nor members is removed from the speaker list entirely.
            if (_master == null && !_speakers.Any())
            {
                _speakerListViewModel.RemoveSpeaker(this);
            }

            OnPropertyChanged("Master");

            CreateSimpleSpeakerByMaster();
        }

        private void CreateSimpleSpeakerByMaster()
        {
            Action action = () =>
            {
                // A count of 1 means only the master remains, because the master itself sits in
                // _speakers. The group entry is then swapped for the master as a standalone
                // speaker.
                if (_master != null && _speakers.Count == 1)
                {
                    _master.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUngroupResponse;
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup -= OnUngroupResponse;
                
                    _speakerListViewModel.RemoveSpeaker(this);
                    _speakerListViewModel.AddSpeaker(_master, true);
                }
            };

            DispatcherWrapper.STASyncInvoke(action);
        }

        private void OnApInfoResponse(XElement obj)
        {
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Does nothing while the stopwatch is stopped or has run 30 seconds or less; past that
            // it flags LostMaster on every tick.
            if (_stopwatch.IsRunning == false || _stopwatch.Elapsed <= _masterLosttimeoutSeconds)
            {
                return;
            }
            GroupState = GroupState.LostMaster;
        }

        /// <summary>
        /// Handles an ungroup reply from the master or a member. The replying speaker is found by
        /// HTS MAC, or by IP when no MAC is present, detached and put back in the speaker list as a
        /// standalone device. If the IP is the master's, the whole group is dissolved into the
        /// master. A null reply is ignored.
        /// </summary>
        private void OnUngroupResponse(XElement parameter)
        {
            Action action = () =>
            {
                if (parameter == null) return;
                
                Application.Current.Dispatcher.Invoke(new Action(() =>

                PopUpFactory.TransparentWindowClose()));
                
                IsBusy = true;
                var ip = string.Empty;

                IDevice item = null;
            
                // For HTS replies ip stays empty, so the master check further down compares the
                // master's IP against an empty string.
                string htsmacaddr = XmlServiceHelper.GetElementValue(parameter, "htsmacaddr");
                if (string.IsNullOrEmpty(htsmacaddr))
                {
                    ip = XmlServiceHelper.GetElementValue(parameter, "speakerip");
                    item = _speakers.FirstOrDefault(o => o.SpeakerIp == ip);
                }
                else  // Handle HTS sub response
                {
                    item = _speakers.FirstOrDefault(o => o.SpeakerMAC == htsmacaddr);
                }

                // If found
                if (item != null)
                {
                    if (item is HtsDevice)
                    {
                        _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup -= OnUngroupResponse;
                        (item as HtsDevice).GetCommunicator(null);

                        item.IsGrouped = false;
                        item.MasterSpeakerIp = null;
                        item.MasterSpeakerMac = null;
                    }
                    else
                    {
                        var executerSpeaker = item as BaseSpeakerViewModel;

                        if (executerSpeaker != null)
                        {
                            executerSpeaker.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUngroupResponse;
                            executerSpeaker.OnSpeakerNameChangedEvent -= OnSpeakerNameChangedEvent;
                        }
                    }

                    _speakers.Remove(item);
                    // The member goes back to the speaker list as a standalone device, and its
                    // group fields are cleared below.
                    _speakerListViewModel.AddSpeaker(item, false);

                    SpeakersNames = string.Join(" + ", _speakers.ToList().Select(o => o.SpeakerName));

                    SpeakersCount--;
                    item.IsGrouped = false;
                    item.MasterSpeakerIp = null;
                    item.MasterSpeakerMac = null;
                }

                // The master leaving ends the group: its group volume model and names are cleared,
                // its ungroup handlers removed, and the group entry replaced by the master itself.
                if (_master != null && _master.SpeakerIp == ip)
                {
                    var masterBaseSpeaker = _master as BaseSpeakerViewModel;
                    if (masterBaseSpeaker != null)
                    {
                        masterBaseSpeaker.GroupVolumeViewModel = null;
                        masterBaseSpeaker.IsMaster = 0;
                        masterBaseSpeaker.GroupSpeakersName = string.Empty;
                    }

                    _master.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUngroupResponse;
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup -= OnUngroupResponse;

                    _speakerListViewModel.RemoveSpeaker(this);
                    _speakerListViewModel.AddSpeaker(_master, true);
                    SpeakersNames = string.Empty;
                }

                if (_master == null && !_speakers.Any())
                {
                    _speakerListViewModel.RemoveSpeaker(this);
                }

                // During ungroup-all the view stays busy and the selection is left alone;
                // otherwise the busy state ends and the replying speaker is selected.
                if (!_unGroupAll)
                {
                    IsBusy = false;

                    if(item != null)
                        SpeakerListViewModel.getInstance().SelectedSpeaker = item;
                }
            };

            DispatcherWrapper.STASyncInvoke(action);

        }

        private void OnSpeakerNameChangedEvent(BaseSpeakerViewModel sender)
        {
            // Any member rename rebuilds the joined name list and refreshes both name properties.
            SpeakersNames = string.Join(" + ", _speakers.ToList().Select(o => o.SpeakerName));
            OnPropertyChanged("SpeakerName");
            OnPropertyChanged("SpeakersNames");
        }

        /// <summary>
        /// Detaches the master's ungroup handlers and releases the timer and stopwatch. It must be
        /// the last call, since RemoveSpeaker on the master and GroupingStarted touch the timer and
        /// stopwatch afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_master != null)
            {
                _master.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUngroupResponse;
                _master.Communicator.SpeakerResponseEventProvider.OnHtsUngroup -= OnUngroupResponse;
            }

            if (_timer != null)
            {
                _timer.Enabled = false;
                _timer.Elapsed -= TimerElapsed;
                _timer.Dispose();
                _timer = null;
            }

            if (_stopwatch != null)
            {
                _stopwatch.Reset();
                _stopwatch.Stop();
                _stopwatch = null;
            }
        }

    }
}
