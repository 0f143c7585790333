/*
 * Checks, against the speaker at the fixture's first address, that removing an 8tracks favorite
 * takes it out of the radio list: the test selects the service, reads the list's content ids,
 * removes the first one, then reads the list again and expects the rest in the same order.
 */
using System.Linq;
using System.Threading.Tasks;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.StreamingMore
{
    [Collection("Speakers")]
    public class EightTracksFavoritesTests
    {
        /// <summary>EightTracksHomeMenuItem's DeleteFavoriteCommand sends the checked rows; its FavoriteRemoved command drops them.</summary>
        [Fact]
        public async Task EightTracks_favorite_deleted_from_Home_leaves_the_list()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            // Registering the waiter before sending means a fast reply is still caught.
            var opened = s.Registered("8tracksSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 17));
            await opened;
            var list = s.Registered("8tracksRadioList");
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            // The list must hold at least one id, since the first is removed below.
            var ids = (await list).Descendants("contentid").Select(e => int.Parse(e.Value)).ToList();

            var removed = s.Registered("8tracksFavoriteRemoved");
            s.Send(CPMRequestFactory.Get("RemoveFromFavorite", new object[] { ids[0] }, "item"));
            Assert.Equal("ok", Result(await removed));
            // A fresh registration is needed because the earlier list task has already completed.
            list = s.Registered("8tracksRadioList");
            s.Send(CPMRequestFactory.Get("GetCurrentRadioList", 0, 30));
            // Sequence equality checks order too: ids 5, 9, 12 must come back as exactly 9, 12.
            Assert.Equal(ids.Skip(1), (await list).Descendants("contentid").Select(e => int.Parse(e.Value)));
        }
    }
}
