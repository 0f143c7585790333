using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.iHeartRadio;
using WirelessAudio.Services.iHeartRadio.ViewModels;
using WirelessAudio.Services.Pandora.Models;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Stations
{
    /// <summary>SetCreateNewStation, from a search or genre row (itemid) or from the track playing (no item).</summary>
    [Collection("Speakers")]
    public class CreateStationTests
    {
        private const string Ip = "127.0.0.62";

        [Fact]
        public async Task Pandora_station_created_from_a_search_row_is_in_the_station_list_read_again()
        {
            // A speaker of its own keeps created stations out of the fixture speakers that other
            // tests read.
            using var speaker = SpeakersFixture.Start(Ip, File.ReadAllText(SpeakersFixture.DataFile));
            using var s = new SpeakerSession(Ip);
            var opened = s.Registered("PandoraSelectCpService");
            s.Send(RequestsFactoryServices.SetCpService(1));
            await opened;
            var found = s.Registered("PandoraQueryList");
            s.Send(RequestsFactoryPandora.SearchQuery("trio", 0, 15));
            // Single requires the search for trio to return exactly one row.
            var row = (await found).Descendants("menuitem").Single();   // a type-5 row, as PandoraSourceViewModel.CreateItem builds it
            // The row's title, contentid, mediaid and cat attribute feed the item, with an empty
            // second argument, and ServiceOnSpeaker routes the item's commands to this session.
            var item = new PandoraCategorySubItem((string)row.Element("title"), "", (string)row.Element("contentid"), (string)row.Element("mediaid"), (string)row.Attribute("cat"), new ServiceOnSpeaker(s, "Pandora"));

            // PandoraSourceViewModel.CreateStationStatusResponse reads the current list again, which shows the stations
            var created = s.Registered("PandoraCreateStationStatus");
            // Executing the item's select command sends the create request; the test sends nothing
            // itself at this step.
            item.ItemSelectCommand.Execute(null);
            Assert.Equal("ok", Result(await created));
            var list = s.Registered("PandoraRadioList");
            s.Send(RequestsFactoryPandora.GetCurrentRadioList(0, 15, -1, -1));
            var stations = await list;
            Assert.Equal("Pandora", Value(stations, "category"));
            // The new station must appear as a type 2 row titled Sample Trio in the list read
            // after the create.
            Assert.Contains(stations.Descendants("menuitem"), m => (string)m.Attribute("type") == "2" && (string)m.Element("title") == "Sample Trio");

            // A new wait is registered for the second status reply.
            created = s.Registered("PandoraCreateStationStatus");
            // An item id the speaker has no entry for brings back an error message in place of ok.
            s.Send(RequestsFactoryPandora.SetCreateNewStation(99999));
            Assert.Equal("NO_SUCH_ITEM", Value(await created, "errmessage"));   // "Station was not added. Error message: ..."
        }

        [Fact]
        public async Task iHeartRadio_station_created_from_a_search_row_is_in_its_Favorites_tab_read_again()
        {
            using var speaker = SpeakersFixture.Start(Ip, File.ReadAllText(SpeakersFixture.DataFile));
            using var s = new SpeakerSession(Ip);
            var service = new ServiceOnSpeaker(s, "iHeartRadio");
            // the Discover tab as a BaseMenuItem: DiscoverViewModel (pop-ups, not linked) adds a station row as the base does
            var tabs = new BaseMenuItem[] { new FavoritesViewModel(service, 7000, "Favorites"), new BaseMenuItem(service, 7100, "Discover") };
            var opened = s.Registered("iHeartRadioSelectCpService");
            s.Send(RequestFactoryiHeartRadio.SetCpService(2));
            await opened;

            // iHeartRadioSourceViewModel.RadioListResponse hands a list to the tab its root names; the view's
            // "Add as station" runs that tab's SetCreateNewStationCommand on the row chosen
            var found = s.Registered("iHeartRadioQueryList");
            s.Send(RequestFactoryiHeartRadio.SearchQuery("harbour", 0, 50));
            var results = await found;
            // The search reply's root names the tab that gets the list; Single fails if it names
            // neither tab.
            var tab = tabs.Single(t => t.ItemName == Value(results, "root"));
            tab.ProcessListResponce(results);
            var created = s.Registered("iHeartRadioCreateStationStatus");
            // Single needs exactly one search result, and running the tab's command with that row
            // sends the create request.
            tab.SetCreateNewStationCommand.Execute(tab.ListItems.Single());
            Assert.Equal("ok", Result(await created));
            var list = s.Registered("iHeartRadioRadioList");
            s.Send(RequestFactoryiHeartRadio.GetCurrentRadioList(0, 50, -1, -1));   // CreateStationStatusResponse
            var stations = await list;
            // The list read again is routed by its own root, and the station is expected as a
            // RadioListItem among the Favorites tab's items.
            tabs.Single(t => t.ItemName == Value(stations, "root")).ProcessListResponce(stations);
            Assert.Contains(tabs[0].ListItems, i => i is RadioListItem && i.Title == "Harbour Jazz Radio");
        }

        [Fact]
        public async Task TIDAL_track_radio_plays_a_station_of_the_track_playing()
        {
            using var speaker = SpeakersFixture.Start(Ip, File.ReadAllText(SpeakersFixture.DataFile));
            using var s = new SpeakerSession(Ip);
            // The service is selected without waiting for its reply.
            s.Send(RequestsFactoryServices.SetCpService(26));
            var playing = s.Registered("Tidal HiFiRadioInfo");
            s.Send(RequestsFactoryPandora.SetCreateNewStation());           // TIDALPlayerViewModel.ExecuteTrackCommand, nothing playing yet
            Assert.Equal("ng", Result(await playing));                       // the speaker's RadioInfo handler shows its errmessage
            // Opening submenu 1 and then SetPlaySelect starts a track, and its RadioInfo reply is
            // awaited before the track radio is asked for again.
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            playing = s.Registered("Tidal HiFiRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPlaySelect", 8001));
            await playing;

            // what BasePlayerViewModel.GetPlayerInfo reads: a station (no queue) of the track's title and artist
            playing = s.Registered("Tidal HiFiRadioInfo");
            s.Send(RequestsFactoryPandora.SetCreateNewStation());
            var station = await playing;
            // Projecting the three keys in order lets one array comparison check streamtype, title
            // and artist together.
            Assert.Equal(new[] { "station", "Low Tide", "Sample Trio" }, new[] { "streamtype", "title", "artist" }.Select(k => Value(station, k)));
        }
    }
}
