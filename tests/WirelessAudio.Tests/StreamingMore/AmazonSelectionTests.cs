using System.Linq;
using System.Threading.Tasks;
using WirelessAudio.Services.Amazon;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.StreamingMore
{
    [Collection("Speakers")]
    public class AmazonSelectionTests
    {
        /// <summary>
        /// AmazonSignInViewModel selects Amazon; the reply reaches it under Amazon + AmazonCpSelected, and the
        /// communicator reports Amazon as the active service (AmazonSourceViewModel's IsActive), which lets the
        /// IsSignIn setter ask for the menu that AmazonServiceViewModel.SetServices reads.
        /// </summary>
        [Fact]
        public async Task Amazon_selection_makes_it_the_active_service_and_its_menu_follows()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var selected = s.Registered("AmazonAmazonCpSelected");
            var changed = new TaskCompletionSource<string>();
            s.Communicator.ServiceChanged += name => changed.TrySetResult(name);
            s.Send(RequestsFactoryAmazon.SetSelectAmazonCp());
            Assert.Equal("1", Value(await selected, "signinstatus"));
            Assert.Equal("Amazon", await changed.Task.WaitAsync(Timeout));

            var menu = s.Registered("AmazonSubMenu");
            s.Send(RequestsFactoryAmazon.GetCpSubmenu());
            Assert.Equal(new[] { "Playlists", "Songs" }, (await menu).Descendants("submenuitem").Select(e => (string)e.Attribute("text")));
        }
    }
}
