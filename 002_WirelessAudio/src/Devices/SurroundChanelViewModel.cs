/*
 * Represents one surround-sound channel slot: its assigned speaker device, channel id and name,
 * group name, master flag and per-channel volume. User actions become requests enqueued on the
 * speaker's communicator queue. Assigning Speaker moves the subscriptions for three device
 * response events from the old device to the new one, so device replies update TestSound,
 * ChannelVolume and the equalize-ready flag. The master slot's CreateMultichGroup drives the group
 * setup for every slot. BeginEdit and FinishEdit bracket an edit so that a failed edit restores
 * the previous speaker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;

using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices
{
    public class SurroundChanelViewModel : ViewModelBase, ISurroundChannelInfo
    {
        /// <summary>
        /// Receives a Tuple of (previous speaker, dropped device) when a device is dropped on a
        /// non-master slot.
        /// </summary>
        private ICommand _baseDropCommand;
        /// <summary>
        /// Speaker captured by BeginEdit and restored by FinishEdit(false).
        /// </summary>
        private IDevice _oldSpeaker;
        /// <summary>
        /// One-shot callback set by SetEqualizeVolMultich, invoked and cleared by the next volume
        /// level response.
        /// </summary>
        private Action _setEqualizeVolMultichCallBack;

        private string _groupName;
        private string _channel;
        private string _channelName;
        private IDevice _speaker;
        private bool _isMaster;
        private bool _testSound;
        private bool _hasSpeaker;
        private int _channelVolume;
        private ICommand _volumeRefresh;
        private ICommand _setTestToneCommand;
        private ICommand _objectDropCommand;
        private ICommand _setsingleTestToneCommand;

        /// <summary>
        /// Volumes sent by the ChannelVolume setter that the device has not yet echoed back.
        /// OnChVolMultich uses this list to tell echoes of its own sets from changes made
        /// elsewhere.
        /// </summary>
        private readonly List<int> _volumeResponces = new List<int>();

        public SurroundChanelViewModel(string channel, string channelName, ICommand baseDropCommand)
        {
            _channel = channel;
            _channelName = channelName;
            _baseDropCommand = baseDropCommand;
        }

        public void BeginEdit()
        {
            _oldSpeaker = _speaker;
        }

        /// <summary>
        /// Restores through the Speaker setter so event subscriptions and change notifications
        /// follow. _oldSpeaker is cleared either way, so FinishEdit(false) without a prior
        /// BeginEdit sets Speaker to null.
        /// </summary>
        public void FinishEdit(bool succsess)
        {
            if (!succsess)
            {
                Speaker = _oldSpeaker;
            }

            _oldSpeaker = null;
        }      

        /// <summary>
        /// Expects Speaker to be assigned. The callback runs later, from OnVolumeLevelResponse, not
        /// when the request is sent.
        /// </summary>
        public void SetEqualizeVolMultich(Action callBack)
        {
            // Cleared before the request is queued, so the flag can only become true from a
            // response to this request.
            IsEqualizeVolMultichReady = false;
            _setEqualizeVolMultichCallBack = callBack;
            Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetEqualizeVolMultich());
        }

        /// <summary>
        /// Updates the local name first, then sends it to the device. Expects _speaker to be set.
        /// </summary>
        public void remaneGroup(string groupName)
        {
            GroupName = groupName;

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetGroupName(groupName));
        }

        /// <summary>
        /// Acts only on the master slot with a connected speaker. Order: the group name goes to the
        /// master, then each sub joins on its own speaker's queue. Next the master sends the full
        /// group definition listing every slot and the selected source. Finally a SelectSpk request
        /// is queued at Normal priority.
        /// </summary>
        public void CreateMultichGroup(List<SurroundChanelViewModel> channels, int index)
        {
            if(!IsMaster || _speaker == null || _speaker.Communicator == null)
            {
                return;
            }

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetGroupName(GroupName));

            // JoinMultichGroup returns early for the master and for slots without a speaker, so
            // the list may include this slot.
            foreach(SurroundChanelViewModel channel in channels)
            {
                channel.JoinMultichGroup(this, index);
            }

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(
                                RequestsFactoryUic.SetMultichGroup(index, _speaker.SpeakerMAC, GroupName,_channel,
                                _channelVolume, channels.OfType<ISurroundChannelInfo>().ToList(), getSourceInfoType() ));

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SelectSpk(), ActionPriority.Normal);
        }

        /// <summary>
        /// The sub sends the master's IP, MAC and group name together with its own channel and
        /// volume.
        /// </summary>
        public void JoinMultichGroup(SurroundChanelViewModel master, int index)
        {
            if(IsMaster || _speaker == null || _speaker.Communicator == null || master == null || master.Speaker == null)
            {
                return;
            }

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(
                                    RequestsFactoryUic.SetMultichGroupSub(index, master.Speaker.SpeakerIp, master.Speaker.SpeakerMAC, master.GroupName, _channel, _channelVolume));
        }

        #region Properties

        public bool IsEqualizeVolMultichReady
        {
            get;
            private set;
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
            }
        }

        public string Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;                
            }
        }

        public string ChannelName
        {
            get { return _channelName; }
        }

        /// <summary>
        /// The old device's events are detached before replacing it, so its replies stop updating
        /// this slot.
        /// </summary>
        public IDevice Speaker
        {
            get { return _speaker; }
            set
            {
                if(_speaker != null)
                {
                    _speaker.Communicator.SpeakerResponseEventProvider.OnTesttoneChVolMultich -= OnTesttoneChVolMultich;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnChVolMultich -= OnChVolMultich;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse -= OnVolumeLevelResponse;
                }

                _speaker = value;

                if (_speaker != null)
                {
                    _speaker.Communicator.SpeakerResponseEventProvider.OnTesttoneChVolMultich += OnTesttoneChVolMultich;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnChVolMultich += OnChVolMultich;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse += OnVolumeLevelResponse;

                    if (_speaker.Communicator != null)
                    {
                        // Goes through the ChannelVolume setter, so a differing stored volume is
                        // sent back out and recorded as pending. Example: slot at 10, new device's
                        // communicator at 15 gives _channelVolume 15, the list gains 15, and a
                        // SetChVolMultich(15) request is queued.
                        ChannelVolume = _speaker.Communicator.ChannelVolume;
                    }
                }

                HasSpeaker = _speaker != null;
                // HasSpeaker changed, so command CanExecute states are asked to re-evaluate.
                CommandManager.InvalidateRequerySuggested();
                OnPropertyChanged("Speaker");
                OnPropertyChanged("SpeakerState");
            }
        }

        /// <summary>
        /// Empty takes precedence over TestSound, which takes precedence over Assigned. The Speaker
        /// and TestSound setters raise this property's change.
        /// </summary>
        public int SpeakerState
        {
            get
            {
                if(HasSpeaker == false)
                {
                    return (int)SpeakerButton.ButtonState.Empty;
                }
                else if(TestSound == true)
                {
                    return (int)SpeakerButton.ButtonState.TestSound;
                }
                else
                {
                    return (int)SpeakerButton.ButtonState.Assigned;
                }
            }
        }

        public bool IsMaster
        {
            get { return _isMaster; }
            set
            {
                _isMaster = value;
                OnPropertyChanged("IsMaster");
            }
        }

        public bool TestSound
        {
            get { return _testSound; }
            set
            {
                _testSound = value;
                OnPropertyChanged("TestSound");
                OnPropertyChanged("SpeakerState");
            }
        }

        public bool HasSpeaker
        {
            get { return _hasSpeaker; }
            set
            {
                _hasSpeaker = value;
                OnPropertyChanged("HasSpeaker");
            }
        }

        /// <summary>
        /// A new value is stored only when it differs and a communicator exists. Otherwise it is
        /// dropped with no notification. Each accepted value is recorded as pending before the
        /// request is queued.
        /// </summary>
        public int ChannelVolume
        {
            get { return _channelVolume; }
            set
            {
                if (_channelVolume != value)
                {
                    if (_speaker != null && _speaker.Communicator != null)
                    {
                        _channelVolume = value;
                        _volumeResponces.Add(_channelVolume);

                        _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetChVolMultich(_channelVolume));
                        OnPropertyChanged("ChannelVolume");
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no speaker is assigned; SpkMacAddr does the same.
        /// </summary>
        public string SpkIp
        {
            get
            {
                if (_speaker == null)
                {
                    return string.Empty;
                }

                return _speaker.Communicator.Ip;
            }            
        }

        public string SpkMacAddr
        {
            get
            {
                if (_speaker == null)
                {
                    return string.Empty;
                }

                return _speaker.Communicator.Mac;
            }
        }

        public ICommand VolumeRefresh
        {
            get { return _volumeRefresh; }
            set { }
        }

        /// <summary>
        /// Marks the slot as testing and asks the device to position itself on this channel. The
        /// flag clears after 2.5 seconds, or earlier when the device's test-tone reply arrives.
        /// </summary>
        public ICommand SetTestToneCommand
        {
            get
            {
                return _setTestToneCommand ?? (_setTestToneCommand = new RelayCommand(async p =>
                {
                    TestSound = true;
                    if (_speaker != null)
                    {
                        _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.PositionedSpkInGroupMultiCh(_channel));
                    }

                    await Task.Delay(2500);
                    TestSound = false;
                }));
            }
        }

        /// <summary>
        /// Queues a fresh channel-volume read, then positions this slot's speaker on source's
        /// channel. After that it updates scroll text on the edit surround object if present,
        /// otherwise on the other surround object.
        /// </summary>
        public void OnDrop(SurroundChanelViewModel source)
        {
            if(_speaker == null ||  source == null)
            {
                return;
            }

            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetChVolMultich());                        
            _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.PositionedSpkInGroupMultiCh(source.Channel));

            if (SpeakerListViewModel.getInstance().EditSurroundObject != null)
            {
                SpeakerListViewModel.getInstance().EditSurroundObject.ScrollTextVisibility(source);
            }
            else if (SpeakerListViewModel.getInstance().getSurroundObject != null)
            {
                SpeakerListViewModel.getInstance().getSurroundObject.ScrollTextVisibility(source);
            }
        }

        /// <summary>
        /// The drop parameter is either a device or another channel slot. A device dropped on a
        /// non-master slot is reported to the base command and then assigned. A master slot keeps
        /// its speaker, but OnDrop still runs.
        /// </summary>
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(p =>
                {
                    IDevice device = p as IDevice;
                    if (device != null)
                    {
                        if (IsMaster == false)
                        {
                            Tuple<IDevice, IDevice> tmp = new Tuple<IDevice, IDevice>(Speaker, device);
                            _baseDropCommand.Execute(tmp);
                            Speaker = device;
                        }
                        OnDrop(this);
                    }
                    else
                    {
                        // Before the swap, each slot's current speaker is positioned on the
                        // channel it is about to move to. The speakers are then exchanged through
                        // the setters.
                        SurroundChanelViewModel channel = p as SurroundChanelViewModel;
                        if (channel != null && channel != this)
                        {
                            channel.OnDrop(this);
                            this.OnDrop(channel);
                            var oldSpeaker = this.Speaker;
                            this.Speaker = channel.Speaker;
                            channel.Speaker = oldSpeaker;
                            // The master flag moves with the speaker. Whichever slot receives the
                            // former master's speaker becomes master.
                            if (this._isMaster)
                            {
                                this.IsMaster = false;
                                channel.IsMaster = true;
                            }
                            else if (channel.IsMaster)
                            {
                                this.IsMaster = true;
                                channel.IsMaster = false;
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Returns null when the speaker is not a BaseSpeakerViewModel.
        /// </summary>
        private SourceInfo getSourceInfoType()
        {
            return (_speaker as BaseSpeakerViewModel)?.ConnectionSource.SelectedSource;          
        }

        /// <summary>
        /// Behaves the same as SetTestToneCommand.
        /// </summary>
        public ICommand SetSingleTestToneCommand
        {
            get
            {
                return _setsingleTestToneCommand ?? (_setsingleTestToneCommand = new RelayCommand(async p =>
                {
                    TestSound = true;
                    if (_speaker != null)
                    {
                        _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.PositionedSpkInGroupMultiCh(_channel));
                    }
                    await Task.Delay(2500);
                    TestSound = false;
                }));
            }
        }

        #endregion

        #region Player Events

        /// <summary>
        /// The device reply ends the test state before the 2.5-second delay does.
        /// </summary>
        private void OnTesttoneChVolMultich(XElement e)
        {
            TestSound = false;
        }

        /// <summary>
        /// If the reported value is pending, it and all older pending values are discarded without
        /// being applied. Example: sent 10, 12, 14 gives [10, 12, 14]; a reply of 12 leaves [14],
        /// and the volume stays 14. A value not in the list is an outside change. It is written to
        /// the field directly, so no request is sent back.
        /// </summary>
        private void OnChVolMultich(XElement e)
        {
            int responseVal = XmlServiceHelper.GetIntValue(e, "channelvolume");

            if (_volumeResponces.Contains(responseVal))
            {
                int responceIndex = _volumeResponces.IndexOf(responseVal);

                _volumeResponces.RemoveRange(0, responceIndex + 1);
            }
            else
            {
                _channelVolume = XmlServiceHelper.GetIntValue(e, "channelvolume");
                OnPropertyChanged(nameof(ChannelVolume));
            }  
        }

        #endregion

        /// <summary>
        /// Acts only while a callback is pending. The ready flag is set before the call so the
        /// callback sees true. Clearing the callback afterwards makes later responses no-ops.
        /// </summary>
        private void OnVolumeLevelResponse(XElement obj)
        {
            if (_setEqualizeVolMultichCallBack != null)
            {
                IsEqualizeVolMultichReady = true;
                _setEqualizeVolMultichCallBack.Invoke();
                _setEqualizeVolMultichCallBack = null;
            }
        }
    }
}
