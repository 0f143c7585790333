using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.Player;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Services;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Playback
{
    /// <summary>A service's play queue, as BasePlayerViewModel feeds its BasePlaylistViewModel.</summary>
    [Collection("Speakers")]
    public class ServiceQueueTests
    {
        [Fact]
        public async Task Service_queue_marks_the_playing_row_without_reloading()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var info = await ServiceRequestTests.PlayDeezerChartsTrack(s, 1002);

            // GetPlayerInfo hands the reply's mediaid to SetCurrent; the empty queue loads, and its reply finds that row
            var playlist = new BasePlaylistViewModel("Deezer", s.Communicator);
            var loaded = new TaskCompletionSource<bool>();
            s.Communicator.Register("DeezerRadioPlayList", new SpeakerSession.Command(p => { playlist.ProcessListResponce((XElement)p); loaded.TrySetResult(true); }));
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            await loaded.Task.WaitAsync(SpeakerSession.Timeout);

            // the next player reply keeps the list (a reload clears it) and the same row current
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            Assert.Equal(3, playlist.ListItems.Count);
            Assert.Equal("Paper Boats", playlist.ListItems.Cast<TrackListItem>().Single(i => i.IsPlaying).Title);
        }
    }
}
