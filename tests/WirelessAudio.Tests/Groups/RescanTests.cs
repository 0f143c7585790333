/*
 * Runs the app core's discovery against the two speakers from SpeakersFixture. BothFound checks
 * the listener every 100 ms until both MACs are present or the deadline passes. The test first
 * allows 20 seconds for the initial search. It then runs RestartCommand, which empties the list
 * through RemoveAllDevices, and requires both speakers again within 5 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using AppCoreSpace;
using WirelessAudio.Helpers;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Groups
{
    /// <summary>The network-lost window's Refresh runs SynchronizedAppCore.RestartCommand, which
    /// empties the speaker list; the next search must report the speakers again.</summary>
    [Collection("Speakers")]
    public class RescanTests
    {
        private readonly SpeakersFixture _speakers;

        public RescanTests(SpeakersFixture speakers)
        {
            _speakers = speakers;
        }

        /// <summary>Keeps the MACs reported since the last RemoveAllDevices, as the speaker list does.</summary>
        private class Listener : ISynchronizedAppCoreListener
        {
            /// <summary>
            /// BothFound reads this while the core writes to it. It is used as a set of MACs, and
            /// the stored value is ignored.
            /// </summary>
            public readonly ConcurrentDictionary<string, bool> Macs = new ConcurrentDictionary<string, bool>();
            public void Discovered(DeviceInfo coreDevice, CancellationToken cancelToken) => Macs[coreDevice.MAC] = true;
            /// <summary>
            /// TryRemove also tolerates a MAC that was never reported.
            /// </summary>
            public void UnDiscovered(DeviceInfo coreDevice) => Macs.TryRemove(coreDevice.MAC, out _);
            public void HubDiscovered(DeviceInfo coreDevice, CancellationToken cancelToken) { }
            /// <summary>
            /// This is the call through which the restart empties the list, so the second BothFound
            /// cannot pass on MACs kept from the first search.
            /// </summary>
            public void RemoveAllDevices() => Macs.Clear();
        }

        private bool BothFound(Listener listener, int seconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!(listener.Macs.ContainsKey(_speakers.First.Mac) && listener.Macs.ContainsKey(_speakers.Second.Mac)))
            {
                if (DateTime.UtcNow > deadline) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        [Fact]
        public void RefreshAfterTheListWasEmptied_FindsTheSameSpeakersAgain()
        {
            var listener = new Listener();
            using (var core = new SynchronizedAppCore(listener))
            {
                Assert.True(BothFound(listener, 20), "first search");
                // After the restart, the list must fill again within the shorter 5-second limit.
                core.RestartCommand.Execute(null);
                Assert.True(BothFound(listener, 5), "search after Refresh");
            }
        }
    }
}
