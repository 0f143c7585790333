/*
 * Presents a hub as an IDevice whose speaker members are mostly inert, and reads and writes its
 * Wi-Fi band through its own HubDeviceSocketClass. GetWifiBand queries the hub on a background
 * thread and copies the decoded band into HubWifimode. The Auto, Two and Five commands only pick a
 * band locally. SaveWifiHubMode then sends the picked band on another background thread and shows
 * a toast. Both threads take _bandLock, so a read and a save never use the socket helper at the
 * same time; the helper shares its events and buffers between calls. The communicator supplies
 * only the MAC and IP at construction.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.ViewModels;
using System.Threading;

namespace WirelessAudio.Devices.HUBDevice
{
    internal class HubDeviceViewModel : ViewModelBase, IDevice
    {
        private IVolumeViewModel _volumeViewModel;
        private ISpeakerCommunicator _communicator;
        private string _speakerMac;

        private ICommand _showEqualizerCommand;

        private WifiHubMode _hubwifimode;

        private ICommand _autoCommand;

        private ICommand _twoCommand;

        private ICommand _fiveCommand;

        private ICommand _saveWifiHubMode;
        public HubDeviceSocketClass Socketfowirelessband = new HubDeviceSocketClass();
        /// <summary>
        /// Serialises the socket exchanges started by GetWifiBand and SaveWifiBand.
        /// </summary>
        private readonly object _bandLock = new object();

        public HubDeviceViewModel(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            // _speakerMac must be set before SpeakerName is derived from SpeakerMAC, which yields
            // "Hub :" followed by the MAC.
            _speakerMac = communicator.DeviceInfo.MAC;
            SpeakerIp = communicator.DeviceInfo.IP;
            // The Wi-Fi band page and the multiroom overview list a hub by this name.
            SpeakerName = SpeakerMAC;
            
        }

        public void GetWifiBand()
        {
            // A new thread starts on each call, so the caller is not held up by the blocking
            // socket exchange and its 1.5 s of pauses. HubWifimode, and its PropertyChanged event,
            // are then set from that background thread.
            Thread B = new Thread(() =>
            {
                lock (_bandLock) if (Socketfowirelessband != null)
                {
                    Socketfowirelessband.ClientSockGetMode(SpeakerIp);
                    // ClientSockGetMode has already set this event before returning, so this wait
                    // returns immediately.
                    Socketfowirelessband.receivingDone.WaitOne();
                    // Only the three known bands are copied across. Any other value leaves
                    // HubWifimode unchanged.
                    switch (Socketfowirelessband._wifimode)
                    {
                        case WifiHubMode.WifiAutoMode:
                            HubWifimode = WifiHubMode.WifiAutoMode;
                            break;
                        case WifiHubMode.WifiTwopointFourMode:
                            HubWifimode = WifiHubMode.WifiTwopointFourMode;
                            break;
                        case WifiHubMode.WifiFiveMode:
                            HubWifimode = WifiHubMode.WifiFiveMode;
                            break;
                    }

                }
            });
            B.SetApartmentState(ApartmentState.STA);
            B.Start();

           }

        public void GetCommunicator(ISpeakerCommunicator communicator)
        {
        }

        public void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {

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
            // The MAC is prefixed with "Hub :", so the value is not a bare MAC address.
            get { return "Hub :" + _speakerMac; }
        }

        public string HubIp { get; private set; }
        public string SpeakerName { get; private set; }
        public string MAC { get; private set; }
        public bool IsBusy { get; set; }
        public string MasterSpeakerIp { get; set; }
        public string MasterSpeakerMac { get; set; }
        public bool IsGrouped { get; set; }
        public string SpeakerIp { get; private set; }
        public ICommand ObjectDropCommand { get; set; }
        public ICommand ShowGroupViewCommand { get; set; }
        public ICommand SetSurroundCommand { get; set; }

        public WifiHubMode HubWifimode
        {
            get
            {
                return _hubwifimode;
            }
            set
            {
                _hubwifimode = value;
                OnPropertyChanged("HubWifimode");
            }
        }

        public virtual ICommand ShowEqualizerCommand
        {
            get
            {
                return _showEqualizerCommand ??
                       (_showEqualizerCommand =
                           new RelayCommand(o => { }, o => false));
            }

        }

        /// <summary>
        /// Each band command is created lazily and only sets HubWifimode. Nothing reaches the hub
        /// until SaveWifiHubMode runs.
        /// </summary>
        public ICommand AutoCommand
        {
            get
            {
                return _autoCommand ??
                       (_autoCommand =
                           new RelayCommand(e => AutoExecute()));
            }
        }

        public ICommand TwoCommand
        {
            get
            {
                return _twoCommand ??
                       (_twoCommand =
                           new RelayCommand(e => TwoGHZExecute()));
            }
        }

        public ICommand FiveCommand
        {
            get
            {
                return _fiveCommand ??
                       (_fiveCommand =
                           new RelayCommand(e => FiveGHZExecute()));
            }
        }

        public ICommand SaveWifiHubMode
        {
            get
            {
                return _saveWifiHubMode ??
                       (_saveWifiHubMode =
                           new RelayCommand(e => SaveWifiBand()));
            }
        }

        protected void AutoExecute()
        {
            HubWifimode = WifiHubMode.WifiAutoMode;
        }

        protected void TwoGHZExecute()
        {
            HubWifimode = WifiHubMode.WifiTwopointFourMode;
        }

        protected void FiveGHZExecute()
        {
            HubWifimode = WifiHubMode.WifiFiveMode;
        }

        /// <summary>
        /// The lock covers only the switch statement, so a concurrent read waits for the socket
        /// call but not for the toast. The toast appears only after the set call, including its 2 s
        /// pause for the two- and five-band modes, has returned.
        /// </summary>
        protected void SaveWifiBand()
        {
            Thread C = new Thread(() =>
            {
                lock (_bandLock) switch (HubWifimode)
                {


                    case WifiHubMode.WifiAutoMode:
                        {
                            Socketfowirelessband.ClientSockSetAutoMode(SpeakerIp);
                            break;
                        }
                    case WifiHubMode.WifiTwopointFourMode:
                        {
                            Socketfowirelessband.ClientSockSetTwoMode(SpeakerIp);
                            break;
                        }
                    case WifiHubMode.WifiFiveMode:
                        {
                            Socketfowirelessband.ClientSockSetFiveMode(SpeakerIp);

                            break;
                        }
                }



                Rect workingArea = SystemParameters.WorkArea;
                // Example: for a work area whose right edge is at 1920, the toast's x position is
                // 1920/2 - 120 = 840.
                int toastXloc = (int)(workingArea.Right / 2) - 120;

                PopUpFactory.ToastMessage(Common.HTS_SID_RECONNECTING_TO_HUB, 5000, toastXloc, 260);
            });

            C.SetApartmentState(ApartmentState.STA);
            C.Start();
        }


        public void Dispose()
        {
        }
    }
}
