/*
 * Checks that a TuneIn browser's RadioStation items hand a selection to SelectRadioCommand while
 * it is set, and play the station on the speaker once it is cleared. The test registers the
 * browser's list handler and switches the speaker to TuneIn, waiting for the registered
 * "TuneInRadioSelected" reply. It then walks from the root folder list into "Local Radio". The
 * same station's ItemSelectCommand runs twice, and only the null or non-null SelectRadioCommand
 * decides the outcome.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.TuneIn.Models;
using WirelessAudio.Services.TuneIn.ViewModels;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Alarms
{
    /// <summary>
    /// The alarm's station picker (AlarmModel.EditRadioCommand) lends its command to the TuneIn
    /// browser of the speaker's TuneIn source, and takes it back when the picker window closes.
    /// </summary>
    [Collection("Speakers")]
    public class AlarmStationPickerTests
    {
        [Fact]
        public async Task A_station_listed_for_the_picker_plays_in_the_browser_once_the_picker_is_closed()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var tuneIn = new ServiceOnSpeaker(s, "TuneIn");
            var browser = new TuneInBrowserViewModel(tuneIn, "Browse");
            // ServiceOnSpeaker prefixes the key with the service name, so list replies registered
            // as "TuneInRadioList" reach ProcessListResponce.
            tuneIn.RegisterCallBack("RadioList", new RelayCommand(p => browser.ProcessListResponce((XElement)p)));
            var selected = s.Registered("TuneInRadioSelected");
            tuneIn.SendRequest(RequestsFactoryTuneIn.SetSelectRadio());
            await selected;

            object picked = null;
            browser.SelectRadioCommand = new RelayCommand(p => picked = p);    // the picker opens on the browser
            browser.Activate(true);
            // The list fills from the speaker's reply on another thread, so the test waits for a
            // folder before the First lookup below.
            Assert.True(SpinWait.SpinUntil(() => browser.RadioStations.OfType<FolderTuneInItem>().Any(), SpeakerSession.Timeout));
            Assert.True(browser.IsRoot);                                        // the top list
            browser.SelecteRadioStation = browser.RadioStations.First(f => f.StationName == "Local Radio");
            browser.GetSelectRadioListCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => browser.RadioStations.OfType<RadioStation>().Any(), SpeakerSession.Timeout));
            var station = browser.RadioStations.OfType<RadioStation>().First();

            station.ItemSelectCommand.Execute(station);                         // chosen while the picker is open
            Assert.Same(station, picked);

            picked = null;
            // With the command cleared, the second execute must send a play request. The
            // TuneInRadioInfo reply's title has to match the station, and picked has to stay null.
            browser.SelectRadioCommand = null;                                  // the picker closed
            var playing = s.Registered("TuneInRadioInfo");
            station.ItemSelectCommand.Execute(station);                         // clicked in TuneIn's own Browse tab
            Assert.Equal(station.StationName, SpeakerSession.Value(await playing, "title"));
            Assert.Null(picked);
        }
    }
}
