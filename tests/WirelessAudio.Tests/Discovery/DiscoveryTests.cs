/*
 * Runs SynchronizedAppCore against the fixture speakers and checks what it reports to a listener.
 * Speakers must be found with address, MAC and model, and a silent host must be left out. A
 * speaker started for the test must be reported once, then undiscovered once stopped. A hub must
 * be found as a hub, with its Wi-Fi band read and switched through HubDeviceSocketClass. Listener
 * keeps speakers by MAC and hubs by IP, and records every communicator it makes so Dispose can
 * close them all. WaitFor polls because discovery reports on other threads.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using AppCoreSpace;
using SpeakerStandIn;
using WirelessAudio.Tests.Speaker;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices.HUBDevice;
using WirelessAudio.Helpers;
using Xunit;

namespace WirelessAudio.Tests.Discovery
{
    /// <summary>
    /// Discovery from the app's side: stubs/AppCore asks the hosts of App.config's SpeakerHosts
    /// (127.0.0.1-4 and a silent 127.0.0.9), and the first commit's SynchronizedAppCore hands what it
    /// finds to a listener that, like SpeakerListViewModel, builds a SpeakerCommunicator per speaker.
    /// </summary>
    [Collection("Speakers")]
    public class DiscoveryTests
    {
        private readonly SpeakersFixture _speakers;

        public DiscoveryTests(SpeakersFixture speakers)
        {
            _speakers = speakers;
        }

        /// <summary>Records what SynchronizedAppCore reports; Discovered blocks like the app's listener.
        /// Dispose closes every communicator it made, also those a late event makes afterwards.</summary>
        private class Listener : ISynchronizedAppCoreListener, IDisposable
        {
            private readonly ConcurrentBag<SpeakerCommunicator> _made = new ConcurrentBag<SpeakerCommunicator>();
            private volatile bool _disposed;

            public readonly ConcurrentDictionary<string, SpeakerCommunicator> Speakers = new ConcurrentDictionary<string, SpeakerCommunicator>();
            public readonly ConcurrentBag<string> DiscoveredIps = new ConcurrentBag<string>();
            public readonly ConcurrentBag<string> UndiscoveredIps = new ConcurrentBag<string>();
            public readonly ConcurrentDictionary<string, SpeakerCommunicator> Hubs = new ConcurrentDictionary<string, SpeakerCommunicator>();

            public void Discovered(DeviceInfo coreDevice, CancellationToken cancelToken)
            {
                DiscoveredIps.Add(coreDevice.IP);
                var communicator = Make(coreDevice);
                // Speakers receives a communicator only after its MainInfo and name have loaded.
                // The core's token can end these waits early.
                communicator._mainInfoLoadedHandle.Wait(cancelToken);
                communicator._spkNameLoadedHandle.Wait(cancelToken);
                // Keyed by MAC, so a repeated report replaces the entry. DiscoveredIps records
                // every report, which lets a test count them.
                Speakers[coreDevice.MAC] = communicator;
            }

            public void UnDiscovered(DeviceInfo coreDevice)
            {
                UndiscoveredIps.Add(coreDevice.IP);
                SpeakerCommunicator communicator;
                // Only a speaker still present in Speakers is removed and closed.
                if (Speakers.TryRemove(coreDevice.MAC, out communicator)) Close(communicator);
            }

            public void HubDiscovered(DeviceInfo coreDevice, CancellationToken cancelToken)
            {
                // Hubs are keyed by IP, and their communicators are stored without waiting for
                // MainInfo or a name.
                Hubs[coreDevice.IP] = Make(coreDevice);
            }

            public void RemoveAllDevices()
            {
            }

            private SpeakerCommunicator Make(DeviceInfo device)
            {
                var communicator = new SpeakerCommunicator(device);
                _made.Add(communicator);
                // _disposed is volatile, so a communicator made after Dispose began sees the flag
                // and is closed at once. It is still returned to the caller.
                if (_disposed) Close(communicator);
                return communicator;
            }

            public void Dispose()
            {
                // The flag is set before the loop, so a Make running during or after the loop
                // closes its own communicator.
                _disposed = true;
                foreach (var communicator in _made) Close(communicator);
            }
        }

        private static void Close(SpeakerCommunicator communicator)
        {
            // The queue's thread ends by Thread.Abort, which only .NET Framework has: the socket is closed before.
            try { communicator.Dispose(); } catch (PlatformNotSupportedException) { }
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            // Polls every 100 ms for up to 20 seconds and fails with the given description once
            // the deadline passes.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void BothStandInsAreFoundAsSpeakersWithMacAndModel_AndASilentHostIsNot()
        {
            using var listener = new Listener();
            using (var core = new SynchronizedAppCore(listener))
            {
                foreach (var speaker in new[] { _speakers.First, _speakers.Second })
                {
                    WaitFor(() => listener.Speakers.ContainsKey(speaker.Mac), "speaker " + speaker.Ip);
                    var communicator = listener.Speakers[speaker.Mac];
                    Assert.Equal(speaker.Ip, communicator.Ip);
                    // Key equals the MAC discovery supplied, as SpeakerSession's mac argument does
                    // in the request tests.
                    Assert.Equal(speaker.Mac, communicator.Key);
                    Assert.Equal(speaker.Model, communicator.ModelName);
                }
                // The wizard's search looks the added speaker up in the same list.
                var devices = core._appCore.GetDeviceList();
                Assert.Contains(devices, d => d.MAC == _speakers.First.Mac && d.IP == _speakers.First.Ip);
                Assert.DoesNotContain(devices, d => d.IP == "127.0.0.9");
            }
        }

        [Fact]
        public void AStandInFoundOnceIsReportedOnce_AndUndiscoveredWhenItStops()
        {
            using var listener = new Listener();
            using var third = new SpeakerDevice("127.0.0.3");
            third.Start();
            using (var core = new SynchronizedAppCore(listener))
            {
                WaitFor(() => listener.Speakers.ContainsKey(third.Mac), "speaker 127.0.0.3");
                Thread.Sleep(1500); // a few more polls find it again
                Assert.Single(listener.DiscoveredIps, "127.0.0.3");

                third.Stop();
                WaitFor(() => listener.UndiscoveredIps.Contains("127.0.0.3"), "127.0.0.3 undiscovered");
                Assert.False(listener.Speakers.ContainsKey(third.Mac));
                // The fixture speakers keep running, so stopping the third must not undiscover
                // them.
                Assert.DoesNotContain(listener.UndiscoveredIps, ip => ip == _speakers.First.Ip);
            }
        }

        [Fact]
        public void AHubIsFoundAsHub_AndItsBandIsReadAndSetOverPort60000()
        {
            using var listener = new Listener();
            using (var hub = new SpeakerDevice("127.0.0.4", SpeakerDevice.HubModel))
            {
                hub.Start();
                using (new SynchronizedAppCore(listener))
                {
                    // The core is disposed once the hub is seen. Its communicator stays in
                    // listener.Hubs and is used below.
                    WaitFor(() => listener.Hubs.ContainsKey("127.0.0.4"), "hub 127.0.0.4");
                }
                // HubDeviceViewModel takes the hub's MAC and address from its communicator's DeviceInfo.
                var communicator = listener.Hubs["127.0.0.4"];
                Assert.Equal(hub.Mac, communicator.DeviceInfo.MAC);
                var hubIp = communicator.DeviceInfo.IP;

                // One socket object per hub, as HubDeviceViewModel keeps it: read, set, read again.
                var socket = new HubDeviceSocketClass();
                // The first read on this socket object must give auto mode. After the set, a
                // second read on the same object must give five mode, read from _wifimode, which
                // the last read updates.
                socket.ClientSockGetMode(hubIp);
                Assert.Equal(WifiHubMode.WifiAutoMode, socket._wifimode);
                socket.ClientSockSetFiveMode(hubIp);
                socket.ClientSockGetMode(hubIp);
                Assert.Equal(WifiHubMode.WifiFiveMode, socket._wifimode);
            }
        }

        [Fact]
        public void ReadingTheBandOfAnUnreachableHubReturns()
        {
            // Nothing listens on 127.0.0.83:60000, so the hub refuses the connection.
            var socket = new HubDeviceSocketClass();
            // Runs on a task so a read that never returns fails the test after 10 seconds instead
            // of blocking it.
            var read = System.Threading.Tasks.Task.Run(() => socket.ClientSockGetMode("127.0.0.83"));
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)), "band read still waiting for the connection");
            // HubDeviceViewModel.GetWifiBand waits on this after the read.
            Assert.True(socket.receivingDone.WaitOne(0));
        }
    }
}
