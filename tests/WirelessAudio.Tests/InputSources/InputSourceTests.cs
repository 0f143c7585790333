using System.Threading.Tasks;
using SpeakerStandIn;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.InputSources
{
    /// <summary>
    /// Below its view model (SourceSpeakerViewModel uses WPF types): a TV, disc player or home theatre
    /// is chosen through the ACM mode with the device's MAC and name, not through SetFunc, and the view model
    /// reads the chosen device back from the AcmMode reply (also when it asks GetAcmMode on opening).
    /// </summary>
    [Collection("Speakers")]
    public class InputSourceTests
    {
        [Fact]
        public async Task Tv_input_is_chosen_through_the_acm_mode_and_read_back()
        {
            // a stand-in of its own, so that the shared ones keep their audio source for the group tests
            using var speaker = new SpeakerDevice("127.0.0.3", dataFile: SpeakersFixture.DataFile);
            speaker.Start();
            using var s = new SpeakerSession("127.0.0.3");

            var chosen = SpeakerSession.Next(h => s.Events.OnAcmMode += h, r => SpeakerSession.Value(r, "audiosourcetype") == "tv");
            s.Send(RequestsFactoryUic.SetAcmMode("aa:bb:cc:dd:ee:01", "Living room TV", "tv"));
            var reply = await chosen;
            Assert.Equal("avsync", SpeakerSession.Value(reply, "acmmode"));
            Assert.Equal("aa:bb:cc:dd:ee:01", SpeakerSession.Value(reply, "audiosourcemacaddr"));

            var read = SpeakerSession.Next(h => s.Events.OnAcmMode += h);
            s.Send(RequestsFactoryUic.GetAcmMode());
            Assert.Equal("Living room TV", SpeakerSession.Value(await read, "audiosourcename"));
        }
    }
}
