using SpeakerStandIn;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Tests.Communication;
using Xunit;

namespace WirelessAudio.Tests.Groups
{
    /// <summary>A surround channel takes its level from its speaker's communicator whenever its speaker
    /// is set (Edit, Done, Cancel), and sends it back when it differs: that must be the speaker's level now.</summary>
    [Collection("Speakers")]
    public class SurroundLevelTests
    {
        [Fact]
        public void ALevelSetAfterConnecting_IsTheLevelTheCommunicatorGivesTheChannel()
        {
            using var device = new SpeakerDevice("127.0.0.3");
            device.Start();
            using var speaker = new SpeakerSession("127.0.0.3");
            Assert.Equal(0, speaker.Communicator.ChannelVolume);

            var reply = SpeakerSession.Next(h => speaker.Events.OnChVolMultich += h);
            speaker.Send(RequestsFactoryUic.SetChVolMultich(4));
            reply.Wait();
            Assert.Equal(4, speaker.Communicator.ChannelVolume);
        }
    }
}
