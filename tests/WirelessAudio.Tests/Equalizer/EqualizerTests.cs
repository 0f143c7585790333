/*
 * Tests that the equalizer view model puts back the speaker's original bass, treble and DRC when
 * it closes. Each wait is started with Next before the requests are sent, so a reply cannot arrive
 * unobserved. A predicate selects the reply that carries the expected DRC value. The view model
 * takes its values from the GetEQMode reply. The test then edits them, and CloseCommand must send
 * the values read at opening back to the speaker.
 */
using System.Threading.Tasks;
using System.Windows;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using WirelessAudio.ViewModels;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Equalizer
{
    /// <summary>The equalizer page over the speaker stand-in.</summary>
    [Collection("Speakers")]
    public class EqualizerTests
    {
        [Fact]
        public async Task Close_puts_back_the_bass_treble_and_DRC_the_speaker_had_when_the_page_opened()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            // The DRC reply is sent last, so it is taken as the sign that the preset values are in
            // place.
            var set = Next(h => s.Events.OnEQDrcResponse += h, r => Value(r, "eqdrc") == "on");
            s.Send(RequestsFactoryUic.SetEQBass(4));
            s.Send(RequestsFactoryUic.SetEQTreble(-2));
            s.Send(RequestsFactoryUic.SetEQDrc("on"));
            await set;

            var equalizer = new EqualizerSpeakerViewModel(s.Communicator);
            var opened = Next(h => s.Events.OnEQModeResponse += h);
            s.Send(RequestsFactoryUic.GetEQMode());                      // asked as the settings page opens
            await opened;
            // The page must show the speaker's values, with DRC "on" read as true.
            Assert.Equal((4, -2, true), (equalizer.Bass, equalizer.Treble, equalizer.IsDrcOn));

            var edited = Next(h => s.Events.OnEQDrcResponse += h, r => Value(r, "eqdrc") == "off");
            equalizer.Bass = 0;
            equalizer.Treble = 3;
            equalizer.IsDrcOn = false;
            // Setting the properties sends the edits. The DRC "off" reply shows they reached the
            // speaker before the close.
            await edited;

            var window = new Window();
            var restored = Next(h => s.Events.OnEQDrcResponse += h, r => Value(r, "eqdrc") == "on");
            // The command receives the window it must close as its parameter.
            equalizer.CloseCommand.Execute(window);
            await restored;
            var after = Next(h => s.Events.OnEQModeResponse += h);
            s.Send(RequestsFactoryUic.GetEQMode());
            var mode = await after;
            // The speaker reports the values as strings, so 4, -2 and on are compared as "4", "-2"
            // and "on".
            Assert.Equal(("4", "-2", "on"), (Value(mode, "eqbass"), Value(mode, "eqtreble"), Value(mode, "eqdrc")));
            Assert.True(window.Closed);
            equalizer.Dispose();
        }
    }
}
