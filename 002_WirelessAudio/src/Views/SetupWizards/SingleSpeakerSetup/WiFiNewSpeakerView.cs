/*
 * Watches for the PC to join the speaker's setup hotspot and then confirms that the speaker can be
 * reached there. The constructor records the current SSID and Wi-Fi gateway and subscribes to
 * address changes. Each address change recomputes nowConnectedGateway when the connected SSID
 * matches a known hotspot name, and the first change also starts a polling thread. That thread
 * checks the gateway for the speaker and, on success, stores the address in ConnectionModel.IP and
 * navigates onward; on failure it rescans Wi-Fi and moves to the retry slide.
 */
using MVVM.Base;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    class WiFiNewSpeakerView : BaseSlideViewModel, IDisposable
    {

        private ISocketService _socketService;
        /// <summary>
        /// Taken around the adapter queries in the constructor and in GetCurrentGateWay. The
        /// address-change callback and the polling thread read and write the gateway fields without
        /// it.
        /// </summary>
        private object _lock = new object();
        private bool _isConnectVisible = false;
        private AppCoreSpace.AppCore _appCore = null;
        private bool _isNextButtonEnabled = false;
        private string ssid = null;

        /// <summary>
        /// Static, so every instance shares it. The constructor resets it to 0, and the first
        /// address-change callback sets it to 1, which limits the polling thread to one start.
        /// </summary>
        private static int counter = 0;

        private IPAddress connectedAPgateway = null;
        private IPAddress nowConnectedGateway = null;

        public WiFiNewSpeakerView(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, SlideTypes sender)
            : base(connectionModel, navigation)
        {
            // Records the SSID that is connected right now through the shared base-class setter.
            BaseSlideViewModel.SetApNameConnected(WLANUtility.GetConnectedWiFiSSID());
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
            _socketService = socketService;
            lock (_lock)
                getConnectedAPGateway();
            counter = 0;
            _slideForBackNavigtion = sender;

        }

        public bool IsConnectVisibile
        {
            get { return _isConnectVisible; }
            set
            {
                _isConnectVisible = value;
                OnPropertyChanged("IsConnectVisibile");
            }
        }

        private AppCoreSpace.AppCore AppCore
        {
            get
            {
                return _appCore ?? (_appCore = new AppCoreSpace.AppCore(new AppCoreSpace.AppCoreInfo
                {
                    ClientUUID = Guid.NewGuid().ToString(),
                    ClientArea = "AREA_US",
                    ClientName = "Wireless Audio",
                    ClientVersion = "1.0"
                }));
            }
        }

        private void waitForAppCoreToReload()
        {
            // Runs the wait off the UI thread. The overlay, window and device-check calls are
            // marshalled with Dispatcher.Invoke, which blocks until the UI thread has run them.
            Thread connectionThread = new Thread(() =>
            {
                bool isDeviceFound = false;
                IsConnectVisibile = true;
                Application.Current.Dispatcher.Invoke(()=>
                {
                    setWindowTopProp(false);
                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowOverlay(Models.Enums.EPopUpActions.None, null);
                });


                // Up to 60 tries with a 2000 ms sleep after each miss, about two minutes in total.
                // nowConnectedGateway is read fresh on every pass, so a gateway found by a later
                // address change is picked up.
                for (int i = 0; i < 60; i++)
                {
                    IPAddress gateway = nowConnectedGateway;
                    if (gateway != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Because Invoke is synchronous, isDeviceFound holds this result
                            // before the check below.
                            isDeviceFound = _socketService.isDeviceFound(gateway.ToString());

                        });
                        if (isDeviceFound)
                        {
                            // The gateway's text form becomes the address that the other wizard
                            // view models pass to GetWizardSocketCommands.
                            ConnectionModel.IP = gateway.ToString();
                            break;
                        }
                    }
                    Thread.Sleep(2000);
                }
                // Stops address updates once the wait ends, whatever the outcome. Dispose removes
                // the same handler again, which has no effect if it is already gone.
                NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
                if (isDeviceFound)
                {
                    IsNextButtonEnabled = true;
                    Application.Current.Dispatcher.Invoke(() =>
                     {
                         WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
                         setWindowTopProp(true);
                         OnExecuteCommandResolveNavigate(null);
                     });
                }
                else
                {
                    writeLogs();
                    WLANUtility.ReScanWiFi();
                    CommandNavigate.Execute(SlideTypes.RetryConnect);
                }
                // Runs after either outcome, so the overlay is closed and setWindowTopProp(true)
                // is applied on the failure path too, where the success branch has not done it.
                IsConnectVisibile = false;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    setWindowTopProp(true);
                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
                });
            });
            connectionThread.Start();

        }

        private void writeLogs()
        {
        }

        private bool isSSIDvalid(string SSID)
        {
            bool issiidvalid = false;
            // Each line is a case-sensitive substring, prefix or suffix test OR-ed into the
            // result, and one match is enough. Example: any SSID ending with the setup suffix
            // passes, whatever comes before it. Callers must pass a non-null string, since
            // Contains throws on null.
            issiidvalid |= SSID.Contains("[Quavilor] M3");
            issiidvalid |= SSID.Contains("[Quavilor] M5");
            issiidvalid |= SSID.Contains("[Quavilor] M7");
            issiidvalid |= SSID.Contains("[Quavilor] M9");
            issiidvalid |= SSID.Contains("[Quavilor]Soundbar");
            issiidvalid |= SSID.Contains("[Quavilor]Link Mate");
            issiidvalid |= SSID.Contains("Quavilor_Speaker2013");
            issiidvalid |= SSID.StartsWith("Quavilor Wireless Audio");
            issiidvalid |= SSID.EndsWith("Quavilor Audio Setup");
            return issiidvalid;
        }
        public bool IsNextButtonEnabled
        {
            get { return _isNextButtonEnabled; }
            set
            {
                _isNextButtonEnabled = value;
                OnPropertyChanged("IsNextButtonEnabled");
            }
        }

        private void NetworkAddressChangedCallback(object sender, EventArgs e)
        {

            // For every Wi-Fi adapter that is up and connected to a matching hotspot SSID, the
            // first gateway is taken, or the first DHCP server when there is no gateway. With
            // several such adapters, the last one wins.
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface nic in adapters)
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && nic.OperationalStatus == OperationalStatus.Up)
                {
                    ssid = WLANUtility.GetConnectedWiFiSSID();
                    if (!string.IsNullOrEmpty(ssid) && isSSIDvalid(ssid))
                    {
                        if (nic.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>() != null)
                         {
                             nowConnectedGateway = (nic.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>()).Address;
                         }
                         else
                         {
                             nowConnectedGateway = nic.GetIPProperties().DhcpServerAddresses.FirstOrDefault<IPAddress>();
                         }
                    }
                }
                // Sits inside the loop but outside the adapter test, so the very first callback
                // starts the polling thread even before a hotspot is seen. Later callbacks only
                // refresh nowConnectedGateway for that thread.
                if (Interlocked.CompareExchange(ref counter, 1, 0) == 0)
                {
                    waitForAppCoreToReload();
                }                                    
            }
        }

        private void getConnectedAPGateway()
        {
            // Same adapter walk as the callback but without the SSID test. The gateway, or the
            // DHCP server if there is no gateway, of the last Wi-Fi adapter that is up ends up in
            // connectedAPgateway; the field stays null when no such adapter exists.
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface nic in adapters)
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && nic.OperationalStatus == OperationalStatus.Up)
                {
                    if (nic.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>() != null)
                    {
                        connectedAPgateway = (nic.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>()).Address;
                    }
                    else
                    {
                        connectedAPgateway = nic.GetIPProperties().DhcpServerAddresses.FirstOrDefault<IPAddress>();
                    }
                }
            }
        }

        private IPAddress GetCurrentGateWay()
        {
            counter = counter + 1;
            NetworkInterface valid = null;
            lock (_lock)
                valid = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(ni => (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && ni.OperationalStatus == OperationalStatus.Up));

            if (valid == null)
                return null;

            lock (_lock)
            {
                if (valid.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>() != null)
                {
                    IPAddress address = (valid.GetIPProperties().GatewayAddresses.FirstOrDefault<GatewayIPAddressInformation>()).Address;
                }
                else
                {
                    valid.GetIPProperties().DhcpServerAddresses.FirstOrDefault<IPAddress>();
                }
            }
            return null;
        }

        private ICommand _commandResolveNavigate;
        public ICommand CommandResolveNavigate { get { return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate)); } }
        private void OnExecuteCommandResolveNavigate(object obj)
        {
            Navigate(SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide);
        }

        private SlideTypes _slideForBackNavigtion;
        public SlideTypes SlideForBackNavigtion
        {
            get { return _slideForBackNavigtion; }
            set
            {
                _slideForBackNavigtion = value;
                OnPropertyChanged("SlideForBackNavigtion");
            }
        }

        public void Dispose()
        {
            // Removes the subscription in case the view is disposed before the polling thread has
            // removed it.
            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
        }
    }
}
