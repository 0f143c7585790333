/*
 * Wraps UPnP discovery for speakers and hubs and reports each device once per appearance to a
 * listener. A dictionary keyed by MAC address filters duplicate discovered and undiscovered
 * events. A timer re-runs discovery every 30 seconds, and network availability changes either
 * refresh discovery or drop everything. Losing the network or running RestartCommand cancels the
 * token handed out with discoveries, clears all devices and clears the dictionary, so later
 * discovery reports each device again. One lock keeps refresh, restart and network-loss steps from
 * interleaving.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using System.Threading;

using WirelessAudio.Devices;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;
using WirelessAudio.Services._Helpers;
using System.Windows.Input;
using System.Windows.Controls;

namespace WirelessAudio.Helpers
{
    public class SynchronizedAppCore : IDisposable
    {
        /// <summary>
        /// Interval between timer-driven discovery refreshes: 30000 ms, which is 30 seconds.
        /// </summary>
        private const int CORE_REFRESH_PERIOD_MSEC = 30000;
        public AppCoreSpace.AppCore _appCore;
        private ISynchronizedAppCoreListener _listener;
        private Timer _refreshDiscoveryTimer;




        private ICommand _restartCommand;

        /// <summary>
        /// Records the MACs already reported. Only its presence as a key matters; the stored bool
        /// is always true.
        /// </summary>
        private ConcurrentDictionary<string, bool> _syncronizationDict = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Its token is passed with each discovery. It is replaced after every cancel, so devices
        /// found later get a fresh, uncancelled token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        object _lock = new object();

        public SynchronizedAppCore(ISynchronizedAppCoreListener listener)
        {
            _listener = listener;
            // A new GUID is generated for each instance, so each core identifies itself with a
            // different client id.
            _appCore = new AppCoreSpace.AppCore(new AppCoreSpace.AppCoreInfo { ClientUUID = Guid.NewGuid().ToString(), ClientArea = "AREA_US", ClientName = "Wireless Audio", ClientVersion = "1.0" });

            // Handlers are attached before discovery starts, so no early event is missed.
            _appCore.UPnPDeviceDiscovered += Discovered;
            _appCore.UPnPDeviceUndiscovered += UnDiscovered;
            _appCore.StartUPnPDeviceDiscovery();

            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

            // A due time of 0 runs the first refresh immediately on a pool thread, then repeats
            // every 30 seconds.
            _refreshDiscoveryTimer = new Timer((x) => { Refresh(); }, null, 0, CORE_REFRESH_PERIOD_MSEC);

        }

        private void UnDiscovered(AppCoreSpace.DiscoveryEventArgs args)
        {

            bool t;
            // The listener hears about a removal only if the MAC had been reported. Repeated or
            // unknown removals are ignored.
            if (_syncronizationDict.TryRemove(args.Device.MAC, out t))
            {
                _listener.UnDiscovered(args.Device);
            }

        }

        private void Discovered(AppCoreSpace.DiscoveryEventArgs args)
        {
            // TryAdd fails for a MAC already present, so a device seen again before it is removed
            // triggers no second notification.
            bool added;
            CancellationToken token;
            lock (_lock)
            {
                added = _syncronizationDict.TryAdd(args.Device.MAC, true);
                token = _cancellationTokenSource.Token;
            }
            if (added)
            { 
                // One exact model name is treated as a hub, and every other model as a speaker.
                if (args.Device.ModelName.Equals("WAM250-1"))
                    _listener.HubDiscovered(args.Device, token);
                else
                    _listener.Discovered(args.Device, token);
            }
        }

        /// <summary>
        /// Refreshes UPnP discovery when the network is available again
        /// and removes all discovered devices when the network is lost
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                Refresh();
            }
            else
            {
                OnNewrowkLost();
            }
        }

        public ICommand RestartCommand
        {
            get
            {
                return _restartCommand ?? (_restartCommand = new MVVM.Base.Command(OnRestartCore));
            }
        }

        private void OnNewrowkLost()
        {

            lock (_lock)
            {
                // Cancelling first signals work started with the old token before devices are
                // removed. The dictionary is cleared last, so later discovery events report each
                // device anew.
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                _listener.RemoveAllDevices();
                _syncronizationDict.Clear();
            }
        }

        

        private void Refresh(object args = null)
        {
            lock (_lock)
            {
                // Runs under the same lock as the clear-out paths, so a refresh never interleaves
                // with one.
                _appCore.RefreshUPnPDiscovery();
            }
        }

        /// <summary>
        /// Performs the same clear-out as a network loss and then refreshes discovery right away
        /// inside the same lock. Devices are therefore found again without waiting for the timer.
        /// </summary>
        private void OnRestartCore(object args=null)
        {
            
            lock (_lock)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                _listener.RemoveAllDevices();
                _syncronizationDict.Clear();
                _appCore.RefreshUPnPDiscovery();
            }
        }

        public void Dispose()
        {
            // The timer is disposed first so no further refresh runs against the core being shut
            // down.
            if (_refreshDiscoveryTimer != null)
            {
                _refreshDiscoveryTimer.Dispose();
                _refreshDiscoveryTimer = null;
            }

            if (_appCore != null)
            {
                _appCore.StopUPnPDeviceDiscovery();
                _appCore.UPnPDeviceDiscovered -= Discovered;
                _appCore.UPnPDeviceUndiscovered -= UnDiscovered;
                _appCore.Dispose();
                _listener = null;
            }
            // NetworkChange is a static event, so it would keep this instance reachable and called
            // back unless the handler is removed.
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;

        }
    }
}
