/*
 * Sets up the media server's window and keeps the server in step with the network.
 * DMSApplication_Startup stores the current IPv4 address and MAC, creates the main window,
 * subscribes to the OS network events and tries to add inbound firewall rules on a background
 * task. The address-change and availability-change handlers compare the live interfaces with the
 * stored pair and start, restart or stop the server through DmsServerController, using the path
 * list and content type held by MainViewModel. Two flags are shared between the handlers and
 * background tasks: isAvailableChange mutes address events for three seconds after an availability
 * event, and cancelTask lets a reconnect cancel a pending delayed stop.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using WirelessAudio.Logging;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.View;
using WirelessAudio.DMS.Moduls;

namespace WirelessAudio.DMS
{
    public class DMSApp
    {
        private const string APPLICATION_UUID = "DMSSettigs - 924DB299-F066-46AE-A05C-232F00B71439";

        /// <summary>
        /// Set to true by each availability event and reset to false by a task 3000 ms later. While
        /// it is true, OnNetworkAddressChanged returns at once, so the availability handler alone
        /// decides what happens to the server in that window.
        /// </summary>
        private bool isAvailableChange = false;

        /// <summary>
        /// Holds IsAvailable from the latest availability event. The delayed-stop task reads it
        /// after its 10 s wait and skips the stop when it is true.
        /// </summary>
        private bool cancelTask = false;

        /// <summary>
        /// Stays null until DMSApplication_Startup has run, so ShowDMS must not be called before
        /// it.
        /// </summary>
        public Window MainWindow { get; set; }

        public DMSApp()
        {
        }

        public void DMSApplication_Startup()
        {
            // The pair is stored before the network events are subscribed, so IsIPChanged has a
            // baseline. With no stored pair, every check reports a change.
            SaveCurrentNetworkSettings();

            Logger.GetLogger.Debug("----------------------------------------------------------------------------------------------------------------------------------");
            Logger.GetLogger.Debug(String.Format("Application start version - {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            Logger.GetLogger.Debug("----------------------------------------------------------------------------------------------------------------------------------");
            MainWindow = new MainWindow();

            // Keeps App.IsDMSMainWindowVisible matching the window's real visibility from here on.
            MainWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);

            // The window is centred only while the stored application info is still the default.
            // Otherwise WindowStartupLocation is left as the window itself sets it.
            if (WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.ApplicationInfo.Instance.IsDefauls == true)
            {
                MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(OnNetworkAvailabilityChanged);
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(OnNetworkAddressChanged);

            // Off the start's thread: adding a rule needs administrator rights, and a refusal must not stop the start.
            Task.Factory.StartNew(AddRuleToFirewall);
        }

        public void ShowDMS()
        {
            // Topmost is set after Show, so the shown window stays above ordinary windows until
            // something clears the flag.
            MainWindow.Show();
            MainWindow.Topmost = true;
        }

        void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For IsVisible, e.NewValue is a boxed bool, so the cast holds.
            App.IsDMSMainWindowVisible = (bool)e.NewValue;
        }

        /// <summary>
        /// The last stored IPv4 address and MAC, both as strings. SaveCurrentNetworkSettings writes
        /// them and IsIPChanged reads them.
        /// </summary>
        private string _ip = null;
        private string _mac = null;

        /// <summary>
        /// The pending delayed-stop task. It is kept here so that a second disconnect does not
        /// start another stop while this one is still running.
        /// </summary>
        private Task _availableIsFalse;

        private bool _firstTime = false;


        void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // An availability event in the last three seconds has already decided what the server
            // does, so address events are ignored until then.
            if (isAvailableChange)
            {
                return;
            }

            // Nothing happens while the stored pair still matches an active interface. Otherwise
            // the new pair is stored before the restart, so that later events compare against it.
            if (IsIPChanged())
            {
                SaveCurrentNetworkSettings();
                Logger.GetLogger.Debug("Network address was changed, so DMS server must be restarted");
                DmsServerController.Instance.RestartAsync(MainViewModel.Instance.Model.PathsList,
                                                          MainViewModel.Instance.Model.ContentType,
                                                          false);
            }
        }

        void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The value is true on reconnect and false on disconnect. A stop task that is already
            // sleeping reads it when it wakes.
            cancelTask = e.IsAvailable;
            isAvailableChange = true;//for address register

            // Same address and MAC as before: the code polls every 100 ms until any Stopping phase
            // ends. It starts the server only if it then reads Stopped, so a running server is
            // left alone.
            if (!IsIPChanged())
            {
                while (DmsServerController.Instance.ServerStatus == DMSServerStatus.Stopping)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);

                if (DmsServerController.Instance.ServerStatus == DMSServerStatus.Stopped)
                {
                    DmsServerController.Instance.StartAsync(MainViewModel.Instance.Model.PathsList, MainViewModel.Instance.Model.ContentType);
                }

                // After three seconds the address-event mute is lifted. The return skips the
                // restart and stop logic below.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(3000);
                    isAvailableChange = false;
                });
                return;
            }

            // Reached only when the pair differs. On reconnect the new pair is stored and the
            // server is restarted.
            if (e.IsAvailable) { SaveCurrentNetworkSettings();}

            if (e.IsAvailable)
            {
                DmsServerController.Instance.RestartAsync(MainViewModel.Instance.Model.PathsList,
                                                          MainViewModel.Instance.Model.ContentType,
                                                          false);
            }
            else
            {
                // On disconnect, a stop is scheduled 10 s later unless the previous stop task is
                // still Running, which covers its sleep. A new Task is built each time because a
                // Task that has already been started cannot be started again.
                if (_availableIsFalse == null || _availableIsFalse.Status != TaskStatus.Running)
                {
                    InitializeTask();
                    _availableIsFalse.Start();
                }
            }

            // Lifts the address-event mute three seconds after this availability event, as the
            // early-return branch does.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(3000);
                isAvailableChange = false;
            });
        }

        public void StopCurrentInstance()
        {
            MainViewModel.Instance.ShutdownApllication();
        }

        //IP and MAC
        private bool IsIPChanged()
        {
            // With no stored pair the method reports a change. That makes both handlers treat the
            // first event as new.
            if (String.IsNullOrEmpty(_mac) || String.IsNullOrEmpty(_ip))
            {
                return true;
            }

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface face in interfaces)
            {
                if (face.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    face.OperationalStatus == OperationalStatus.Up &&
                    _mac.Equals(face.GetPhysicalAddress().ToString()))
                {
                    UnicastIPAddressInformationCollection ips = face.GetIPProperties().UnicastAddresses;
                    foreach (UnicastIPAddressInformation ip in ips)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                            _ip.Equals(ip.Address.ToString()))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private void SaveCurrentNetworkSettings()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface face in interfaces)
            {
                if (face.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    face.OperationalStatus == OperationalStatus.Up)
                {
                    UnicastIPAddressInformationCollection ips = face.GetIPProperties().UnicastAddresses;
                    foreach (UnicastIPAddressInformation ip in ips)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            _ip = ip.Address.ToString();
                            _mac = face.GetPhysicalAddress().ToString();

                            Logger.GetLogger.Debug(String.Format("Current connected interface with ip {0} and MAC {1}", _ip, _mac));
                        }
                    }
                }
            }
        }

        private void InitializeTask()
        {
            // The task is created unstarted; the caller starts it. After a 10 s sleep it returns
            // if the latest availability event reported the network up, and otherwise it asks the
            // controller to stop the server.
            _availableIsFalse = new Task(() =>
            {
                Thread.Sleep(10000);
                if (cancelTask)
                {
                    return;
                }

                DmsServerController.Instance.StopAsync();
            });
        }


        private void AddRuleToFirewall()
        {
            // Rules are added only on Windows versions 6 and later, and only when the firewall is
            // on for the current profiles.
            if (isWinXP() == false)
            {
                if (getFirewallStatus() == false)
                {
                    return;
                }

                NetFwTypeLib.INetFwPolicy2 firewallPolicy =
                 (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(
                 Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                // If a rule named "Multiroom" exists, nothing is added, so the rules are written
                // once across runs. A lookup that throws is swallowed and counts as absent.
                try
                {
                    if (firewallPolicy.Rules.Item("Multiroom") != null)
                        return;
                }
                catch
                {
                }

                // Create a new inbound firewall rule.
                NetFwTypeLib.INetFwRule firewallRule =
                   (NetFwTypeLib.INetFwRule)Activator.CreateInstance(
                   Type.GetTypeFromProgID("HNetCfg.FWRule"));

                // Each rule is an enabled inbound allow rule on all interface types. The rules for
                // the entry program cover TCP and UDP. Later rules target an executable path
                // instead.
                firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = "Quavilor Wireless Multiroom";
                firewallRule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                firewallRule.Enabled = true;

                firewallRule.InterfaceTypes = "All";
                firewallRule.Name = "Multiroom";
                firewallRule.ApplicationName = System.Reflection.Assembly.GetEntryAssembly().Location; // the media server runs inside this program
                firewallRule.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;

                // Add the new firewall rule.
                firewallPolicy.Rules.Add(firewallRule);

                // Create a new inbound firewall rule.
                firewallRule =
                   (NetFwTypeLib.INetFwRule)Activator.CreateInstance(
                   Type.GetTypeFromProgID("HNetCfg.FWRule"));

                firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = "Quavilor Wireless Multiroom";
                firewallRule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                firewallRule.Enabled = true;

                firewallRule.InterfaceTypes = "All";
                firewallRule.Name = "Multiroom";
                firewallRule.ApplicationName = System.Reflection.Assembly.GetEntryAssembly().Location; // the media server runs inside this program
                firewallRule.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                // Add the new firewall rule.
                firewallPolicy.Rules.Add(firewallRule);
                // Create a new inbound firewall rule.
                firewallRule =
                   (NetFwTypeLib.INetFwRule)Activator.CreateInstance(
                   Type.GetTypeFromProgID("HNetCfg.FWRule"));

                firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = "Quavilor Wireless Multiroom";
                firewallRule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                firewallRule.Enabled = true;

                firewallRule.InterfaceTypes = "All";
                firewallRule.Name = "Multiroom";
                // The path is resolved against the process's working directory at the time of the
                // call, which need not be the program's folder.
                firewallRule.ApplicationName = System.IO.Path.Combine(System.Environment.CurrentDirectory, "DMSSettings.vshost.exe");
                firewallRule.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                // Add the new firewall rule.
                firewallPolicy.Rules.Add(firewallRule);
                // Create a new inbound firewall rule.
                firewallRule =
                   (NetFwTypeLib.INetFwRule)Activator.CreateInstance(
                   Type.GetTypeFromProgID("HNetCfg.FWRule"));

                firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = "Quavilor Wireless Multiroom";
                firewallRule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                firewallRule.Enabled = true;

                firewallRule.InterfaceTypes = "All";
                firewallRule.Name = "Multiroom";
                firewallRule.ApplicationName = System.IO.Path.Combine(System.Environment.CurrentDirectory, "DMSSettings.vshost.exe");
                firewallRule.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                // Add the new firewall rule.
                firewallPolicy.Rules.Add(firewallRule);
            }
        }

        /// <summary>
        /// A write-only property. The value is passed to the MainViewModel singleton and is dropped
        /// if that instance is null.
        /// </summary>
        public bool IsFirstTime
        {
            set
            {
                if (MainViewModel.Instance != null )
                {
                        MainViewModel.Instance.IsFirstTime = value;
                }
            }
        }

        /// <summary>
        /// Hands the given window to MainViewModel. Nothing happens while the view model singleton
        /// is null.
        /// </summary>
        public void MainAppInstance(Window _mainAppInstance)
        {
            if ( MainViewModel.Instance != null )
            {
                MainViewModel.Instance.MainAppInstance = _mainAppInstance;
            }
        }


        #region firewall
        /// <summary>
        /// Returns true for NT-family versions below 6. Every other platform or version gets false.
        /// </summary>
        private bool isWinXP()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT &&
                Environment.OSVersion.Version.Major < 6) //WinVista = Major(6)
            {
                return true;
            }
            else
            {
                return false;
            } 
        }

        /// <summary>
        /// Each call creates a new COM policy object from the HNetCfg.FwPolicy2 ProgID.
        /// </summary>
        private NetFwTypeLib.INetFwPolicy2 getCurrPolicy()
        {
            NetFwTypeLib.INetFwPolicy2 currPolicy;
            Type tNetFwMgr = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            currPolicy = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(tNetFwMgr);
            return currPolicy;
        }

        /// <summary>
        /// On version 6 and later, the code casts the bitmask of active profiles from
        /// CurrentProfileTypes to the profile enum and asks whether the firewall is on for it. On
        /// older NT versions, it reads the current profile of the HNetCfg.FwMgr local policy.
        /// </summary>
        private bool getFirewallStatus()
        {
            bool isEnabled = true;
            bool bRet = false;

            bool bIsXP = isWinXP();
            if (bIsXP == false)
            {
                NetFwTypeLib.INetFwPolicy2 currPolicy = getCurrPolicy();
                
                NetFwTypeLib.NET_FW_PROFILE_TYPE2_ profileType = (NetFwTypeLib.NET_FW_PROFILE_TYPE2_)currPolicy.CurrentProfileTypes;
                bRet = currPolicy.get_FirewallEnabled(profileType);
            }
            else if (bIsXP == isEnabled)
            {
                Type tNetFwMgr = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                NetFwTypeLib.INetFwMgr mgr = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(tNetFwMgr);
                bRet = mgr.LocalPolicy.CurrentProfile.FirewallEnabled;
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }
        #endregion
    }
}
