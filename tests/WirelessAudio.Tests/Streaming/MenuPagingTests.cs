using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;

// BaseMenuItem names WPF's Visibility for its playlist buttons.
namespace System.Windows
{
    /// <summary>
    /// Listed in this order, the members take the values 0, 1 and 2.
    /// </summary>
    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace WirelessAudio.Tests.Streaming
{
    /// <summary>A service tab's long list is paged in by "More" (BaseMenuItem.GetCurrentListCommand).</summary>
    [Collection("Speakers")]
    public class MenuPagingTests
    {
        private const string Ip = "127.0.0.26";

        [Fact]
        public void Three_pages_of_a_seventy_row_list_load_every_row_once()
        {
            using var speaker = SpeakersFixture.Start(Ip, "<services><service cpname=\"Deezer\" cpid=\"12\" signinstatus=\"1\"><list id=\"1\" title=\"Charts\">"
                + string.Concat(Enumerable.Range(1, 70).Select(i => $"<menuitem type=\"1\"><title>Song {i}</title><contentid>{i}</contentid></menuitem>"))
                + "</list></service></services>");
            using var s = new SpeakerSession(Ip);
            var deezer = new ServiceOnSpeaker(s, "Deezer");
            var charts = new BaseMenuItem(deezer, 1, "Charts");
            int pages = 0;
            deezer.RegisterCallBack("RadioList", new RelayCommand(p => { charts.ProcessListResponce((XElement)p); deezer.IsBusy = false; pages++; }));
            s.Send(CPMRequestFactory.Get("SetCpService", 12));

            charts.Activate();
            // SpinUntil returns false once the timeout passes, which fails the assert rather than
            // hanging the test.
            Assert.True(SpinWait.SpinUntil(() => pages == 1, SpeakerSession.Timeout));
            for (int more = 2; more <= 3; more++)
            {
                charts.GetCurrentListCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => pages == more, SpeakerSession.Timeout));
            }
            // Comparing against 1 to 70 in order catches a row repeated or skipped at a page
            // boundary.
            Assert.Equal(Enumerable.Range(1, 70), charts.ListItems.Select(i => i.ContentID));
        }
    }
}
