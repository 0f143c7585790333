/*
 * Tests how SpeakerCommunicator treats four cases: replies with an unknown method, replies to a
 * communicator that reached the speaker under another name, failed replies, and hosts it cannot
 * connect to. The waits use SpeakerSession helpers that give up after SpeakerSession.Timeout, so a
 * missing reply fails the test instead of hanging it.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Communication
{
    /// <summary>What the communicator does with replies it has no handler for, with failed ones, and with a speaker it cannot reach.</summary>
    [Collection("Speakers")]
    public class ReplyRoutingTests
    {
        [Fact]
        public async Task Reply_with_unknown_method_reaches_no_event()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var methods = new ConcurrentQueue<string>();
            // Reflection attaches one recorder to every event of ISpeakerResponseEventProvider, so
            // a reply raised on any event at all would be seen.
            foreach (var e in typeof(ISpeakerResponseEventProvider).GetEvents())
                e.AddEventHandler(s.Events, new System.Action<XElement>(root => methods.Enqueue(root.Element("method")?.Value)));
            s.Send("UIC?cmd=<name>NoSuchThing</name>");                      // the speaker answers "ng" under the command's name
            var volume = Next(h => s.Events.OnVolumeLevelResponse += h);
            s.Send(RequestsFactoryUic.GetVolume());
            // The volume request goes out after the unknown one, so the recorder is checked only
            // once a later reply has come back.
            await volume;                                                       // a later reply still gets through
            Assert.DoesNotContain("NoSuchThing", methods);
        }

        [Fact]
        public async Task Reply_naming_another_speaker_is_dropped()
        {
            // Reached under another name than the one the speaker puts in <speakerip>: nothing is handed on.
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            // Not even MainInfo reaches this communicator within a second, which the first
            // assertion checks before anything is sent through it.
            var other = new WirelessAudio.Controllers.Communicators.SpeakerCommunicator(new AppCoreSpace.DeviceInfo { IP = "localhost" });
            try
            {
                Assert.False(other._mainInfoLoadedHandle.Wait(1000));
                var volume = Next(h => other.SpeakerResponseEventProvider.OnVolumeLevelResponse += h);
                var own = Next(h => s.Events.OnVolumeLevelResponse += h);
                other.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetVolume());
                s.Send(RequestsFactoryUic.GetVolume());
                await own;
                // After the session's own reply arrives, another 200 ms gives a late reply on the
                // other communicator time to show up before asserting none did.
                await Task.Delay(200);
                Assert.False(volume.IsCompleted);
            }
            finally
            {
                // The same PlatformNotSupportedException SpeakerSession swallows on dispose is
                // ignored here, so cleanup cannot fail the test.
                try { other.Dispose(); } catch (System.PlatformNotSupportedException) { }
            }
        }

        [Fact]
        public async Task Failed_reply_reaches_its_event_and_command_as_ng()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var mode = Next(h => s.Events.OnSet7bandEQModeResponse += h);
            var registered = s.Registered("7bandEQMode");
            // Both the event and the command registered under "7bandEQMode" must receive the
            // reply, each carrying result "ng".
            s.Send(RequestsFactoryUic.Set7bandEQMode(99));                     // no such preset
            Assert.Equal("ng", Result(await mode));
            Assert.Equal("ng", Result(await registered));
        }

        [Fact]
        public void Speaker_that_cannot_be_reached_fails_the_communicator_with_a_socket_error()
        {
            // SpeakerListViewModel.Discovered catches this and logs "Can't create SpeakerCommunicator object".
            Assert.ThrowsAny<System.Net.Sockets.SocketException>(() =>
                new WirelessAudio.Controllers.Communicators.SpeakerCommunicator(new AppCoreSpace.DeviceInfo { IP = "127.0.0.254" }));
        }
    }
}
