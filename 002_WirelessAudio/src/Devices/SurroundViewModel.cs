/*
 * Models a multichannel speaker group made of a master speaker and up to five channel slots: front
 * left, front right, center, and two surrounds. Free speakers wait in a pool and can be dropped
 * into slots. _speakers holds the pool and _channels holds the slots in use; ChannelCount,
 * HasCenter, HasSurround and IsNotSoundBar add and remove slots, and any count change sends every
 * non-master speaker back to the pool. EditCommand opens a modal SurroundWindow whose completion
 * runs OnDone, which asks the master slot to build the group, while OnUnGroup undoes membership as
 * each device reports leaving. A timer plays a test tone on each slot in turn while SoundTest is
 * on.
 */
using System;
using System.Collections.Generic;
using MVVM.Base;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Views.Surround;
using WirelessAudio.Services._Helpers;
using System.Windows;
using System.Threading;
using System.Timers;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Helpers.DispatcherWrapper;
using System.Collections;
using WirelessAudio.ViewModels;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;


namespace WirelessAudio.Devices
{
    /// <summary>
    /// Acts as an IGroup entry in the speaker list. Its identity members (SpeakerIp, SpeakerMAC,
    /// MAC, Communicator) all forward to the master, so the group answers as its master device.
    /// </summary>
    public class SurroundViewModel : WirelessAudio.PrimitivesMVVM.ViewModelBase, IGroup
    {
        /// <summary>
        /// Raised by the Master setter on every assignment, null included. RemoveSpeaker clears the
        /// master field directly and so does not raise it.
        /// </summary>
        public event Action OnMasterDiscover;
        /// <summary>
        /// Drives the sound test: while enabled it ticks every 2500 ms, and onTimerElapsed plays a
        /// tone on the next slot. System.Timers.Timer raises Elapsed on a thread-pool thread, not
        /// the UI thread.
        /// </summary>
        System.Timers.Timer _testTimer = new System.Timers.Timer(2500);
        string _playlistUid = string.Empty;
        /// <summary>
        /// Shared drop command handed to every slot in InitChannels; it runs channelDropExecute.
        /// </summary>
        private ICommand _channelDropCommand;

        /// <summary>
        /// Channel code of the master slot, written as a side effect of GetChannelInfo and
        /// GetChannels.
        /// </summary>
        private string _masterChannel;
        private SpeakerListViewModel _speakerList;
        private VolumeViewModel _volume;
        private EqualizerSpeakerViewModel _equalizer;
        private bool _editMode;
        /// <summary>
        /// Index into _channels of the next slot to test. SetTestToneCommand resets it to 0 and
        /// each timer tick advances it by one.
        /// </summary>
        private int _testedChanels;
        /// <summary>
        /// Static, so every instance shares it. It counts the net left rotations LeftScrollSpeaker
        /// has applied to the pool and limits both scroll directions. UpdateSpeakersCollection
        /// resets it to 0 whenever it rebuilds the pool.
        /// </summary>
        static int __scrollCount = 0;
        /// <summary>
        /// Holds 2 or 5. It is recomputed from the master's player service name in the constructor,
        /// in AddSpeaker for a master, and in EditCommand. At 2, HasCenter and HasSurround are
        /// forced false and IncChannel and DecChannel do nothing.
        /// </summary>
        int _maximumSpeakers = 5;


        /// <summary>
        /// Pool of free candidate speakers offered for dragging into slots. Speakers move between
        /// here and the slots through AddSpeaker, ResetChannel, channelDropExecute and
        /// ObjectDropCommand.
        /// </summary>
        private readonly ObservableCollection<IDevice> _speakers = new ObservableCollection<IDevice>();
        /// <summary>
        /// Slots currently in use, in display and test order. The slot objects themselves live in
        /// _frontL through _surroundR and keep their speakers even while removed from this
        /// collection.
        /// </summary>
        private readonly ObservableCollection<SurroundChanelViewModel> _channels = new ObservableCollection<SurroundChanelViewModel>();
        private bool _isFrontRScrollVisible = true;
        private bool _isScrollVisibilityFL = true;
        private bool _isScrollVisibilityFront = true;
        private bool _isScrollVisibilitySR = true;

        private bool _isScrollVisibilitySL = true;
        /// <summary>
        /// Gates dragging a speaker out of a slot in ObjectDropCommand. EditCommand turns it off
        /// when fewer than two list speakers are available.
        /// </summary>
        private bool _isMyPcActive = true;
        private Visibility _showequilizer = Visibility.Collapsed;
        private bool _isStereo = true;
        private bool _isNotSoundBar = true;
        private bool _isEditSurround = false;

        protected string _speakerName = "No Name";

        /// <summary>
        /// Number of active channels. The ChannelCount setter keeps the slot set in step, but the
        /// IsNotSoundBar setter writes this field directly.
        /// </summary>
        private int _channelCount = 2;
        /// <summary>
        /// Copy of _channelCount taken when EditCommand opens the editor; CancelCommand restores it
        /// for non-sound-bar groups.
        /// </summary>
        private int _channelsCount;
        /// <summary>
        /// Upper limit computed by IncChannel on each press.
        /// </summary>
        int ChannelEditVal = 0;
        private int _speakersCount;
        /// <summary>
        /// Former master remembered by OnUnGroup so it can be reselected in the speaker list after
        /// the group dissolves.
        /// </summary>
        IDevice masterSelect;

        /// <summary>
        /// Builds a group around an existing master. Master is set before InitChannels because
        /// InitChannels reads it to choose the center code and the sound bar layout. The master
        /// must be a BaseSpeakerViewModel, since its connection source and player are read without
        /// a null check.
        /// </summary>
        public SurroundViewModel(SpeakerListViewModel speakerList, IDevice master)
        {
            Master = master;
            UpdateSpeakersCollection(speakerList);           
            InitChannels();
            var deviceViewModel = _master as BaseSpeakerViewModel;
            ConnectionType masterType = deviceViewModel.ConnectionSource.ConnectionType;
            if (masterType == ConnectionType.wifi || masterType == ConnectionType.aux)
            {
                _maximumSpeakers = 2;
            }
            else
            {
                _maximumSpeakers = 5;
            }
            // Decides the final limit in every case, default included: 5 for each listed service
            // name, 2 for any other, replacing the value set just above.
            switch (deviceViewModel.Player.ServiceName)
            {
                case "HTS": _maximumSpeakers = 5; break;
                case "BDP": _maximumSpeakers = 5; break;
                case "BT": _maximumSpeakers = 5; break;
                case "Coaxial": _maximumSpeakers = 5; break;
                case "HDMI": _maximumSpeakers = 5; break;
                case "D.IN": _maximumSpeakers = 5; break;
                case "Optical": _maximumSpeakers = 5; break;
                case "Soundshare": _maximumSpeakers = 5; break;
                case "TV": _maximumSpeakers = 5; break;
                case "USB": _maximumSpeakers = 5; break;
                default: _maximumSpeakers = 2; break;
            }
            // Set a second time here. Inside InitChannels this setter ran before the center and
            // surround slots existed. For a sound bar master, this call rebuilds _channels with
            // the created Center, SurroundL and SurroundR.
            IsNotSoundBar = !(master is SoundBarViewModel || master is JSoundBarViewModel || master is HSoundBarViewModel);
            
                // Non-sound-bar layout: the master takes the front left slot and is flagged
                // master.
                if (IsNotSoundBar)
                {
                
                FrontL.Speaker = master;
                    FrontL.IsMaster = true;
                    _channels.Add(FrontL);
                    // The pool still contains the master at this point, because it is removed only
                    // at the end, so the count is the master plus free speakers, capped at 5.
                    // Example: a master and two others give 3, and the setter adds the center slot
                    // unless the limit is 2. Six or more speakers give 5.
                    if (_speakers.Count < 6)
                    {
                        ChannelCount = _speakers.Count;
                    }
                    else
                    {
                        ChannelCount = 5;
                    }
                    // Two entries in the pool: each device other than the master goes into front
                    // right, and that slot is added once per match. Stereo and dragging out of
                    // slots are then switched off, though IsStereo still reads true while the
                    // limit is 5.
                    if (ChannelCount == 2)
                    {
                        foreach (IDevice item in _speakers)
                        {
                            if (item != null && item != master)
                            {
                                FrontR.Speaker = item;
                                _channels.Add(FrontR);

                            }
                        }
                        IsStereo = false;
                        IsMyPCActive = false;
                    }
                    else if (_maximumSpeakers == 2)
                    {
                        IsStereo = false;
                        _channels.Add(FrontR);
                        ChannelCount = 2;
                    }
                    else
                    {
                        _channels.Add(_frontR);
                    }
                    // Updates the front-right name scroll flag for whatever speaker that slot now
                    // holds.
                    ScrollTextVisibility(FrontR);
                }
                else
                {
                    Center.Speaker = master;
                    Center.IsMaster = true;
                   
                if (!_channels.Contains(_center))
                {
                    _channels.Add(_center);
                }
                }
            
            
            // The master leaves the free pool only after the pool size has been used to pick the
            // channel count.
            _speakers.Remove(master);

            _testTimer.Elapsed += onTimerElapsed;
        }

        /// <summary>
        /// Builds a masterless group with a fixed number of channels. With Master null,
        /// InitChannels gives the center the code "front", and _maximumSpeakers keeps its default
        /// of 5, so the setter can add center and surround slots. Example: 5 gives front left,
        /// front right, center, surround left, surround right in that order.
        /// </summary>
        public SurroundViewModel(SpeakerListViewModel speakerList, int channels)
        {
            UpdateSpeakersCollection(speakerList);
            InitChannels();

            _channels.Add(FrontL);
            _channels.Add(_frontR);
            ChannelCount = channels;

            _testTimer.Elapsed += onTimerElapsed;
        }

        /// <summary>
        /// Detaches the tick handler and releases the test timer.
        /// </summary>
        public void Dispose()
        {
            _testTimer.Elapsed -= onTimerElapsed;
            _testTimer.Dispose();
        }

        /// <summary>
        /// Rebuilds the free pool from the whole speaker list. It leaves out grouped speakers,
        /// other surround groups, link mates and the three sound bar types. It keeps speakerList
        /// for later use by OnUnGroup, OnMultichGroupSub, EditCommand and OnDone.
        /// </summary>
        public void UpdateSpeakersCollection(SpeakerListViewModel speakerList)
        {
            _speakers.Clear();
            // Pool order restarts here, so the rotation count from the scroll commands is cleared
            // with it.
            __scrollCount = 0;
            _speakerList = speakerList;
            foreach (IDevice device in speakerList.Speakers)
            {
                if (!(device is GroupedSpeakerViewModel || device is SurroundViewModel || device is SoundBarViewModel || device is LinkMateViewModel || device is JSoundBarViewModel || device is HSoundBarViewModel))
                {
                    _speakers.Add(device);
                }
            }
        }

        /// <summary>
        /// Places a speaker in the slot named by channelType: "fl", "fr", "rl", "rr", or "front"
        /// and "c" for the center. A master sound bar always goes to the center. An unknown code
        /// falls back to the first empty slot in _channels; if none is empty, the call returns
        /// without placing the speaker.
        /// </summary>
        public void AddSpeaker(IDevice speaker, string channelType, int volume = 0, bool isMaster = false)
        {
            SurroundChanelViewModel channel = null;
            switch (channelType)
            {
                case "fl": channel = _frontL; break;
                case "fr": channel = _frontR; break;
                case "front": channel = _center; break;
                case "c": channel = _center; break;
                case "rl": channel = _surroundL; break;
                case "rr": channel = _surroundR; break;
            }

            // Setting IsNotSoundBar false rebuilds _channels as the center plus the surround pair
            // before the slot is used.
            if (isMaster)
            {
                 if (speaker is SoundBarViewModel || speaker is JSoundBarViewModel || speaker is HSoundBarViewModel)
                {
                    IsNotSoundBar = false;
                    channel = _center;


                }
            }

            if (channel == null)
            {
                channel = _channels.FirstOrDefault(c => c.Speaker == null);

                if (channel == null)
                {
                    return;
                }
            }

            // An occupied slot hands its current speaker and master flag to the first empty slot.
            // If no slot is empty, the old speaker is replaced and does not go back to the pool.
            if (channel.Speaker != null)
            {
                SurroundChanelViewModel freeChannel = _channels.FirstOrDefault(c => c.Speaker == null);
                if (freeChannel != null)
                {
                    freeChannel.Speaker = channel.Speaker;
                    freeChannel.IsMaster = channel.IsMaster;
                    channel.IsMaster = false;
                }
            }
            channel.Speaker = speaker;

            // Master setup: records the master, recomputes the limit and layout, asks the device
            // for its group name, and builds the displayed group name.
            if (isMaster)
            {
                if (channel != null)
                {
                    channel.IsMaster = true;
                }                
                    Master = speaker;
                ConnectionType masterType = (_master as BaseSpeakerViewModel).ConnectionSource.ConnectionType;
                if (masterType == ConnectionType.wifi || masterType == ConnectionType.aux)
                {
                    _maximumSpeakers = 2;
                }
                else
                {
                    _maximumSpeakers = 5;
                }
                // Same rule as in the constructor: the service name decides the final limit in
                // every case.
                switch ((_master as BaseSpeakerViewModel).Player.ServiceName)
                {
                    case "HTS": _maximumSpeakers = 5; break;
                    case "BDP": _maximumSpeakers = 5; break;
                    case "BT": _maximumSpeakers = 5; break;
                    case "Coaxial": _maximumSpeakers = 5; break;
                    case "HDMI": _maximumSpeakers = 5; break;
                    case "D.IN": _maximumSpeakers = 5; break;
                    case "Optical": _maximumSpeakers = 5; break;
                    case "Soundshare": _maximumSpeakers = 5; break;
                    case "TV": _maximumSpeakers = 5; break;
                    case "USB": _maximumSpeakers = 5; break;
                    default: _maximumSpeakers = 2; break;
                }
                IsNotSoundBar = !(_master is SoundBarViewModel || _master is JSoundBarViewModel || _master is HSoundBarViewModel);
                var deviceViewModel = speaker as BaseSpeakerViewModel;
                // Shows the device name until the group name reply arrives through
                // OnGroupNameResponse, which then overwrites SpeakerName.
                SpeakerName = (speaker as BaseSpeakerViewModel).SpeakerName;
                deviceViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetGroupName(), ActionPriority.Normal);
                deviceViewModel.Communicator.SpeakerResponseEventProvider.OnGroupNameResponse += OnGroupNameResponse;
                // The group name is the speaker name followed by "( N Ch )". N is ChannelCount for
                // a normal group; for a sound bar it is ChannelCount plus 2 for the four listed
                // model names and plus 1 otherwise. Example: a sound bar with ChannelCount 3 gets
                // "( 4 Ch )", or "( 5 Ch )" for a listed model.
                var chnnl = Channels.FirstOrDefault(ch => ch.IsMaster);
                if (chnnl != null)
                {
                    if (IsNotSoundBar)
                    {
                        chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + ChannelCount.ToString() + " Ch )";
                    }
                    else
                    {
                        if (Master != null && Master is BaseSpeakerViewModel && (((BaseSpeakerViewModel)Master).ModelName.Equals("HW-J8500") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-K650") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-K850") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-J8500R")))
                        {
                            chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + (ChannelCount + 2).ToString() + " Ch )";
                        }
                        else
                        {
                            chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + (ChannelCount + 1).ToString() + " Ch )";
                        }
                    }
                    // Pushes the new group name to the master device.
                    if (chnnl.IsMaster && chnnl.Speaker != null && chnnl.Speaker.Communicator != null)
                    {
                        chnnl.Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetGroupName(chnnl.GroupName), ActionPriority.Normal);
                    }
                }
                // Marks the device as master and adopts its volume and equalizer models. Speakers
                // placed before the master are registered in their Sync lists here, and those
                // placed after it at the end of this method. Either order of calls therefore
                // registers non-master speakers, provided the master has an equalizer.
                if (deviceViewModel != null)
                {
                    deviceViewModel.IsMaster = 1;
                    _volume = (deviceViewModel.VolumeViewModel as VolumeViewModel);
                    _equalizer = deviceViewModel.Equalizer;

                    foreach (SurroundChanelViewModel item in _channels)
                    {
                        if (item.Speaker != null && !item.IsMaster && _equalizer != null)
                        {
                            _volume.Sync.Add(item.Speaker.Communicator);
                            _equalizer.Sync.Add(item.Speaker.Communicator);
                        }
                    }
                }
            }
            else
            {
                (speaker as BaseSpeakerViewModel).IsGrouped = true;
            }
            // A placed speaker leaves the free pool.
            if (_speakers.Contains(speaker))
            {
                _speakers.Remove(speaker);
            }
            // OnUnGroup returns this speaker to the speaker list when its device reports leaving
            // the group.
            speaker.Communicator.SpeakerResponseEventProvider.OnUngroupResponse += OnUnGroup;
            // Non-master speakers join the master's volume and equalizer Sync lists; the Contains
            // checks stop duplicates when a speaker is added again.
            if (_volume != null)
            {
                if (!channel.IsMaster && !_volume.Sync.Contains(speaker.Communicator))
                {
                    _volume.Sync.Add(speaker.Communicator);
                }
            }
            if (_equalizer != null)
            {
                if (!channel.IsMaster && !_equalizer.Sync.Contains(speaker.Communicator))
                {
                    _equalizer.Sync.Add(speaker.Communicator);
                }
            }
        }
        /// <summary>
        /// True while a sound bar group is being edited, since EditCommand holds _editMode for the
        /// life of its dialog. Otherwise it returns _isEditSurround, which starts false.
        /// </summary>
        public bool IsEditSurround
        {
            get
            {
                if (_editMode && !IsNotSoundBar)
                {
                    return true;
                }
                else
                {
                    return _isEditSurround;
                }
            }

        }

        /// <summary>
        /// This and the next four flags are set by the ScrollTextVisibility methods. Each is true
        /// only when its slot's speaker name is longer than 10 characters.
        /// </summary>
        public bool IsFrontRScrollVisible
        {
            get { return _isFrontRScrollVisible; }
            set
            {
                _isFrontRScrollVisible = value;
                OnPropertyChanged("IsFrontRScrollVisible");
            }
        }
        public bool IsScrollVisibilityFL
        {
            get { return _isScrollVisibilityFL; }
            set
            {
                _isScrollVisibilityFL = value;
                OnPropertyChanged("IsScrollVisibilityFL");
            }
        }
        public bool IsScrollVisibilityFront
        {
            get { return _isScrollVisibilityFront; }
            set
            {
                _isScrollVisibilityFront = value;
                OnPropertyChanged("IsScrollVisibilityFront");
            }
        }
        public bool IsScrollVisibilitySR
        {
            get { return _isScrollVisibilitySR; }
            set
            {
                _isScrollVisibilitySR = value;
                OnPropertyChanged("IsScrollVisibilitySR");
            }
        }
        public bool IsScrollVisibilitySL
        {
            get { return _isScrollVisibilitySL; }
            set
            {
                _isScrollVisibilitySL = value;
                OnPropertyChanged("IsScrollVisibilitySL");
            }
        }
        /// <summary>
        /// Takes a speaker out of the pool and out of any slot. If it was the master, the group
        /// name handler is detached and the field is cleared directly. Neither a Master change
        /// notification nor OnMasterDiscover is raised.
        /// </summary>
        public void RemoveSpeaker(IDevice speaker)
        {
            if (_speakers.Contains(speaker))
            {
                _speakers.Remove(speaker);
            }
            if (Master == speaker && _master != null)
            {
                _master.Communicator.SpeakerResponseEventProvider.OnGroupNameResponse -= OnGroupNameResponse;
                _master = null;
            }
            var channel = Channels.FirstOrDefault(ch => ch.Speaker == speaker);
            if (channel != null)
            {
                channel.Speaker = null;
            }
        }
        /// <summary>
        /// Routes by channel code to the matching scroll flag. A center slot created with the code
        /// "c" matches no case, so for it nothing changes.
        /// </summary>
        public void ScrollTextVisibility(SurroundChanelViewModel ch)
        {
            switch (ch.Channel)
            {
                case "fr":
                    ScrollTextVisibilityFr(ch.Speaker);
                    break;
                case "fl":
                    ScrollTextVisibilityFl(ch.Speaker);
                    break;
                case "front":
                    ScrollTextVisibilityFront(ch.Speaker);
                    break;
                case "rl":
                    ScrollTextVisibilitySl(ch.Speaker);
                    break;
                case "rr":
                    ScrollTextVisibilitySr(ch.Speaker);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Ignores any reply whose result attribute is not "ok"; otherwise the groupname value
        /// becomes the displayed SpeakerName.
        /// </summary>
        private void OnGroupNameResponse(XElement e)
        {
            if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") != "ok") return;
            SpeakerName = XmlServiceHelper.GetElementValue(e, "groupname");

        }
        /// <summary>
        /// Runs on a timer thread. Each tick tests the slot at _testedChanels and advances the
        /// index while fewer than _channelCount slots are done. Example: with 3, ticks at about
        /// 2.5, 5 and 7.5 s test slots 0, 1 and 2. The third tick then sees 3 == 3, waits 2 s, and
        /// clears SoundTest, which disables the timer through its setter.
        /// </summary>
        private void onTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_channelCount > _testedChanels)
            {
                _channels[_testedChanels++].SetTestToneCommand.Execute(null);
            }
            if (_testedChanels == _channelCount)
            {
                Thread.Sleep(2000);
                SoundTest = false;
                _testTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Handles a multichannel group reply from a sub speaker, and only failures act. The
        /// subspkip value is matched against each list speaker's communicator Ip. The match is
        /// unsubscribed and removed from Speakers, ViewedSpeakers and ExtraSpeakers, while a
        /// success or an unknown value changes nothing.
        /// </summary>
        private void OnMultichGroupSub(XElement e)
        {
            if (XmlServiceHelper.GetElementAttrValue(e, "response", "result") != "ok")
            {
                string mac = XmlServiceHelper.GetElementValue(e, "subspkip");
                var spk = _speakerList.Speakers.FirstOrDefault(s => s.Communicator != null && s.Communicator.Ip == mac);
                if (spk != null)
                {
                    spk.Communicator.SpeakerResponseEventProvider.OnMultichGroup -= OnMultichGroupSub;
                    if (_speakerList.Speakers.Contains(spk))
                    {
                        _speakerList.Speakers.Remove(spk);
                    }
                    if (_speakerList.ViewedSpeakers.Contains(spk))
                    {
                        _speakerList.ViewedSpeakers.Remove(spk);
                    }
                    if (_speakerList.ExtraSpeakers.Contains(spk))
                    {
                        _speakerList.ExtraSpeakers.Remove(spk);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a device's report that it left the group, with all the work wrapped in one
        /// action passed to DispatcherWrapper.STASyncInvoke. The speakerip value picks the slot
        /// whose communicator Ip matches, and an unknown IP does nothing.
        /// </summary>
        private void OnUnGroup(XElement e)
        {
            Action action = () =>
            {
                var ip = XmlServiceHelper.GetElementValue(e, "speakerip");

                var spk = _channels.FirstOrDefault(obj => obj.Speaker != null && obj.Speaker.Communicator != null && obj.Speaker.Communicator.Ip == ip);
                if (spk != null)
                {
                    spk.Speaker.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUnGroup;
                    // For the master: clears its master marker, detaches the group name handler,
                    // and remembers it for reselection.
                    if (spk.IsMaster)
                    {
                        BaseSpeakerViewModel devicevm = spk.Speaker as BaseSpeakerViewModel;
                        if (devicevm != null)
                        {
                            devicevm.IsMaster = 0;
                            devicevm.Communicator.SpeakerResponseEventProvider.OnGroupNameResponse -= OnGroupNameResponse;
                            masterSelect = devicevm;
                        }
                    }
                    // Takes the departing speaker's communicator out of the equalizer and volume
                    // Sync lists.
                    if (_equalizer != null)
                    {
                        _equalizer.Sync.Remove(spk.Speaker.Communicator);
                    }
                    if (_volume != null)
                    {
                        _volume.Sync.Remove(spk.Speaker.Communicator);
                    }


                    // The group entry leaves the list collections on the master's reply. The
                    // unconditional checks that follow remove it on any member's reply too, so the
                    // first ungroup response from any member already takes the group off the list.
                    if (spk.IsMaster)
                    {
                        _speakerList.Speakers.Remove(this);
                        if (_speakerList.ViewedSpeakers.Contains(this))
                        {
                            _speakerList.ViewedSpeakers.Remove(this);
                        }
                        if (_speakerList.ExtraSpeakers.Contains(this))
                        {
                            _speakerList.ExtraSpeakers.Remove(this);
                        }
                    }

                    if (_speakerList.Speakers.Contains(this))
                    {
                        _speakerList.Speakers.Remove(this);
                    }
                    if (_speakerList.ViewedSpeakers.Contains(this))
                    {
                        _speakerList.ViewedSpeakers.Remove(this);
                    }
                    if (_speakerList.ExtraSpeakers.Contains(this))
                    {
                        _speakerList.ExtraSpeakers.Remove(this);
                    }
                    // masterSelect survives across calls, so once the master has replied, every
                    // later member reply reselects it as well.
                    if (masterSelect != null)
                    {
                        SpeakerListViewModel.getInstance().SelectedSpeaker = masterSelect;
                    }

                    if (spk.Speaker is BaseSpeakerViewModel)
                    {
                        (spk.Speaker as BaseSpeakerViewModel).IsSurroundStatus = false;
                    }
                    // The departing speaker returns to the speaker list as a standalone entry with
                    // its surround and grouped flags cleared; the list layout is then refreshed
                    // and the slot emptied.
                    _speakerList.AddSpeaker(spk.Speaker);
                    if (spk.Speaker is BaseSpeakerViewModel)
                    {
                        (spk.Speaker as BaseSpeakerViewModel).IsGrouped = false;
                    }
                    _speakerList.UpdateSpeakerList(_speakerList.Speakers.Count);
                    spk.Speaker = null;
                    _speakerList.UpdateSGVisibility();
                }

            };
            DispatcherWrapper.STASyncInvoke(action);
        }

        public string MasterSpeakerMac { get; set; }
        public bool IsGrouped { get; set; }
        /// <summary>
        /// These identity members forward to the master; with no master they return null or an
        /// empty string.
        /// </summary>
        public ISpeakerCommunicator Communicator { get { return _master != null ? _master.Communicator : null; } }
        public IVolumeViewModel VolumeViewModel { get; private set; }

        public string SpeakerMAC
        {
            get { return Master != null ? Master.SpeakerMAC : string.Empty; }
        }


        public string SpeakerIp
        {
            get
            {
                return Master != null ? Master.SpeakerIp : string.Empty;
            }
        }


        public string MAC
        {
            get
            {
                return Master != null ? Master.MAC : string.Empty;
            }
        }

        public ObservableCollection<IDevice> Speakers
        {
            get { return _speakers; }
        }
        public ObservableCollection<SurroundChanelViewModel> Channels
        {
            get { return _channels; }
        }



        public int SpeakersCount
        {
            get { return _speakersCount; }

            set
            {
                _speakersCount = value;
                OnPropertyChanged("SpeakersCount");
            }
        }
        IDevice _master;
        /// <summary>
        /// Every assignment notifies the view and raises OnMasterDiscover.
        /// </summary>
        public IDevice Master
        {
            get { return _master; }
            set
            {
                _master = value;
                OnPropertyChanged("Master");
                // Copies the delegate before the null check, the usual pattern that keeps a
                // handler removed between the check and the call from causing a null invocation.
                var dl = OnMasterDiscover;
                if (dl != null)
                {
                    dl();
                }
            }
        }

        public bool IsMyPCActive
        {
            get { return _isMyPcActive; }
            set
            {
                _isMyPcActive = value;
                OnPropertyChanged("IsMyPCActive");
            }
        }
        public Visibility ShowEquilizer
        {
            get { return _showequilizer; }
            set
            {
                _showequilizer = value;
                OnPropertyChanged("ShowEquilizer");
            }
        }
        /// <summary>
        /// With a limit of 5 this always reads true, whatever was stored; the stored value shows
        /// only when the limit is 2. Example: the constructor sets IsStereo false for a two-speaker
        /// group, yet a master with a listed service name still reads true.
        /// </summary>
        public bool IsStereo
        {
            get
            {
                return _maximumSpeakers == 5 ? true : _isStereo;
            }
            set
            {
                _isStereo = value;
                OnPropertyChanged("IsStereo");
            }
        }

        /// <summary>
        /// True with more than three free speakers, the same threshold the scroll commands use. It
        /// has no setter, so code that changes the pool raises its change notification by name.
        /// </summary>
        public bool IsScrollEnable
        {
            get
            {
                if (_speakers.Count > 3)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Setting false switches to the sound bar layout: _channels is cleared and refilled with
        /// center, surround left and surround right. _channelCount is written directly as 3, so
        /// ResetChannels does not run and the slots keep their speakers. _hasCenter is left false
        /// while the center slot is present, and _hasSurround is set true. Setting true only stores
        /// the flag.
        /// </summary>
        public bool IsNotSoundBar
        {
            get
            {
                return _isNotSoundBar;
            }
            set
            {
                _isNotSoundBar = value;
                if (!_isNotSoundBar)
                {
                    _channelCount = 3;
                    _hasCenter = false;
                    _hasSurround = true;
                    _channels.Clear();
                    _channels.Add(Center);
                    _channels.Add(SurroundL);
                    _channels.Add(SurroundR);
                    OnPropertyChanged("HasCenter");
                    OnPropertyChanged("HasSurround");
                    OnPropertyChanged("ChannelCount");
                }
                OnPropertyChanged("IsNotSoundBar");
            }
        }
        #region Channels

        /// <summary>
        /// The slot objects are created in InitChannels; these properties replace a whole slot
        /// object, not the speaker inside it.
        /// </summary>
        SurroundChanelViewModel _frontL;

        public SurroundChanelViewModel FrontL
        {
            get { return _frontL; }
            set
            {
                _frontL = value;
                OnPropertyChanged("FrontL");
            }
        }

        SurroundChanelViewModel _frontR;

        public SurroundChanelViewModel FrontR
        {
            get { return _frontR; }
            set
            {
                _frontR = value;
                OnPropertyChanged("FrontR");
            }
        }

        SurroundChanelViewModel _center;

        public SurroundChanelViewModel Center
        {
            get { return _center; }
            set
            {
                _center = value;
                OnPropertyChanged("Center");
            }
        }

        SurroundChanelViewModel _surroundL;

        public SurroundChanelViewModel SurroundL
        {
            get { return _surroundL; }
            set
            {
                _surroundL = value;
                OnPropertyChanged("SurroundL");
            }
        }

        SurroundChanelViewModel _surroundR;

        public SurroundChanelViewModel SurroundR
        {
            get { return _surroundR; }
            set
            {
                _surroundR = value;
                OnPropertyChanged("SurroundR");
            }
        }

        /// <summary>
        /// Any assignment, even of the same value, adjusts the slots and then empties them: 3 or 5
        /// adds the center, 4 or 5 adds the surround pair. ResetChannels then returns every
        /// non-master speaker in all five slots to the pool and moves the master to front left.
        /// Example: going from 2 to 3 sends the front-right speaker to the pool and adds an empty
        /// center.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                return _channelCount;
            }
            set
            {
                _channelCount = value;

                HasCenter = _channelCount == 3 || _channelCount == 5;
                HasSurround = _channelCount > 3;
                ResetChannels();
                OnPropertyChanged("ChannelCount");
            }
        }

        bool _hasCenter;

        /// <summary>
        /// A two-speaker limit overrides any request for true. _channels changes only when the flag
        /// actually changes, and the center is appended at the end, after any slots already
        /// present.
        /// </summary>
        public bool HasCenter
        {
            get { return _hasCenter; }
            set
            {
                if (_maximumSpeakers == 2)
                {
                    value = false;
                }
                if (_hasCenter != value)
                {
                    if (value)
                    {
                        _channels.Add(_center);
                    }
                    else
                    {
                        _channels.Remove(_center);
                    }
                }
                _hasCenter = value;
                OnPropertyChanged("HasCenter");
            }
        }

        bool _hasSurround;

        /// <summary>
        /// Same rules as HasCenter, for the surround pair, which is appended left then right.
        /// </summary>
        public bool HasSurround
        {
            get { return _hasSurround; }
            set
            {
                if (_maximumSpeakers == 2)
                {
                    value = false;
                }
                if (_hasSurround != value)
                {
                    if (value)
                    {
                        _channels.Add(_surroundL);
                        _channels.Add(_surroundR);
                    }
                    else
                    {
                        _channels.Remove(_surroundL);
                        _channels.Remove(_surroundR);
                    }
                }
                _hasSurround = value;
                OnPropertyChanged("HasSurround");
            }
        }
        #endregion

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

        private bool _soundTest = false;
        /// <summary>
        /// Turning the flag on or off starts or stops the test timer directly.
        /// </summary>
        public bool SoundTest
        {
            get { return _soundTest; }
            set
            {
                _soundTest = value;
                _testTimer.Enabled = _soundTest;
                OnPropertyChanged("SoundTest");
            }
        }

        public ICommand ShowGroupViewCommand { get; set; }
        public ICommand SetSurroundCommand { get; set; }

        private string _masterIP;
        public string MasterSpeakerIp
        {
            get { return _masterIP; }
            set { _masterIP = value; }
        }

        /// <summary>
        /// Like the next three command properties, each read builds a new command object, and the
        /// backing field keeps only the latest.
        /// </summary>
        private ICommand _incChannelCommand;
        public ICommand IncChannelCommand
        {
            get { return _incChannelCommand = new MVVM.Base.Command(IncChannel); }

        }

        private ICommand _decChannelCommand;
        public ICommand DecChannelCommand
        {
            get { return _decChannelCommand = new MVVM.Base.Command(DecChannel); }
        }

        private ICommand _leftScrollCommand;
        public ICommand LeftScrollCommand
        {
            get { return _leftScrollCommand = new MVVM.Base.Command(LeftScrollSpeaker); }
        }

        private ICommand _rightScrollCommand;
        public ICommand RightScrollCommand
        {
            get { return _rightScrollCommand = new MVVM.Base.Command(RightScrollSpeaker); }
        }

        /// <summary>
        /// Handles drops onto the group. The parameter may be a slot, given directly or as the
        /// first slot inside an enumerable, a device, or a MyPC song item, and each kind has its
        /// own block. The setter stores the parent command that device drops are forwarded to; it
        /// does not replace this relay command.
        /// </summary>
        private ICommand _objectDropCommand, _parentObjectDropCommand;
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(p =>
                {
                    SurroundChanelViewModel channel = p as SurroundChanelViewModel;
                    if (channel == null && IsMyPCActive)
                    {
                        try
                        {
                            // A parameter that is not an enumerable of objects throws on the cast.
                            // The exception is swallowed and channel stays null, so only the
                            // device and song checks below can act.
                            var enumerator = (IEnumerable<object>)p;
                            foreach (var item in enumerator)
                            {

                                if (item != null)
                                {
                                    channel = item as SurroundChanelViewModel;
                                    if (channel != null)
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                        catch (Exception)
                        {

                        }
                    }
                    if (channel != null)
                    {
                        // Dragging a non-master speaker out of its slot returns it to the pool.
                        // The master cannot leave this way, and nothing happens while IsMyPCActive
                        // is off.
                        if (!channel.IsMaster && IsMyPCActive)
                        {
                            _speakers.Add(channel.Speaker);
                            channel.Speaker = null;
                            OnPropertyChanged("IsScrollEnable");
                        }

                    }
                    // Outside edit mode, a dropped device goes to the parent handler as the pair
                    // of this group and the dropped device.
                    if (p is IDevice && _parentObjectDropCommand != null && !_editMode)
                    {
                        _parentObjectDropCommand.Execute(new IDevice[] { this, p as IDevice });
                    }
                    // A dropped song starts folder playback on the master; with no master the drop
                    // is ignored.
                    MyPcSongListItem song = p as MyPcSongListItem;
                    if (song != null && _master != null)
                    {
                        _master.Communicator.RequestsQueueManager.EnqueueRequest(
                        RequestsFactoryDms.SetFolderPlaybackControl(DmsHelper.DmsUid, song.ParentId, song.ObjectID, song.PlayIndex), ActionPriority.Normal);
                    }
                }));
            }
            set
            {
                _parentObjectDropCommand = value;
            }
        }


        private ICommand _toggleChannel;
        public ICommand ToggleChannel
        {
            get
            {
                // Available only while every slot in _channels holds a speaker.
                return _toggleChannel ?? (_toggleChannel = new MVVM.Base.Command(OnToggleMultichExecute, e => !_channels.Any(c => c.Speaker == null)));
            }
        }


        private ICommand _setEqualizeVolMultichCommand;
        public ICommand SetEqualizeVolMultichCommand
        {
            get
            {
                // Same availability rule as ToggleChannel.
                return _setEqualizeVolMultichCommand ?? (_setEqualizeVolMultichCommand = new MVVM.Base.Command(OnSetEqualizeVolMultichExecute, e => !_channels.Any(c => c.Speaker == null)));
            }
        }

        /// <summary>
        /// IsBusy is raised before any slot starts, so each slot's UpdateIsBusy callback can only
        /// lower it once all slots report ready.
        /// </summary>
        private void OnSetEqualizeVolMultichExecute(object obj)
        {
            IsBusy = true;
            foreach (var item in _channels)
            {
                item.SetEqualizeVolMultich(UpdateIsBusy);
            }
        }

        /// <summary>
        /// Shared rule of this and the next four methods: true only when a speaker is present and
        /// its name is longer than 10 characters, and false for an empty slot.
        /// </summary>
        public void ScrollTextVisibilityFr(IDevice FrSpk)
        {
            if (FrSpk != null && FrSpk.SpeakerName.Length > 10)
            {

                IsFrontRScrollVisible = true;
            }
            else
            {
                IsFrontRScrollVisible = false;
            }
        }
        public void ScrollTextVisibilityFl(IDevice FlSpk)
        {
            if (FlSpk != null && FlSpk.SpeakerName.Length > 10)
            {
                IsScrollVisibilityFL = true;
            }
            else
            {
                IsScrollVisibilityFL = false;
            }
        }
        public void ScrollTextVisibilityFront(IDevice FrontSpk)
        {
            if (FrontSpk != null && FrontSpk.SpeakerName.Length > 10)
            {
                IsScrollVisibilityFront = true;
            }
            else
            {
                IsScrollVisibilityFront = false;
            }
        }
        public void ScrollTextVisibilitySr(IDevice SrSpk)
        {
            if (SrSpk != null && SrSpk.SpeakerName.Length > 10)
            {
                IsScrollVisibilitySR = true;
            }
            else
            {
                IsScrollVisibilitySR = false;
            }
        }
        public void ScrollTextVisibilitySl(IDevice SlSpk)
        {
            if (SlSpk != null && SlSpk.SpeakerName.Length > 10)
            {
                IsScrollVisibilitySL = true;
            }
            else
            {
                IsScrollVisibilitySL = false;
            }
        }

        private string RenameToggledChannel
        {

            get { return toggledMain; }
            set
            {
                toggledMain = value;
                OnPropertyChanged("RenameToggledChannel");
            }
        }

        string toggledMain = "";
        /// <summary>
        /// Swaps the speakers of the front left and front right slots. The first "fr" or "fl" slot
        /// in _channels is remembered and swapped with the next one. The master flag follows the
        /// master speaker, and both scroll flags are recomputed; with only one front slot in
        /// _channels, nothing happens.
        /// </summary>
        private void OnToggleMultichExecute(object obj)
        {
            if (!_editMode)
            {
                SurroundChanelViewModel frChannel = null;
                foreach (var item in _channels)
                {
                    if (item.Channel.Equals("fr") || item.Channel.Equals("fl"))
                    {
                        if (frChannel == null)
                        {
                            frChannel = item;
                            continue;
                        }
                    }
                    if (item.Channel.Equals("fr") || item.Channel.Equals("fl"))
                    {
                        if (frChannel != null)
                        {
                            var tempSpeaker = item.Speaker;
                            item.Speaker = frChannel.Speaker;
                            frChannel.Speaker = tempSpeaker;
                            if (item.Channel.Equals("fr"))
                            {
                                ScrollTextVisibilityFr(item.Speaker);
                                ScrollTextVisibilityFl(frChannel.Speaker);
                            }
                            else
                            {
                                ScrollTextVisibilityFr(frChannel.Speaker);
                                ScrollTextVisibilityFl(item.Speaker);
                            }

                            if (item.IsMaster)
                            {
                                item.IsMaster = false;
                                frChannel.IsMaster = true;
                            }
                            else if (frChannel.IsMaster)
                            {
                                item.IsMaster = true;
                                frChannel.IsMaster = false;
                            }
                            break;
                        }
                    }
                }
            }
            else if (_editMode)
            {
                // In edit mode, each slot is first given the other through OnDrop, and only then
                // are the speakers and master flag swapped.
                SurroundChanelViewModel frChannel = null;
                foreach (var item in _channels)
                {
                    if (item.Channel.Equals("fr") || item.Channel.Equals("fl"))
                    {
                        if (frChannel == null)
                        {
                            frChannel = item;
                            continue;
                        }
                    }
                    if (item.Channel.Equals("fr") || item.Channel.Equals("fl"))
                    {
                        if (frChannel != null)
                        {
                            if (frChannel != null && frChannel != item)
                            {
                                frChannel.OnDrop(item);
                                item.OnDrop(frChannel);
                                var tempSpeaker = item.Speaker;
                                item.Speaker = frChannel.Speaker;
                                frChannel.Speaker = tempSpeaker;
                                if (item.IsMaster)
                                {
                                    item.IsMaster = false;
                                    frChannel.IsMaster = true;
                                }
                                else if (frChannel.IsMaster)
                                {
                                    item.IsMaster = true;
                                    frChannel.IsMaster = false;
                                }
                            }
                            if (item.Channel.Equals("fr"))
                            {
                                ScrollTextVisibilityFr(item.Speaker);
                                ScrollTextVisibilityFl(frChannel.Speaker);
                            }
                            else
                            {
                                ScrollTextVisibilityFr(frChannel.Speaker);
                                ScrollTextVisibilityFl(item.Speaker);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps concurrent slot callbacks from interleaving the readiness check and the IsBusy
        /// write.
        /// </summary>
        private readonly object equalizeLocker = new object();
        /// <summary>
        /// Keeps IsBusy true while any slot is not yet IsEqualizeVolMultichReady. Example: with
        /// three slots and one pending, it stays true.
        /// </summary>
        private void UpdateIsBusy()
        {
            lock (equalizeLocker)
            {
                IsBusy = _channels.Any(ch => !ch.IsEqualizeVolMultichReady);
            }
        }


        private ICommand _setUnGroupCommand;
        public ICommand UnGroupCommand
        {
            get
            {
                // After Yes in the confirmation dialog, the ungroup request goes to the master and
                // then to every occupied slot, so the master, which also sits in a slot, receives
                // it twice. Nothing is removed here; the list updates come from each device's
                // reply through OnUnGroup.
                return _setUnGroupCommand ?? (_setUnGroupCommand = new RelayCommand(p =>
                {
                    PopUpFactory.CreateQuestionDialogPopUp(new
                    PopUpModel(Common.Speaker_UnGroup, Common.SurroundExitMessage), Models.Enums.EPopUpActions.Yes | EPopUpActions.No,
                    () =>
                    {
                        if (_master != null)
                        {
                            _master.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup(), ActionPriority.Normal);
                        }
                        foreach (var item in _channels)
                        {
                            if (item.Speaker != null)
                            {
                                item.Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup(), ActionPriority.Normal);
                            }
                        }
                    });
                }));

            }
        }
        /// <summary>
        /// Speakers that were in slots when editing began; OnDone compares them with the final
        /// slots to find speakers to release.
        /// </summary>
        List<IDevice> _oldSpakers = new List<IDevice>();
        private ICommand _editCommand;
        public ICommand EditCommand
        {
            get
            {
                // Opens the modal SurroundWindow with this object as its data context and OnDone
                // as its completion action. Before showing it, the pool is rebuilt, the count
                // saved for CancelCommand, slot speakers recorded, and each slot put into edit.
                // ShowDialog blocks, so _editMode and the EditSurroundObject registration last
                // exactly as long as the window is open.
                return _editCommand ?? (_editCommand = new RelayCommand(p =>
                {
                    UpdateSpeakersCollection(_speakerList);
                    var surroundWindow = new SurroundWindow() { DataContext = this, ActionDone = OnDone };
                    SpeakerListViewModel.getInstance().EditSurroundObject = this;
                    _channelsCount = _channelCount;
                    _oldSpakers.Clear();
                    foreach (var item in _channels)
                    {
                        if (item.Speaker != null)
                        {
                            _oldSpakers.Add(item.Speaker);
                            ScrollTextVisibility(item);
                            // The channel and its communicator take the speaker's level now from the reply.
                            item.Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetChVolMultich());
                        }
                        item.BeginEdit();
                        // The master slot recomputes the limit by the same service-name rule as
                        // the constructor.
                        if (item.Speaker is BaseSpeakerViewModel && item.IsMaster)
                        {
                            ConnectionType masterType = (item.Speaker as BaseSpeakerViewModel).ConnectionSource.ConnectionType;
                            if (masterType == ConnectionType.wifi || masterType == ConnectionType.aux)
                            {
                                _maximumSpeakers = 2;
                            }
                            else
                            {
                                _maximumSpeakers = 5;
                            }
                            switch ((item.Speaker as BaseSpeakerViewModel).Player.ServiceName)
                            {
                                case "HTS": _maximumSpeakers = 5; break;
                                case "BDP": _maximumSpeakers = 5; break;
                                case "BT": _maximumSpeakers = 5; break;
                                case "Coaxial": _maximumSpeakers = 5; break;
                                case "HDMI": _maximumSpeakers = 5; break;
                                case "D.IN": _maximumSpeakers = 5; break;
                                case "Optical": _maximumSpeakers = 5; break;
                                case "Soundshare": _maximumSpeakers = 5; break;
                                case "TV": _maximumSpeakers = 5; break;
                                case "USB": _maximumSpeakers = 5; break;
                                default: _maximumSpeakers = 2; break;
                            }
                        }
                    }
                    _editMode = true;
                    // Stereo case, meaning a saved count of 2 or a two-speaker limit for a normal
                    // group. Dragging out of slots is allowed only if at least two list entries
                    // remain after excluding SoundBarViewModel ones. Example: three entries, one
                    // of them a SoundBarViewModel, leave 2, so IsMyPCActive turns on.
                    if (_channelsCount == 2 || (_maximumSpeakers == 2 && IsNotSoundBar))
                    {
                        int availableSpeakers = _speakerList.Speakers.Count;
                        foreach (IDevice s in _speakerList.Speakers)
                        {
                        if(s is SoundBarViewModel)
                        {
                            availableSpeakers--;

                        }
                        }
                        if (availableSpeakers < 2)
                        {
                            IsMyPCActive = false;
                        }
                        else { IsMyPCActive = true; }
                        IsStereo = false;
                    }
                    else if (_maximumSpeakers == 5 && IsNotSoundBar)
                    {
                        IsStereo = true;
                    }
                    // Sound bar groups always allow dragging out of slots.
                    if (!IsNotSoundBar)
                    {
                        IsMyPCActive = true;
                    }
                    surroundWindow.ShowDialog();
                    _editMode = false;
                    SpeakerListViewModel.getInstance().EditSurroundObject = null;
                }));
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // For a normal group, restores the saved count; through the setter this empties
                // all non-master slots into the pool. It then closes the window passed in, or else
                // the active SurroundWindow, and ends each slot's edit without committing.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(p =>
                {
                    SurroundWindow win = p as SurroundWindow;
                    if (IsNotSoundBar)
                    {
                        ChannelCount = _channelsCount;
                    }
                    if (win != null)
                    {
                        win.Close();
                    }
                    else
                    {
                        var s = Application.Current.Windows.OfType<SurroundWindow>().SingleOrDefault(x => x.IsActive);

                        if (s != null)
                            s.Close();
                    }
                    foreach (SurroundChanelViewModel item in _channels)
                    {
                        item.FinishEdit(false);
                    }
                }));

            }
        }


        private ICommand _volumeRefresh;
        public ICommand VolumeRefresh
        {
            get
            {
                // Each read builds a new command object.
                _volumeRefresh = new MVVM.Base.Command(ReSetMultiChVolume);
                return _volumeRefresh;
            }
        }


        private ICommand _setTestToneCommand;
        public ICommand SetTestToneCommand
        {
            get
            {
                // Each press restarts from the first slot and flips SoundTest, so a second press
                // during a test stops the timer.
                return _setTestToneCommand ?? (_setTestToneCommand = new RelayCommand(p =>
                {
                    _testedChanels = 0;
                    SoundTest = !SoundTest;

                }));
            }
        }


        /// <summary>
        /// Sets the channel volume of all five slot objects to 0, including slots not currently in
        /// _channels.
        /// </summary>
        private void ReSetMultiChVolume(object arg)
        {
            if (_frontL != null)
            {
                _frontL.ChannelVolume = 0;
            }
            if (_frontR != null)
            {
                _frontR.ChannelVolume = 0;
            }
            if (_center != null)
            {
                _center.ChannelVolume = 0;
            }
            if (_surroundL != null)
            {
                _surroundL.ChannelVolume = 0;
            }
            if (_surroundR != null)
            {
                _surroundR.ChannelVolume = 0;
            }

        }

        /// <summary>
        /// Raises the count by one within limits. The limit is the free pool size, or in edit mode
        /// the current count plus the pool minus one. The count must be 1 to 4, not above the
        /// limit, with _maximumSpeakers above 2. Example: editing with count 3 and one free speaker
        /// gives a limit of 3, so the count becomes 4.
        /// </summary>
        void IncChannel(object parameter)
        {
            if (_editMode)
            {
                ChannelEditVal = ChannelCount + _speakers.Count - 1;
            }
            else
            {
                ChannelEditVal = _speakers.Count;
            }
            if (ChannelCount > 0 && ChannelCount <= 4 && ChannelCount <= ChannelEditVal && _maximumSpeakers > 2)  
            {
                ChannelCount += 1;
            }
            OnPropertyChanged("IsScrollEnable");
        }
        /// <summary>
        /// Lowers the count by one, never below 2, and not at all under a two-speaker limit.
        /// </summary>
        void DecChannel(object parameter)
        {
            if (ChannelCount > 2 && _maximumSpeakers > 2)
            {
                ChannelCount -= 1;
            }
            OnPropertyChanged("IsScrollEnable");
        }
        /// <summary>
        /// Rotates the pool one place left, for example A, B, C, D becomes B, C, D, A. It acts only
        /// with more than three free speakers and while __scrollCount + 3 is below the pool size,
        /// so five speakers allow two left steps from the start. The result is written back item by
        /// item into the same collection instance.
        /// </summary>
        void LeftScrollSpeaker(object parameter)
        {
            var scrollNumbers = _speakers.Count;
            if (__scrollCount+3 < scrollNumbers && scrollNumbers > 3)
            {
                var objInc = 0;
                var tempSpeakerCollection = new ObservableCollection<IDevice>();
                for (int x = 0; x < scrollNumbers - 1; x++)
                {
                    tempSpeakerCollection.Insert(objInc, _speakers.ElementAt(x + 1));
                    objInc = objInc + 1;
                }
                tempSpeakerCollection.Insert(scrollNumbers - 1, _speakers.ElementAt(0));

                for (int i = 0; i < scrollNumbers; i++)
                {
                    _speakers.RemoveAt(i);
                    _speakers.Insert(i, tempSpeakerCollection.ElementAt(i));
                }
                __scrollCount++;
               
            }
        }

        /// <summary>
        /// The reverse rotation, for example B, C, D, A becomes A, B, C, D. It acts only while
        /// __scrollCount is above 0 and the pool has more than three speakers.
        /// </summary>
        void RightScrollSpeaker(object parameter)
        {
            var scrollNumbers = _speakers.Count;
            if (__scrollCount > 0  && scrollNumbers > 3)
            {
                var objInc = 0;
                var tempSpeakerCollection = new ObservableCollection<IDevice>();
                for (int x = 1; x < scrollNumbers; x++)
                {
                    tempSpeakerCollection.Insert(objInc, _speakers.ElementAt(x - 1));
                    objInc = objInc + 1;
                }
                tempSpeakerCollection.Insert(0, _speakers.ElementAt(scrollNumbers - 1));

                for (int i = 0; i < scrollNumbers; i++)
                {
                    _speakers.RemoveAt(i);
                    _speakers.Insert(i, tempSpeakerCollection.ElementAt(i));
                }
                __scrollCount--;
            }
            
        }

        /// <summary>
        /// Creates the shared drop command and the five slot objects with their channel codes. The
        /// center gets "c" for a non-sound-bar master, and "front" for a sound bar or when there is
        /// no master. For a sound bar master, the IsNotSoundBar setter runs here before the center
        /// and surround slots exist, and the first constructor sets it again afterwards.
        /// </summary>
        private void InitChannels()
        {
            _channelDropCommand = new RelayCommand(channelDropExecute);

            _frontL = new SurroundChanelViewModel("fl", Common.FrontLeft, _channelDropCommand);
            _frontR = new SurroundChanelViewModel("fr", Common.FrontRight, _channelDropCommand);

            if (Master != null)
            {
                IsNotSoundBar = !(Master is SoundBarViewModel || Master is JSoundBarViewModel || Master is HSoundBarViewModel);
                if (IsNotSoundBar)
                {
                    _center = new SurroundChanelViewModel("c", Common.Front, _channelDropCommand);
                }
                else
                {
                    _center = new SurroundChanelViewModel("front", Common.Front, _channelDropCommand);
                }
                
            }
            else
            {
                _center = new SurroundChanelViewModel("front", Common.Front, _channelDropCommand);
            }
                _surroundL = new SurroundChanelViewModel("rl", Common.SurroundLeft, _channelDropCommand);
            _surroundR = new SurroundChanelViewModel("rr", Common.SurroundRight, _channelDropCommand);
        }

        /// <summary>
        /// Returns the slot's IP, MAC and channel code, and stores the code in _masterChannel when
        /// the slot is the master. The slot must hold a speaker with a communicator.
        /// </summary>
        Tuple<string, string, string> GetChannelInfo(SurroundChanelViewModel channel)
        {
            if (channel.IsMaster)
            {
                _masterChannel = channel.Channel;
            }
            return new Tuple<string, string, string>(channel.Speaker.Communicator.Ip, channel.Speaker.SpeakerMAC, channel.Channel);
        }

        /// <summary>
        /// Lists IP, MAC and code for occupied non-master slots only; the master slot is left out,
        /// but its code is stored in _masterChannel.
        /// </summary>
        List<Tuple<string, string, string>> GetChannels()
        {
            List<Tuple<string, string, string>> mpl = new List<Tuple<string, string, string>>();
            foreach (SurroundChanelViewModel ch in _channels)
            {
                if (ch.IsMaster == false && ch.Speaker != null)
                {
                    mpl.Add(GetChannelInfo(ch));
                }

                if (ch.IsMaster == true)
                {
                    _masterChannel = ch.Channel;
                }
            }
            return mpl;
        }

        /// <summary>
        /// Reached from the slots through the shared drop command with a pair of devices: Item1
        /// goes back into the pool and Item2 is taken out. Any other parameter only refreshes
        /// IsScrollEnable.
        /// </summary>
        private void channelDropExecute(object p)
        {
            Tuple<IDevice, IDevice> sc = p as Tuple<IDevice, IDevice>;
            if (sc != null)
            {
                if (sc.Item1 != null)
                {
                    _speakers.Add(sc.Item1);
                }
                if (sc.Item2 != null)
                {
                    _speakers.Remove(sc.Item2);
                }
            }
            OnPropertyChanged("IsScrollEnable");
        }

        /// <summary>
        /// Resets all five slot objects, including ones not currently in _channels.
        /// </summary>
        private void ResetChannels()
        {
            ResetChannel(_frontL);
            ResetChannel(_frontR);
            ResetChannel(_center);
            ResetChannel(_surroundL);
            ResetChannel(_surroundR);
        }

        /// <summary>
        /// A master outside front left moves there along with its flag, and a non-master goes back
        /// to the pool. An empty slot, or a master already in front left, is left as is.
        /// </summary>
        void ResetChannel(SurroundChanelViewModel channel)
        {
            if (channel.Speaker != null)
            {
                if (channel.IsMaster)
                {
                    if (channel != _frontL)
                    {
                        _frontL.Speaker = channel.Speaker;
                        _frontL.IsMaster = true;
                        channel.Speaker = null;
                        channel.IsMaster = false;
                    }
                }
                else
                {
                    _speakers.Add(channel.Speaker);
                    channel.Speaker = null;
                }
            }
        }

        /// <summary>
        /// Completion action of the edit window. It returns at once without a master, and after
        /// showing the overlay if no slot is flagged master. Otherwise it sets the group name by
        /// the same rule as AddSpeaker and asks the master slot to create the multichannel group
        /// from all slots and the count.
        /// </summary>
        public void OnDone()
        {
            if (Master == null) return;
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            var chnnl = Channels.FirstOrDefault(ch => ch.IsMaster);
            if (chnnl == null)
                return;
            if (IsNotSoundBar)
            {
                chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + ChannelCount.ToString() + " Ch )";
            }
            else
            {
                if (Master != null && Master is BaseSpeakerViewModel && (((BaseSpeakerViewModel)Master).ModelName.Equals("HW-J8500") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-K650") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-K850") || ((BaseSpeakerViewModel)Master).ModelName.Equals("HW-J8500R")))
                {
                    chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + (ChannelCount + 2).ToString() + " Ch )";
                }
                else
                {
                    chnnl.GroupName = chnnl.Speaker.SpeakerName + "( " + (ChannelCount + 1).ToString() + " Ch )";
                }
            }

            // With a five-speaker limit during editing, the center code is made to match the
            // layout: "c" for a normal group, "front" for a sound bar.
            if (_maximumSpeakers == 5 && _editMode)
            {
                foreach (var item in Channels)
                {
                    if (item != null)
                    {
                        if ((item.Channel == "front") || (item.Channel == "c"))
                        {
                            if (IsNotSoundBar)
                            {
                                item.Channel = "c";
                            }
                            else
                            {
                                item.Channel = "front";
                            }
                        }
                    }
                }
            }
            chnnl.CreateMultichGroup(Channels.ToList(), ChannelCount);
            // On edit completion, slot speakers leave the list collections and each slot commits
            // its edit. The ungroup handler is removed and then added, so this step leaves one
            // subscription per slot speaker. Every slot must hold a speaker here.
            if (_editMode)
            {
                foreach (var item in _channels)
                {
                    if (_speakerList.Speakers.Contains(item.Speaker))
                    {
                        _speakerList.Speakers.Remove(item.Speaker);
                    }

                    if (_speakerList.ViewedSpeakers.Contains(item.Speaker))
                    {
                        _speakerList.ViewedSpeakers.Remove(item.Speaker);
                    }
                    item.FinishEdit(true);
                    item.Speaker.Communicator.SpeakerResponseEventProvider.OnUngroupResponse -= OnUnGroup;
                    item.Speaker.Communicator.SpeakerResponseEventProvider.OnUngroupResponse += OnUnGroup;
                }
                // Speakers present at the start of editing but no longer in any slot get an
                // ungroup request and return to the speaker list. Example: starting slots A, B, C
                // and final slots A, C, D release B.
                var speakersToDeselect = _oldSpakers.Except(_channels.Select(ch => ch.Speaker).ToList()).ToList();
                speakersToDeselect.ForEach(s =>
                {
                    s.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup(), ActionPriority.Normal);
                    _speakerList.AddSpeaker(s);
                });
                _oldSpakers.Clear();
                _speakerList.Surroundtimer.Start();
            }
        }

        /// <summary>
        /// Renames the group through the master slot using the parameter's string form; without a
        /// master slot it does nothing. The parameter must not be null.
        /// </summary>
        private void OnRenameSpeakerExecute(object obj)
        {
            var chnnl = Channels.FirstOrDefault(ch => ch.IsMaster);
            if (chnnl == null)
                return;

            chnnl.remaneGroup(obj.ToString());

        }

        public string SpeakerName
        {
            get { return _speakerName; }
            set
            {
                _speakerName = value;
                OnPropertyChanged("SpeakerName");
            }
        }

        private bool _isEditMode;
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                _isEditMode = value;
                OnPropertyChanged("IsEditMode");
            }
        }
        /// <summary>
        /// Returns the master's info list, or null without a master. When set, the master must be a
        /// BaseSpeakerViewModel.
        /// </summary>
        public List<WirelessAudio.Helpers.SpeakerInfo> SpeakerInfoList
        {
            get
            {
                return _master != null ? (_master as BaseSpeakerViewModel).SpeakerInfoList : null;
            }
        }
        private ICommand _editSpeakerNameCommand;
        public ICommand EditSpeakerNameCommand
        {
            get
            {
                // Only switches IsEditMode on.
                return _editSpeakerNameCommand ?? (_editSpeakerNameCommand = new RelayCommand(o =>
                {

                    IsEditMode = true;
                }));
            }
        }

        private ICommand _renameSpeakerCommand;
        public ICommand RenameSpeakerCommand
        {
            get
            {
                return _renameSpeakerCommand ?? (_renameSpeakerCommand = new STARelayCommand(OnRenameSpeakerExecute));
            }
        }
    }
}
