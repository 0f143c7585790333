/*
 * Presents a home-theatre unit as an IDevice and keeps its volume and mute state in step with the
 * device. HtsDevice holds the unit's MAC, IP, name and grouping flag, and it owns one
 * HtsVolumeViewModel. That view model is rebuilt each time GetCommunicator receives a
 * communicator, and it is disposed when the communicator is null or when the device is disposed.
 * HtsVolumeViewModel subscribes to the communicator's HTS volume and mute events and queues
 * initial queries. Setting Volume or Mute queues set requests. Level reports that echo a level
 * this view model sent are swallowed, so that a slider being dragged does not jump back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices.HTSDevice
{
    public class HtsDevice : ViewModelBase, IDevice
    {
        private IVolumeViewModel _volumeViewModel;
        private ISpeakerCommunicator _communicator;
        private string _speakerMac;
        private bool _isgrouped;

        public HtsDevice(string mac, string ip, string name)
        {
            _speakerMac = mac;
            SpeakerIp = ip;
            SpeakerName = name;
        }

        /// <summary>
        /// The old volume view model is disposed before it is replaced, which detaches its handlers
        /// from the previous communicator. Without this, two view models would both react to HTS
        /// events. Passing null leaves VolumeViewModel returning null.
        /// </summary>
        public void GetCommunicator(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;

            if (_communicator != null)
            {
                if (_volumeViewModel != null)
                {
                    _volumeViewModel.Dispose();
                }
                // Constructing the view model queues the initial volume and mute queries at once.
                _volumeViewModel = new HtsVolumeViewModel(communicator, _speakerMac);
            }
            else
            {
                if (_volumeViewModel != null)
                {
                    _volumeViewModel.Dispose();
                    _volumeViewModel = null;
                }
            }
        }

        public IVolumeViewModel VolumeViewModel
        {
            get { return _volumeViewModel; }
        }

        public ISpeakerCommunicator Communicator
        {
            get { return _communicator; }
        }

        public string SpeakerMAC
        {
            get { return _speakerMac; }
        }

        public string MasterSpeakerMac { get; set; }
        public string SpeakerIp { get; private set; }
        public string SpeakerName { get; private set; }
        public string MAC { get; private set; }
        public bool IsBusy { get; set; }

        public bool IsGrouped
        {
            get
            {
                return _isgrouped;
            }
            set
            {
                _isgrouped = value;
                // Of this class's state properties, only IsGrouped raises PropertyChanged.
                // Bindings to the auto-properties see new values only when they read the property
                // again.
                OnPropertyChanged("IsGrouped");
            }
        }

        public string MasterSpeakerIp { get; set; }
        public ICommand ObjectDropCommand { get; set; }
        public ICommand ShowGroupViewCommand { get; set; }
        public ICommand SetSurroundCommand { get; set; }

        private ICommand _showEqualizerCommand;


        public virtual ICommand ShowEqualizerCommand
        {
            get
            {
                // The command is created lazily on first read. Its can-execute predicate always
                // returns false, so bound controls stay disabled. The property is virtual, so a
                // subclass can supply a working command.
                return _showEqualizerCommand ??
                       (_showEqualizerCommand =
                           new RelayCommand(o => { }, o => false));
            }

        }

        /// <summary>
        /// Only the owned volume view model is released. The communicator is passed in from outside
        /// and is left untouched. Repeated calls do nothing, because of the null check.
        /// </summary>
        public void Dispose()
        {
            if (_volumeViewModel != null)
            {
                _volumeViewModel.Dispose();
                _volumeViewModel = null;
            }
        }
    }

    public class HtsVolumeViewModel : ViewModelBase, IVolumeViewModel
    {
        /// <summary>
        /// Exposed through MaxVolumeLevel for the UI. The Volume setter does not clamp to it.
        /// </summary>
        private const int HtsMaxVolumeLevel = 50;

        /// <summary>
        /// Levels this view model has sent but has not yet seen echoed back, oldest first.
        /// </summary>
        private readonly List<int> _volumeResponces;
        private bool _linked;
        private int _volume;
        private bool _mute;
        private ISpeakerCommunicator _communicator;
        private readonly string _htsMac;

        public HtsVolumeViewModel(ISpeakerCommunicator masterCommunicator, string htsMac)
        {
            _communicator = masterCommunicator;
            _htsMac = htsMac;
            _volumeResponces = new List<int>();
            // These subscriptions are removed in Dispose, and each must stay paired with its
            // removal there.
            _communicator.SpeakerResponseEventProvider.OnHtsMuteStatus += OnHtsMuteStatus;
            _communicator.SpeakerResponseEventProvider.OnHtsVolumeLevel += OnHtsVolumeLevel;
            //Full responce request
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetHtsVolume(_htsMac), ActionPriority.Normal, false);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetHtsMute(_htsMac), ActionPriority.Normal, false);
        }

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

        private void OnHtsVolumeLevel(XElement parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // A volume report is passed to ProcessVolumeResponce, where it is either matched
            // against pending sends or applied.
            int level = XmlServiceHelper.GetIntValue(parameter, "volume");
            ProcessVolumeResponce(level);
        }

        private void OnHtsMuteStatus(XElement parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // Mute becomes true only when the value is "on"; any other value means unmuted. Volume
            // is also raised so that bindings depending on both properties refresh.
            _mute = XmlServiceHelper.GetElementValue(parameter, "mute") == "on";
            OnPropertyChanged("Mute");
            OnPropertyChanged("Volume");
        }

        /// <summary>
        /// Example: sending 10, 12 and 15 leaves [10,12,15]. A report of 12 is found at index 1,
        /// and RemoveRange(0,2) leaves [15], so the displayed 15 is kept. A report of 20 is not in
        /// the list, so it is applied as the new volume. With duplicates, IndexOf finds the first
        /// one: for [10,12,10], a report of 10 removes only that first entry.
        /// </summary>
        private void ProcessVolumeResponce(int level)
        {
            if (_volumeResponces.Contains(level))
            {
                int index = _volumeResponces.IndexOf(level);
                _volumeResponces.RemoveRange(0, index + 1);
            }
            else
            {
                // A level report that is not an echo is taken as the device's real state, so it
                // also clears mute.
                _mute = false;
                _volume = level;
                OnPropertyChanged("Mute");
                OnPropertyChanged("Volume");
            }
        }

        public int Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;

                // The level is recorded before the request is queued, so the device's echo finds
                // it in the list. The true flag lets the queue filter identical set requests.
                _volumeResponces.Add(_volume);
                SendRequestUic(RequestsFactoryUic.SetHtsVolume(_htsMac, _volume), ActionPriority.Normal, true);
                OnPropertyChanged("Volume");

                // Changing the volume while muted clears only the local flag and its binding. No
                // mute request is queued here.
                if (!_mute)
                {
                    return;
                }

                _mute = false;
                OnPropertyChanged("Mute");
            }
        }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                // The device takes mute as the text "on" or "off".
                SendRequestUic(RequestsFactoryUic.SetHtsMute(_htsMac, _mute ? "on" : "off"), ActionPriority.Normal, false);
                OnPropertyChanged("Mute");
            }
        }

        public int MaxVolumeLevel
        {
            get { return HtsMaxVolumeLevel; }
        }

        public ISpeakerCommunicator Communicator
        {
            get { return _communicator; }
        }

        private void SendRequestUic(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// Detaching both handlers stops a discarded view model from reacting to later HTS events.
        /// The null check makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_communicator != null)
            {
                _communicator.SpeakerResponseEventProvider.OnHtsMuteStatus -= OnHtsMuteStatus;
                _communicator.SpeakerResponseEventProvider.OnHtsVolumeLevel -= OnHtsVolumeLevel;
                _communicator = null;
            }
        }
    }
}
