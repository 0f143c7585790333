using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.Player;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Services;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Queue23Audit
{
    /// <summary>Job 29: the queue pane's Clear (BasePlaylistViewModel.Activate), then a new track played from a service list.</summary>
    [Collection("Speakers")]
    public class ClearedQueueTests
    {
        [Fact]
        public async Task A_cleared_queue_is_read_again_when_a_new_track_plays()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var info = await ServiceJobsTests.PlayDeezerChartsTrack(s);
            var playlist = new BasePlaylistViewModel("Deezer", s.Communicator);
            s.Communicator.Register("DeezerRadioPlayList", new SpeakerSession.Command(p => playlist.ProcessListResponce((XElement)p)));
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            Assert.True(SpinWait.SpinUntil(() => playlist.ItemsLoaded == 3, SpeakerSession.Timeout));

            playlist.Activate();
            info = await ServiceJobsTests.PlayDeezerChartsTrack(s, 1002);
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            Assert.True(SpinWait.SpinUntil(() => playlist.ListItems.Count == 3, SpeakerSession.Timeout));
        }
    }
}
