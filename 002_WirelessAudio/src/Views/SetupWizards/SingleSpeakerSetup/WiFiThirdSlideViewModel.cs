/*
 * Moves the PC onto the speaker's setup Wi-Fi and waits until the speaker answers. The constructor
 * subscribes to address changes and starts a worker that shows an overlay, checks for a wireless
 * adapter, and calls connectionStart for up to about a minute; on failure it goes to RetryConnect.
 * Each address change runs a callback that records the gateway or DHCP server address of a
 * wireless interface whose SSID matches a speaker name. The first such event starts a poller that
 * checks that address for up to 120 seconds, stores it as the device IP and moves on to the Type B
 * slide. The static counter makes sure only one poller starts per construction.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    using HttpSocketLibrary;
    using MVVM.Base;
    using PrimitivesMVVM;
    using Models.Enums;
    using System;
    using System.Linq;    
    using System.Net;
    using System.Net.NetworkInformation;    
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using WirelessAudio.Helpers;

    public class WiFiThirdSlideViewModel : BaseSlideViewModel, IDisposable
    {
        #region Private members

        private ISocketService _socketService;
        private readonly object _lock = new object();
        /// <summary>
        /// Static, so all instances share it; each constructor resets it to 0, which lets the next
        /// address change start a poller.
        /// </summary>
        private static int counter;
        /// <summary>
        /// Set when connectSpeakerSSID succeeds and leaves its overlay open for the poller to close.
        /// </summary>
        private volatile bool _overlayLeftToPoller;
        private string ssid;
        /// <summary>
        /// Written by the address-change callback and read by the polling thread; stays null until
        /// a speaker network provides an address.
        /// </summary>
        private IPAddress nowConnectedGateway;
        private bool _isNextButtonEnabled;
        
        private ICommand _commandResolveNavigate;
        /// <summary>
        /// The slide that created this one, passed in as sender.
        /// </summary>
        private SlideTypes _slideForBackNavigtion;

        #endregion

        #region Constructors

        public WiFiThirdSlideViewModel(ViewModelBase connectionModel,  INavigationService navigation,ISocketService socketService, SlideTypes sender) : base(connectionModel,navigation)
        {
            // Subscribed before the worker starts, so the address change caused by joining the
            // speaker network is not missed.
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
            _socketService = socketService;
            _slideForBackNavigtion = sender;
            counter = 0;
            // Runs off the UI thread because connectionStart can sleep 12 × 5 s; all UI work
            // inside is sent through Dispatcher.Invoke.
            Thread th = new Thread(() =>
                {
                    connectSpeakerSSID();

                });

            th.Start();
        }

        #endregion

        #region Thread 4

        /// <summary>
        /// Polls up to 60 times, 2 s apart, for about 120 s in total. Each round sleeps even when
        /// no gateway is known yet.
        /// </summary>
        private void waitForAppCoreToReload()
        {
            Thread th = new Thread(() =>
                {
                    bool isDeviceFound = false;
                    for (int i = 0; i < 60; i++)
                    {
                        if (nowConnectedGateway != null)
                        {
                            // Invoke blocks this thread until isDeviceFound returns on the UI
                            // thread, so the result is ready when it is checked below.
                            Application.Current.Dispatcher.Invoke(new Action(delegate()
                                {
                                    isDeviceFound = _socketService.isDeviceFound(nowConnectedGateway.ToString());
                                }));
                            if (isDeviceFound)
                            {
                                // Saved in the shared connection model so later slides talk to
                                // this address.
                                this.ConnectionModel.IP = nowConnectedGateway.ToString();
                                break;
                            }
                        }
                        Thread.Sleep(2000);
                    }
                    // Unsubscribed whether or not the device was found, so later address changes
                    // no longer update the gateway.
                    NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
                    if (isDeviceFound)
                    {
                        IsNextButtonEnabled = true;
                        Application.Current.Dispatcher.Invoke(new Action(delegate()
                            {                                
                                // Undoes what connectSpeakerSSID did (overlay shown, topmost off)
                                // before moving on.
                                PopUpFactory.TransparentWindowClose();
                                setWindowTopProp(true);                                
                                OnExecuteCommandResolveNavigate(null);
                            }));
                    }
                    else
                    {
                        writeLogs();
                        if (_overlayLeftToPoller)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(delegate()
                                {
                                    PopUpFactory.TransparentWindowClose();
                                    setWindowTopProp(true);
                                }));
                            Navigate(SlideTypes.RetryConnect, null);
                        }
                    }
                });

            th.Start();
        }

        private void writeLogs()
        {
        }

        #endregion

        #region Thread 3

        /// <summary>
        /// Raised by NetworkChange on a background thread, possibly several times while the adapter
        /// reconnects. Each run can overwrite nowConnectedGateway.
        /// </summary>
        private void NetworkAddressChangedCallback(object sender, EventArgs e)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface n in nics)
            {
                if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (n.OperationalStatus == OperationalStatus.Up)
                    {
                        // The SSID comes from WLANUtility rather than from n, so every wireless
                        // interface is checked against the same SSID.
                        ssid = WLANUtility.GetConnectedWiFiSSID();
                        if (!string.IsNullOrEmpty(ssid) && isSSIDvalid(ssid))
                        {
                            // Uses the first default gateway; only when there is none does it fall
                            // back to the first DHCP server address.
                            if (n.GetIPProperties().GatewayAddresses.FirstOrDefault() != null)
                            {
                                nowConnectedGateway = n.GetIPProperties().GatewayAddresses.FirstOrDefault().Address;
                            }
                            else if (n.GetIPProperties().DhcpServerAddresses.Count > 0)
                            {
                                nowConnectedGateway = n.GetIPProperties().DhcpServerAddresses.FirstOrDefault();
                            }
                        }
                    }
                }
                // Runs on the first pass of the loop even when no interface matched, so the poller
                // can start before a gateway is known and then waits for later events to fill it
                // in.
                if (Interlocked.CompareExchange(ref counter, 1, 0) == 0)
                {
                    waitForAppCoreToReload();
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Check whether SSID belongs to speaker AP
        /// </summary>
        /// <param name="SSID">What is SSID value?</param>
        internal static bool isSSIDvalid(string SSID)
        {
            // Returns true if any one fixed speaker network pattern matches as a substring, prefix
            // or suffix. The comparisons are case-sensitive.
            bool output = false;
            output |= SSID.Contains("[Quavilor] M3");
            output |= SSID.Contains("[Quavilor] M5");
            output |= SSID.Contains("[Quavilor] M7");
            output |= SSID.Contains("[Quavilor] M9");
            output |= SSID.Contains("[Quavilor]Soundbar");
            output |= SSID.Contains("[Quavilor]Link Mate");
            output |= SSID.Contains("Quavilor_Speaker2013");
            output |= SSID.StartsWith("Quavilor Wireless Audio");
            output |= SSID.EndsWith("Quavilor Audio Setup");

            return output;
        }

        /// <summary>
        /// Raises a change notification; it is set to true only after the device has answered.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get
            {
                return _isNextButtonEnabled;
            }

            set
            {
                _isNextButtonEnabled = value;
                OnPropertyChanged("IsNextButtonEnabled");
            }
        }

        #endregion
      
        #region Thread 2

        /// <summary>
        /// Makes up to 12 attempts 5 s apart, about 60 s in total. Each attempt calls
        /// GetAvailableWiFiSSID and, when that returns true, reads the helper's connected flag.
        /// </summary>
        private bool connectionStart()
        {
            bool output = false;
            for (int i = 0; i < 12; i++)
            {
                if (WLANUtility.GetAvailableWiFiSSID("", ""))
                {
                    if (WLANUtility.getSSIDConnected())
                    {
                        output = true;
                        lock (_lock)
                        {
                            // The flag is cleared right after a true read, so one connection is
                            // reported only once.
                            WLANUtility.setSSIDConnected(false);
                            WLANUtility.cleanUp();
                        }
                        break;
                    }
                }
                if (output == true)
                {
                    break;
                }
                // Cleans up after each failed attempt before the 5 s wait.
                WLANUtility.cleanUp();
                System.Threading.Thread.Sleep(5000);
            }
            return output;
        }

        private void connectSpeakerSSID()
        {
            // Without any network the method skips everything and goes straight to RetryConnect
            // without showing the overlay.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                bool isWlanModuleAvailable = false;

                Application.Current.Dispatcher.Invoke(new Action(delegate()
                {
                    // Topmost is turned off while the overlay covers the window during connecting.
                    setWindowTopProp(false);
                    PopUpFactory.TransparentWindowOverlay(EPopUpActions.None);
                }));                

                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Any wireless adapter counts here, whether it is up or not.
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        isWlanModuleAvailable = true;
                    }
                }

                if (!isWlanModuleAvailable)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate()
                    {
                        PopUpFactory.TransparentWindowClose();
                        setWindowTopProp(true);
                    }));                    

                    Navigate(SlideTypes.RetryConnect, null);
                    return;
                }

                String SSIDinUse = WLANUtility.GetConnectedWiFiSSID();
                // Remembers the network the PC is on now, but only when it is not a speaker
                // network.
                if (!(string.IsNullOrEmpty(SSIDinUse)) && !isSSIDvalid(SSIDinUse))
                {
                    SetApNameConnected(SSIDinUse);
                }

                bool isConnect = connectionStart();                

                // Success needs both a reported connection and a current SSID that matches a
                // speaker network. The overlay then stays open and the poller later closes it and
                // navigates.
                if (isConnect && isSSIDvalid(WLANUtility.GetConnectedWiFiSSID()))
                {
                    WLANUtility.cleanUp();
                    _overlayLeftToPoller = true;
                    return;
                }
                else
                {
                    // On failure the overlay is closed and control falls through to RetryConnect
                    // below.
                    WLANUtility.cleanUp();
                    Application.Current.Dispatcher.Invoke(new Action(delegate()
                    {
                        PopUpFactory.TransparentWindowClose();
                        setWindowTopProp(true);                        
                    }));
                }
            }

            Navigate(SlideTypes.RetryConnect, null);
            return;
        }

        #endregion

        #region Unused - Directly get gateway

        private IPAddress GetCurrentGateWay()
        {
            counter++;
            NetworkInterface nifaces = null;
            NetworkInterface[] allifaces = null;

            lock (_lock)
            {
                allifaces = NetworkInterface.GetAllNetworkInterfaces();
                if (allifaces != null)
                {
                    nifaces = allifaces.FirstOrDefault(ni =>
                        (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        && (ni.OperationalStatus == OperationalStatus.Up));
                }
            }

            if (nifaces == null) { return null; /* nothing on air */ }

            GatewayIPAddressInformation nGtwAddress = null;

            lock (_lock)
            {
                var nProperties = nifaces.GetIPProperties();
                GatewayIPAddressInformationCollection nAddressCollection = null;
                if (nProperties != null)
                {
                    nAddressCollection = nProperties.GatewayAddresses;
                }
                if (nAddressCollection != null)
                {
                    nGtwAddress = nAddressCollection.FirstOrDefault();
                }
            }

            if (nGtwAddress != null)
            {
                return nGtwAddress.Address;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created lazily and cached. The poller also calls its handler directly with null.
        /// </summary>
        public ICommand CommandResolveNavigate
        {
            get
            {
                if (_commandResolveNavigate == null)
                {
                    _commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate);
                }
                return _commandResolveNavigate;
            }
        }

        private void OnExecuteCommandResolveNavigate(object obj)
        {
            // Moves on to the Type B slide once the speaker has answered.
            Navigate(SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide,null);
        }

        public SlideTypes SlideForBackNavigtion
        {
            get { return _slideForBackNavigtion; }
            // The setter raises a change notification; the constructor sets the field directly.
            set
            {
                _slideForBackNavigtion = value;
                OnPropertyChanged("SlideForBackNavigtion");
            }
        }

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            // Removing a new delegate works because delegates compare equal by target and method,
            // so this removes the handler added in the constructor.
            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkAddressChangedCallback);
        }        

        #endregion
    }
}
