using System.Linq;
using System.Threading.Tasks;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Playback
{
    /// <summary>A song of a My PC playlist clicked, as MyPcPlaylist.PlayPlaylistExecute sends it.</summary>
    [Collection("Speakers")]
    public class MyPcPlaylistPlayTests
    {
        [Fact]
        public async Task The_third_song_clicked_is_played_with_the_others_queued()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var songs = new[] { "Dry Spell", "Low Tide", "Umbrella", "Harbour" }
                .Select((t, i) => (object)new { ObjectID = "pl-" + i, Title = t, Thumbnail = "", Artist = "Artist" }).ToList();

            // the clicked index with the whole list; what the list overload leaves goes to SetQueueList
            var track = Next(h => s.Events.OnMusicInfoResponse += h);
            s.Send(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 2, 0, songs.Count, "uuid:pc", ref songs, "PC"));
            Assert.Equal("Umbrella", Value(await track, "title"));
            Assert.Equal(new[] { "Dry Spell", "Low Tide", "Harbour" }, songs.Select(o => (string)((dynamic)o).Title));
        }
    }
}
