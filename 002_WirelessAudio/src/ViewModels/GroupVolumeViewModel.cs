/*
 * Gives a speaker group, one master plus slaves, a single volume and mute state. Setting Volume
 * moves each speaker by the same fraction, either of its headroom up to its own maximum or of its
 * current level down to zero. Every value sent is recorded per speaker: home-theatre units are
 * keyed by MAC, other speakers by IP. When a volume response matches a recorded value it is
 * accepted as an echo. When it does not match, the speaker was changed some other way, so the
 * group level is recalculated as the average. Group mute is true only while every member reports
 * muted. Adding or removing a slave recalculates the average maximum and volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Devices.HTSDevice;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Helpers;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.ViewModels
{
    public class GroupVolumeViewModel : ViewModelBase, IVolumeViewModel, IDisposable
    {
        #region Private Members

        private readonly    IDevice                                 _master;
        /// <summary>
        /// For each speaker key, the volumes sent but not yet echoed back, in the order they were
        /// sent.
        /// </summary>
        private readonly    Dictionary<string, List<int>>           _speakersVolumeResponces;
        private readonly    List<IDevice>                           _slaveSpeakers;

        /// <summary>
        /// The group volume before the latest change. It is the baseline that sets how far each
        /// speaker moves.
        /// </summary>
        private             int                                     _oldVolumeLevel;
        private             bool                                    _linked;
        private             int                                     _maxVolumeLevel;
        private             int                                     _volume;
        private             bool                                    _mute;
        private readonly    ISpeakerCommunicator                    _communicator;

        #endregion

        //----------------------------> Constructors <----------------------------//
        public GroupVolumeViewModel(IDevice master)
        {
            _master                   = master;
            _communicator = master.Communicator;
            _slaveSpeakers            = new List<IDevice>();
            _speakersVolumeResponces = new Dictionary<string, List<int>>();
            SubscribeEvents(master);
            // The master is always keyed by its IP. Its entry exists from construction, so its
            // responses can be matched straight away.
            _speakersVolumeResponces.Add(master.SpeakerIp, new List<int>());
            // Starts as the master's own maximum and becomes the average maximum once slaves join.
            _maxVolumeLevel           = _master.VolumeViewModel.MaxVolumeLevel;
            _volume                   = _master.VolumeViewModel.Volume;
            _oldVolumeLevel           = _volume;
        }

        //----------------------------> Properties <----------------------------//
        public bool Linked
        {
            get
            {
                return _linked;
            }
            set
            {
                _linked = value;
                OnPropertyChanged("Linked");
            }
        }
        public int MaxVolumeLevel
        {
            get
            {
                return _maxVolumeLevel;
            }
            set
            {
                _maxVolumeLevel = value;
                OnPropertyChanged("MaxVolumeLevel");
            }
        }
        public int Volume
        {
            get
            {
               return _volume;
            }

            set
            {
                // Setting the same value does nothing, so no requests are sent and nothing is
                // recorded.
                if (_volume != value)
                {
                    _volume = value;

                    // Must run before _oldVolumeLevel is updated, because the scaling needs both
                    // the old and the new level.
                    ChangeVolumeForAllSpeakers(_volume, _oldVolumeLevel);
                    _oldVolumeLevel = _volume;

                    OnPropertyChanged("Volume");

                    // Changing the volume clears the group mute flag only here. No unmute request
                    // is sent by this setter.
                    if (_mute)
                    {
                        _mute = false;
                        OnPropertyChanged("Mute");
                    }
                }
            }
        }
        public bool Mute
        {
            get
            {
                return _mute;
            }

            set
            {
                if (_mute != value)
                {
                    _mute = value;
                    // Sends the requests first, then notifies the view.
                    SendMuteResponce(_mute);
                    OnPropertyChanged("Mute");
                }
            }
        }
        public ISpeakerCommunicator Communicator
        {
            get
            {
                return _communicator;
            }
        }

        //----------------------------> Methods <----------------------------//
        public void AddSlaveSpeker(IDevice slave)
        {
            SubscribeEvents(slave);
            _slaveSpeakers.Add(slave);
            // Home-theatre units are keyed by MAC because their volume responses carry htsmacaddr,
            // not speakerip. Dictionary.Add throws ArgumentException when the key is already
            // present.
            _speakersVolumeResponces.Add(slave is HtsDevice ? slave.SpeakerMAC : slave.SpeakerIp, new List<int>());
            SetMaxGroupVolumeLevel();

            // The new member changes the average, so the group volume is recalculated. The
            // master's current mute is then pushed to every member, so the new slave matches it.
            SetGroupVolumeLevel();
            SendMuteResponce(_master.VolumeViewModel.Mute);
        }
        public void RemoveSleaveSpeaker(IDevice slave)
        {
            UnSubscribeEvents(slave);
            _slaveSpeakers.Remove(slave);
            // Removing a key that is not present returns false and does not throw.
            _speakersVolumeResponces.Remove(slave is HtsDevice? slave.SpeakerMAC : slave.SpeakerIp);
            SetMaxGroupVolumeLevel();
            SetGroupVolumeLevel();
        }

        //----------------------------> Private <----------------------------//
        private void SendMuteResponce(bool muteValue)
        {
            // The master is muted by a request on its own communicator. Slaves go through their
            // view models' Mute setter.
            _master.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMute(muteValue? "on" : "off"), ActionPriority.Normal, false);
            foreach (var s in _slaveSpeakers)
            {
                s.VolumeViewModel.Mute = muteValue;
            }
        }

        private void ChangeSpeakerVolume(IDevice device, double newValue, double oldValue)
        {
            if (device == null)
            {
                return;
            }

            // Up example, with max 30, old 10, new 20: divider = 10 / (30 - 10) = 0.5, so a
            // speaker at 16 with max 30 goes to 16 + 14 * 0.5 = 23. Down example, with old 20, new
            // 10: divider = -10 / 20 = -0.5, so a speaker at 16 goes to 8.
            double masterVolUp = oldValue;
            double masterVol = newValue;
            double masterMax = _maxVolumeLevel;
            double masterDiff = masterVol - masterVolUp;
            double divider = masterDiff;
            if (masterVol > masterVolUp)
            {
                divider /= (masterMax - masterVolUp);
            }
            else
            {
                // Going down, the fraction is taken of the old group level, so each speaker drops
                // by the same share of its current volume.
                divider /= masterVolUp;
            }

            double volume = device.VolumeViewModel.Volume;
            if (masterVol > masterVolUp)
            {
                volume += (device.VolumeViewModel.MaxVolumeLevel - volume) * divider;
            }
            else
            {
                volume += (volume) * divider;
            }

            // Math.Round rounds halves to even by default, so 22.5 becomes 22 and 23.5 becomes 24.
            device.VolumeViewModel.Volume = (int)Math.Round(volume);
            var key = device is HtsDevice ? device.SpeakerMAC : device.SpeakerIp;
            // The same rounded value is recorded, so the speaker's echo can be recognised later. A
            // device whose key was never registered throws KeyNotFoundException here.
            _speakersVolumeResponces[key].Add((int)Math.Round(volume));
        }
        private void ChangeVolumeForAllSpeakers(double newValue, double oldValue)
        {
            ChangeSpeakerVolume(_master, newValue, oldValue);
            // The master is changed first, then the slaves in the order they joined.
            _slaveSpeakers.ForEach(s => ChangeSpeakerVolume(s, newValue, oldValue));
        }

        /// <summary>
        /// The group mute is rebuilt from the mute state held by the master and each slave view
        /// model. One unmuted member is enough to make the group unmuted.
        /// </summary>
        private void MuteStatusResponse(XElement parameter)
        {
            List<bool> muteResponceValues = new List<bool>()
            {
                _master.VolumeViewModel.Mute
            };
            muteResponceValues.AddRange(_slaveSpeakers.Select(o => o.VolumeViewModel.Mute));
            if (muteResponceValues.TrueForAll(o => o))
            {
                _mute = true;
                OnPropertyChanged("Mute");
            }
            else
            {
                _mute = false;
                OnPropertyChanged("Mute");
            }
            muteResponceValues.Clear();
        }
        private void VolumeLevelResponse(XElement parameter)
        {
            if (parameter == null)
            {
                return;
            }


            // A non-empty htsmacaddr marks a home-theatre response, which is matched by MAC. All
            // other responses are matched by speakerip.
            string htsdeviceMac = XmlServiceHelper.GetElementValue(parameter, "htsmacaddr");
            int volume = XmlServiceHelper.GetIntValue(parameter, "volume");

            if (!string.IsNullOrEmpty(htsdeviceMac))
            {
                //if this is a htsdeviec
                //search responces by mac adress
                ProcessVolumeResponce(volume, htsdeviceMac);
            }
            else
            {
                //if not, assume that this is a reguler speaker
                //search responces by ip
                string fromIp = XmlServiceHelper.GetElementValue(parameter, "speakerip");
                ProcessVolumeResponce(volume, fromIp);
            }
        }
        private void ProcessVolumeResponce(int volume, string key)
        {
            // A key with no entry, such as a response from a speaker that is not in the group,
            // throws KeyNotFoundException.
            List<int> partnersResponces = _speakersVolumeResponces[key];
            if (partnersResponces.Contains(volume))
            {
                int index = partnersResponces.IndexOf(volume);
                // Drops the matched value and every earlier pending one. For example, pending [12,
                // 15, 18] and a response of 15 leave [18].
                partnersResponces.RemoveRange(0, index + 1);
            }
            else
            {
                // A value that was never sent means the speaker changed by other means, so the
                // group level is recalculated from the members' current volumes.
                SetGroupVolumeLevel();
            }
        }

        private void SubscribeEvents(IDevice device)
        {
            if (device is HtsDevice)
            {
                // Home-theatre units report through the master's communicator, so their handlers
                // attach to the master's HTS events once, however many such units are in the group.
                if (!_slaveSpeakers.Any(s => s is HtsDevice && s != device))
                {
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsMuteStatus += MuteStatusResponse;
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsVolumeLevel += VolumeLevelResponse;
                }
            }
            else
            {
                device.Communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse += VolumeLevelResponse;
                device.Communicator.SpeakerResponseEventProvider.OnMuteStatusResponse += MuteStatusResponse;
            }
        }
        private void UnSubscribeEvents(IDevice device)
        {
            if (device is HtsDevice)
            {
                if (!_slaveSpeakers.Any(s => s is HtsDevice && s != device))
                {
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsMuteStatus -= MuteStatusResponse;
                    _master.Communicator.SpeakerResponseEventProvider.OnHtsVolumeLevel -= VolumeLevelResponse;
                }
            }
            else
            {
                device.Communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse -= VolumeLevelResponse;
                device.Communicator.SpeakerResponseEventProvider.OnMuteStatusResponse -= MuteStatusResponse;
            }
        }

        private void SetMaxGroupVolumeLevel()
        {
            double max = _master.VolumeViewModel.MaxVolumeLevel;
            foreach (IDevice s in _slaveSpeakers)
            {
                max += s.VolumeViewModel.MaxVolumeLevel;
            }
            // The group maximum is the rounded average. For example, maxima 30, 30 and 40 give 100
            // / 3 = 33.3, so 33.
            MaxVolumeLevel = (int)Math.Round(max / (_slaveSpeakers.Count + 1));
        }
        private void SetGroupVolumeLevel()
        {
            double med = _master.VolumeViewModel.Volume;
            foreach (IDevice s in _slaveSpeakers)
            {
                med += s.VolumeViewModel.Volume;
            }
            // The average of the master and all slaves. With no slaves, it is the master's own
            // volume.
            double vol = med / (_slaveSpeakers.Count + 1);
            _mute = false;

            // The cast truncates instead of rounding, so volumes 10 and 11 give 10.5 and then 10.
            // Setting the old level too makes the next change scale from this value.
            _volume = (int)vol;
            _oldVolumeLevel = _volume;

            // Fields are written directly and then notified, bypassing the Volume and Mute
            // setters, so no requests go to the speakers.
            OnPropertyChanged("Mute");
            OnPropertyChanged("Volume");
        }

        public void Dispose()
        {
            // The master's entry and subscriptions are released here, together with the slaves'
            // subscriptions.
            foreach (IDevice slave in _slaveSpeakers.ToList())
            {
                UnSubscribeEvents(slave);
                _slaveSpeakers.Remove(slave);
            }
            _speakersVolumeResponces.Remove(_master.SpeakerIp);
            UnSubscribeEvents(_master);
        }
    }
}
