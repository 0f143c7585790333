/*
 * Checks that UsbPlayerViewModel's Shuffle command sets ShuffleMode from the speaker's repeat-mode
 * reply. Each Execute sends a request, the test waits for the OnUsbRepeatMode event carrying the
 * expected repeat value, and only then reads ShuffleMode.
 */
using System.Threading.Tasks;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._PlayerViewModels.Sources;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using WirelessAudio.ViewModels;
using Xunit;

namespace WirelessAudio.Tests.Playback
{
    /// <summary>The USB player's Shuffle, which the speaker answers with its repeat mode.</summary>
    [Collection("Speakers")]
    public class UsbShuffleTests
    {
        /// <summary>
        /// The smallest IVolumeViewModel the player accepts; it only carries the session's
        /// communicator, and its volume members are plain properties.
        /// </summary>
        private sealed class SpeakerVolume : IVolumeViewModel
        {
            public SpeakerVolume(ISpeakerCommunicator communicator) { Communicator = communicator; }
            public int Volume { get; set; }
            public bool Mute { get; set; }
            public bool Linked { get; set; }
            public int MaxVolumeLevel => 30;
            public ISpeakerCommunicator Communicator { get; }
            public void Dispose() { }
        }

        [Fact]
        public async Task Shuffle_turns_on_then_off_again()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var usb = new UsbPlayerViewModel(new SpeakerVolume(s.Communicator), "USB");

            // the player asked the speaker's repeat mode (off) on creation; the reply to Shuffle comes after it
            var on = SpeakerSession.Next(h => s.Events.OnUsbRepeatMode += h, r => XmlServiceHelper.GetElementValue(r, "repeat") == "random");
            usb.SetShuffleModeCommand.Execute(null);
            await on;
            Assert.True(usb.ShuffleMode);

            // Shuffle is turned off by a second Execute; the earlier replies were already awaited,
            // so the next repeat-mode event answers this request and must say off.
            var off = SpeakerSession.Next(h => s.Events.OnUsbRepeatMode += h);
            usb.SetShuffleModeCommand.Execute(null);
            Assert.Equal("off", XmlServiceHelper.GetElementValue(await off, "repeat"));
            Assert.False(usb.ShuffleMode);
        }
    }
}
