/*
 * Exercises one request area per test through SpeakerCommunicator: speaker info and name, volume
 * and mute, playback, source, equalizer, multi-speaker and surround groups, alarms, sleep timer,
 * settings and update, and the service list. Each test opens a SpeakerSession on a SpeakersFixture
 * address and creates its waiting task with Next or Registered before sending. It then awaits the
 * reply and compares fields read with Value or Result. Subscribing first matters: a reply raised
 * before the handler is attached is missed and the wait times out. Several tests end by sending a
 * request that turns a setting back on or undoes a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Models;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Communication
{
    /// <summary>
    /// One area each: the request the view model builds goes through the
    /// communicator to the speaker stand-in, and its reply comes back on the event the view model listens to.
    /// </summary>
    [Collection("Speakers")]
    public class SpeakerRequestTests
    {
        private const string First = SpeakersFixture.FirstIp, Second = SpeakersFixture.SecondIp;

        [Fact]
        public async Task Found_speaker_gives_its_info_and_takes_a_new_name()
        {
            // The mac given here becomes Communicator.Key, while Communicator.Mac comes from
            // MainInfo's SpeakerMac, as the assertions below check.
            using var s = new SpeakerSession(First, mac: "key-1");
            Assert.Equal("N", s.Communicator.MainInfoModel.GroupType);
            Assert.False(string.IsNullOrEmpty(s.Communicator.ModelName));      // from MainInfo when discovery gave none
            Assert.Equal(s.Communicator.MainInfoModel.SpeakerMac, s.Communicator.Mac);
            Assert.Equal("key-1", s.Communicator.Key);

            var name = Next(h => s.Events.OnSpkNameResponse += h);
            // The name holds a non-ASCII letter and an ampersand, so the round trip covers text
            // beyond plain ASCII letters.
            s.Send(RequestsFactoryUic.SetSpkName("Küche & Bad"));
            Assert.Equal("Küche & Bad", Value(await name, "spkname"));
            Assert.Equal("Küche & Bad", s.Communicator.SpeakerName);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => s.Communicator.TizenSpeakerFeatureModel != null, 5000));   // GetFeature is answered after the name
            Assert.NotEmpty(s.Communicator.TizenSpeakerFeatureModel.NotAVSources);
        }

        [Fact]
        public async Task Volume_and_mute_come_back_as_set()
        {
            using var s = new SpeakerSession(First);
            // The filter on "12" skips any volume reply that still reports the earlier level.
            var volume = Next(h => s.Events.OnVolumeLevelResponse += h, r => Value(r, "volume") == "12");
            var mute = Next(h => s.Events.OnMuteStatusResponse += h);
            s.Send(RequestsFactoryUic.SetVolume(12));
            s.Send(RequestsFactoryUic.SetMute("on"));
            await volume;
            Assert.Equal("on", Value(await mute, "mute"));
            // Mute is switched off again, without waiting, so the shared speaker is not left
            // muted.
            s.Send(RequestsFactoryUic.SetMute("off"));
        }

        [Fact]
        public async Task Play_control_starts_and_pauses_a_track()
        {
            using var s = new SpeakerSession(First);
            var started = Next(h => s.Events.OnStartPlaybackEventResponse += h);
            var track = Next(h => s.Events.OnMusicInfoResponse += h);
            // Starting a new playlist track raises two replies: a start-playback event with result
            // "ok" and a music-info reply carrying the title passed here.
            s.Send(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, 1, "uuid:pc", "object-0001", "PC", "Song", "", "Artist"));
            Assert.Equal("ok", Result(await started));
            Assert.Equal("Song", Value(await track, "title"));

            var status = Next(h => s.Events.OnPlaybackStatusResponse += h);
            var paused = Next(h => s.Events.OnPausePlaybackEventResponse += h);
            // A pause is seen twice: the playback status reply reads "pause" and a separate pause
            // event fires.
            s.Send(RequestsFactoryUic.SetPlaybackControl("pause"));
            Assert.Equal("pause", Value(await status, "playstatus"));
            await paused;
        }

        [Fact]
        public async Task Source_change_is_reported_as_the_current_function()
        {
            using var s = new SpeakerSession(First);
            // Each wait filters on the expected function, so a reply still naming the earlier
            // source does not complete it. The test ends with the source on wifi.
            var bt = Next(h => s.Events.OnCurrentFuncResponse += h, r => Value(r, "function") == "bt");
            s.Send(RequestsFactoryUic.SetFunc("bt"));
            await bt;
            var wifi = Next(h => s.Events.OnCurrentFuncResponse += h, r => Value(r, "function") == "wifi");
            s.Send(RequestsFactoryUic.SetFunc("wifi"));
            await wifi;
        }

        [Fact]
        public async Task Equalizer_preset_and_bass()
        {
            using var s = new SpeakerSession(First);
            var list = Next(h => s.Events.On7BandEQListResponse += h);
            s.Send(RequestsFactoryUic.Get7BandEQList());
            // The preset name for index 1 comes from the speaker's own list, so the test does not
            // fix its text.
            var pop = (await list).Descendants("preset").First(p => p.Element("presetindex").Value == "1").Element("presetname").Value;

            var mode = Next(h => s.Events.OnSet7bandEQModeResponse += h);
            var bass = Next(h => s.Events.OnEQBassResponse += h);
            // Both requests go out before either reply is awaited, so each reply must reach its
            // own event.
            s.Send(RequestsFactoryUic.Set7bandEQMode(1));
            s.Send(RequestsFactoryUic.SetEQBass(3));
            Assert.Equal(pop, Value(await mode, "presetname"));
            Assert.Equal("3", Value(await bass, "eqbass"));
        }

        [Fact]
        public async Task Two_speakers_group_and_ungroup()
        {
            using var master = new SpeakerSession(First);
            using var sub = new SpeakerSession(Second);
            var started = Next(h => master.Events.OnMultispkGroupStartEvent += h);
            var group = Next(h => master.Events.OnMultispkGroup += h);
            // The master's member list carries the sub's IP, MAC and name. The sub is told the
            // master's IP and MAC in its own request. Both are sent before any reply is awaited.
            master.Send(RequestsFactoryUic.SetMultispkGroup(2, master.Communicator.Mac, "A",
                new List<Tuple<string, string, string>> { Tuple.Create(Second, sub.Communicator.Mac, "B") }, null));
            sub.Send(RequestsFactoryUic.SetMultispkGroupSub(2, First, master.Communicator.Mac, "A", "B", null));
            Assert.Equal("ok", Result(await started));
            var reply = await group;
            // The master's group reply carries type "M", its own address as speakerip and the
            // sub's address as subspkip.
            Assert.Equal(("M", First, Second), (Value(reply, "grouptype"), Value(reply, "speakerip"), Value(reply, "subspkip")));

            using (var again = new SpeakerSession(Second))                              // found anew: MainInfo tells its master
                Assert.Equal(("S", First), (again.Communicator.MainInfoModel.GroupType, again.Communicator.MainInfoModel.GroupMainIp));

            var ungroup = Next(h => master.Events.OnUngroupResponse += h);
            // Both speakers are ungrouped. The awaited reply is the one naming the master's
            // address as speakerip.
            master.Send(RequestsFactoryUic.SetUngroup());
            sub.Send(RequestsFactoryUic.SetUngroup());
            Assert.Equal(First, Value(await ungroup, "speakerip"));
        }

        [Fact]
        public async Task Surround_group_carries_channels_and_level()
        {
            using var master = new SpeakerSession(First);
            using var rear = new SpeakerSession(Second);
            var group = Next(h => master.Events.OnMultichGroup += h);
            // A single rear member on channel "rl" is passed. The reply must echo "front" for the
            // master and "rl" for the sub channel.
            master.Send(RequestsFactoryUic.SetMultichGroup(2, master.Communicator.Mac, "Surround", "front", 2,
                new List<ISurroundChannelInfo> { new SurroundMember(Second, rear.Communicator.Mac, "rl") }, null));
            var reply = await group;
            Assert.Equal(("M", "front", "rl"), (Value(reply, "grouptype"), Value(reply, "channeltype"), Value(reply, "subchanneltype")));

            var level = Next(h => master.Events.OnChVolMultich += h);
            master.Send(RequestsFactoryUic.SetChVolMultich(4));
            Assert.Equal("4", Value(await level, "channelvolume"));
            // Ungroup undoes the surround group. Its reply is not awaited.
            master.Send(RequestsFactoryUic.SetUngroup());
        }

        [Fact]
        public async Task Alarm_is_set_listed_and_deleted()
        {
            using var s = new SpeakerSession(First);
            var set = Next(h => s.Events.OnAlarmInfoResponse += h);
            // Description, Thumbnail and StationUrl stay null, and only hour, minute and week are
            // read back below.
            s.Send(RequestsFactoryUic.SetAlarmInfo(new AlarmModel { Id = 1, Hour = 7, Min = 30, Week = "0x3E", Volume = 10, Title = "Wake" }));
            Assert.Equal("ok", Result(await set));

            var all = Next(h => s.Events.OnAllAlarmInfoResponse += h);
            s.Send(RequestsFactoryUic.GetAlarmInfo());
            // The alarm is matched on its index attribute, which equals the Id set above. Single
            // also fails if index 1 appears more than once.
            var alarm = (await all).Descendants("alarm").Single(a => a.Attribute("index")?.Value == "1");
            Assert.Equal(("7", "30", "0x3E"), (alarm.Element("hour").Value, alarm.Element("min").Value, alarm.Element("week").Value));

            var deleted = Next(h => s.Events.OnDelAlarmResponse += h);
            s.Send(RequestsFactoryUic.DelAlarm(1));
            // Deleting alarm 1 must report exactly one deleted alarm.
            Assert.Equal("1", Value(await deleted, "totaldelnum"));
        }

        [Fact]
        public async Task Sleep_timer_is_started_and_stopped()
        {
            using var s = new SpeakerSession(First);
            var started = Next(h => s.Events.OnSleepTimeResponse += h, r => Value(r, "sleepoption") == "start");
            s.Send(RequestsFactoryUic.SetSleepTimer("start", 600));
            // The reply gives the time left, which may already be a few seconds below the 600
            // requested, so 590 to 600 is accepted.
            Assert.InRange(int.Parse(Value(await started, "sleeptime")), 590, 600);
            var off = Next(h => s.Events.OnSleepTimeResponse += h, r => Value(r, "sleepoption") == "off");
            s.Send(RequestsFactoryUic.SetSleepTimer("off", 0));
            await off;
        }

        [Fact]
        public async Task Software_update_and_led_and_sound_settings()
        {
            using var s = new SpeakerSession(First);
            var upgrade = Next(h => s.Events.OnManualSpeakerUpgrade += h);
            var led = Next(h => s.Events.OnLedStatusResponse += h, r => Value(r, "led") == "off");
            // All four waits are attached before the four requests are sent. Each filter on "off"
            // skips replies that still show the earlier state.
            var sound = Next(h => s.Events.OnAudioUIResponse += h, r => Value(r, "audioui") == "off");
            var auto = Next(h => s.Events.OnAutoUpdateResponse += h, r => Value(r, "autoupdate") == "off");
            s.Send(RequestsFactoryUic.SetManualSpeakerUpgradeStart());
            s.Send(RequestsFactoryUic.SetLed(false));
            s.Send(RequestsFactoryUic.SetAudioUI(false));
            s.Send(RequestsFactoryUic.SetAutoUpdate(false));
            var reply = await upgrade;
            Assert.Equal(Value(reply, "currentversion"), Value(reply, "destinationversion"));   // up to date
            var valid = Next(h => s.Events.OnValidAppVersionResponse += h);         // the lowest app version it works with
            s.Send(RequestsFactoryUic.GetValidAppVersion());
            // Only the format is checked: the value must parse as System.Version, for example
            // "2.1.0".
            Assert.True(System.Version.TryParse(Value(await valid, "version"), out _));
            await Task.WhenAll(led, sound, auto);
            // LED, sound and auto update are switched back on without waiting for the replies.
            s.Send(RequestsFactoryUic.SetLed(true));
            s.Send(RequestsFactoryUic.SetAudioUI(true));
            s.Send(RequestsFactoryUic.SetAutoUpdate(true));
        }

        [Fact]
        public async Task Service_list_and_selection_reach_the_registered_commands()
        {
            using var s = new SpeakerSession(First);
            var list = s.Registered("CpList");
            s.Send(RequestsFactoryServices.GetCpList(0, 20));
            var services = (await list).Descendants("cp").ToList();
            Assert.NotEmpty(services);

            var cp = services[0];
            string cpName = cp.Element("cpname").Value;
            var plain = s.Registered("SelectCpService");
            // Selecting a service reaches two commands: one under the plain key and one under the
            // key prefixed with the service's name.
            var prefixed = s.Registered(cpName + "SelectCpService");
            var changed = new TaskCompletionSource<string>();
            // The first name ServiceChanged reports completes the task. The wait below is bounded
            // by the session timeout.
            s.Communicator.ServiceChanged += name => changed.TrySetResult(name);
            s.Send(RequestsFactoryServices.SetCpService(int.Parse(cp.Element("cpid").Value)));
            await Task.WhenAll(plain, prefixed);
            Assert.Equal(cpName, await changed.Task.WaitAsync(Timeout));
        }

        /// <summary>
        /// A fixed ISurroundChannelInfo for one non-master member of the surround group.
        /// </summary>
        private sealed class SurroundMember : ISurroundChannelInfo
        {
            public SurroundMember(string ip, string mac, string channel) { SpkIp = ip; SpkMacAddr = mac; Channel = channel; }
            public string SpkIp { get; }
            public string SpkMacAddr { get; }
            public string Channel { get; }
            public bool IsMaster => false;
        }
    }
}
