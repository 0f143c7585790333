using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.Player;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Services;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Playback
{
    /// <summary>A service's play queue of more than one page, as BasePlayerViewModel feeds its BasePlaylistViewModel.</summary>
    [Collection("Speakers")]
    public class ServiceQueuePagesTests
    {
        /// <summary>
        /// A speaker of its own, so that its forty-row Charts list leaves the shared speakers with
        /// the three-row queue the other tests here expect.
        /// </summary>
        private const string Ip = "127.0.0.123";

        [Fact]
        public async Task A_forty_song_queue_playing_song_35_holds_rows_1_to_40_once()
        {
            // Forty track rows, Song 1 to Song 40, with content ids 1 to 40 and media ids d1 to
            // d40; playing content 35 makes the queue span more than one page.
            using var speaker = SpeakersFixture.Start(Ip, "<services><service cpname=\"Deezer\" cpid=\"3\" signinstatus=\"1\"><list id=\"1\" title=\"Charts\">"
                + string.Concat(Enumerable.Range(1, 40).Select(i => $"<menuitem type=\"1\"><title>Song {i}</title><contentid>{i}</contentid><mediaid>d{i}</mediaid></menuitem>"))
                + "</list></service></services>");
            using var s = new SpeakerSession(Ip);
            var info = await ServiceRequestTests.PlayDeezerChartsTrack(s, 35);

            var playlist = new BasePlaylistViewModel("Deezer", s.Communicator);
            s.Communicator.Register("DeezerRadioPlayList", new SpeakerSession.Command(p => playlist.ProcessListResponce((XElement)p)));
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            // ItemsLoaded must reach 40 and the content ids must run 1 to 40 in order, so every
            // row is loaded once, with no page repeated or skipped.
            Assert.True(SpinWait.SpinUntil(() => playlist.ItemsLoaded == 40, SpeakerSession.Timeout));
            Assert.Equal(Enumerable.Range(1, 40), playlist.ListItems.Select(i => i.ContentID));
        }

        [Fact]
        public async Task A_player_reply_with_an_unknown_mediaid_asks_for_the_queue_once()
        {
            // The shared speaker's Charts list has three tracks, so the media id d9999 used below
            // matches no row of the queue.
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            await ServiceRequestTests.PlayDeezerChartsTrack(s);

            var playlist = new BasePlaylistViewModel("Deezer", s.Communicator);
            int lists = 0;
            s.Communicator.Register("DeezerRadioPlayList", new SpeakerSession.Command(p => { playlist.ProcessListResponce((XElement)p); Interlocked.Increment(ref lists); }));
            playlist.SetCurrent("d9999");
            // The unknown id makes the view model ask for the queue; the counter records each
            // queue reply handled.
            Assert.True(SpinWait.SpinUntil(() => lists == 1, SpeakerSession.Timeout));
            // The same unknown id again, after the queue has loaded, must not ask again: after
            // half a second there is still one reply and three rows.
            playlist.SetCurrent("d9999");   // the next player reply
            Thread.Sleep(500);
            Assert.Equal(1, lists);
            Assert.Equal(3, playlist.ListItems.Count);
        }

        /// <summary>The queue pane's Clear (Activate), then a new track played from a service list.</summary>
        [Fact]
        public async Task A_cleared_queue_is_read_again_when_a_new_track_plays()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var info = await ServiceRequestTests.PlayDeezerChartsTrack(s);
            var playlist = new BasePlaylistViewModel("Deezer", s.Communicator);
            s.Communicator.Register("DeezerRadioPlayList", new SpeakerSession.Command(p => playlist.ProcessListResponce((XElement)p)));
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            Assert.True(SpinWait.SpinUntil(() => playlist.ItemsLoaded == 3, SpeakerSession.Timeout));

            // Activate clears the queue; the next SetCurrent, with the new track's media id, must
            // read the queue again, so the list fills back to its three rows.
            playlist.Activate();
            info = await ServiceRequestTests.PlayDeezerChartsTrack(s, 1002);
            playlist.SetCurrent(SpeakerSession.Value(info, "mediaid"));
            Assert.True(SpinWait.SpinUntil(() => playlist.ListItems.Count == 3, SpeakerSession.Timeout));
        }
    }
}
