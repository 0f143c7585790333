/*
 * Sends RequestsFactoryUic requests to the speakers at FirstIp and SecondIp and checks the replies
 * raised on the session's events; it also checks the terms choices kept by UserSettingsSerializer.
 * Each speaker test follows one order. The wait for a reply is made with Next before Send puts the
 * request out. It is then awaited, so each reply is in before the next request goes out. The
 * equalizer and alarm tests remove what they add, because the Speakers collection hands the same
 * two speakers to every class in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Settings
{
    /// <summary>
    /// Settings, clock and setup requests that the communication tests leave out:
    /// the requests their view models send reach the speaker stand-in and its replies come back.
    /// </summary>
    [Collection("Speakers")]
    public class SettingsRequestTests
    {
        [Fact]
        public async Task Custom_equalizer_preset_is_saved_and_deleted()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var added = Next(h => s.Events.OnAddCustomEQModeResponse += h);
            s.Send(RequestsFactoryUic.AddCustomEQMode(5, "Evening"));
            // The preset index is read from the speaker's reply and reused for the delete, so the
            // test does not assume which index the speaker chose.
            var index = int.Parse(Value(await added, "presetindex"));
            Assert.Equal("Evening", Value(await added, "presetname"));

            var list = Next(h => s.Events.On7BandEQListResponse += h);
            s.Send(RequestsFactoryUic.Get7BandEQList());
            // The list is fetched after the add, so a match shows the speaker stored the preset,
            // not just echoed its name back.
            Assert.Contains((await list).Descendants("presetname"), p => p.Value == "Evening");

            var deleted = Next(h => s.Events.OnDelCustomEQModeResponse += h);
            s.Send(RequestsFactoryUic.DelCustomEQMode(index));
            Assert.Equal(index.ToString(), Value(await deleted, "presetindex"));
            // A second list request, with its own wait, checks the name is gone from what the
            // speaker reports.
            var after = Next(h => s.Events.On7BandEQListResponse += h);
            s.Send(RequestsFactoryUic.Get7BandEQList());
            Assert.DoesNotContain((await after).Descendants("presetname"), p => p.Value == "Evening");
        }

        [Fact]
        public async Task Alarm_is_edited_in_its_slot_and_switched_off()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            // Slot 2 is written twice, so the second SetAlarmInfo has to replace the first alarm,
            // not add another.
            var set = Next(h => s.Events.OnAlarmInfoResponse += h);
            s.Send(RequestsFactoryUic.SetAlarmInfo(new AlarmModel { Id = 2, Hour = 6, Min = 0, Week = "0x3E", Volume = 6, Title = "Early" }));
            await set;
            var edited = Next(h => s.Events.OnAlarmInfoResponse += h);
            s.Send(RequestsFactoryUic.SetAlarmInfo(new AlarmModel { Id = 2, Hour = 8, Min = 15, Week = "0x41", Volume = 9, Title = "Late" }));
            await edited;
            var off = Next(h => s.Events.OnAlarmOnOffResponse += h);
            s.Send(RequestsFactoryUic.SetAlarmOnOff(2, false));
            // Awaiting each reply in turn makes the edit land after the first set, and the
            // switch-off after the edit.
            await off;

            var all = Next(h => s.Events.OnAllAlarmInfoResponse += h);
            s.Send(RequestsFactoryUic.GetAlarmInfo());
            // Single fails if the second set left two alarms in slot 2 or none, so this also
            // checks the edit happened in place.
            var alarm = (await all).Descendants("alarm").Single(a => a.Attribute("index")?.Value == "2");
            // One tuple compares hour, minute, week and the on/off attribute together; with the
            // values sent it must equal ("8", "15", "0x41", "off"), while volume and title are not
            // checked.
            Assert.Equal(("8", "15", "0x41", "off"), (alarm.Element("hour").Value, alarm.Element("min").Value, alarm.Element("week").Value, alarm.Attribute("alarm")?.Value));

            // Deleting slot 2 leaves the shared speaker without this alarm.
            var deleted = Next(h => s.Events.OnDelAlarmResponse += h);
            s.Send(RequestsFactoryUic.DelAlarm(2));
            await deleted;
        }

        [Fact]
        public async Task Wifi_setup_tells_the_speaker_its_network()
        {
            using var s = new SpeakerSession(SpeakersFixture.SecondIp);
            var list = Next(h => s.Events.OnApListResponse += h);
            s.Send(RequestsFactoryUic.GetApList());
            var aps = (await list).Descendants("ap").ToList();
            Assert.NotEmpty(aps);
            // First throws if no access point is locked, so the speaker's list must hold at least
            // one.
            var locked = aps.First(ap => ap.Element("lockstatus").Value == "lock");   // as AccessPointModel reads it

            var joined = Next(h => s.Events.OnApInfoResponse += h);
            // The access point is chosen by its index attribute, and the reply's ssid must match
            // that entry's apname.
            s.Send(RequestsFactoryUic.SetSecuredAp(locked.Attribute("index").Value, "secret"));
            Assert.Equal(locked.Element("apname").Value, Value(await joined, "ssid"));

            // The predicate keeps an ApInfo reply that names another network from completing this
            // wait.
            var manual = Next(h => s.Events.OnApInfoResponse += h, r => Value(r, "ssid") == "Hidden Net");
            s.Send(RequestsFactoryUic.SetApManual("Hidden Net", "secret", "WPA2PSK"));
            await manual;
            var asked = Next(h => s.Events.OnApInfoResponse += h);
            // A plain GetApInfo afterwards checks that the speaker now reports the manual network,
            // not only that the set reply named it.
            s.Send(RequestsFactoryUic.GetApInfo());
            Assert.Equal("Hidden Net", Value(await asked, "ssid"));
        }

        /// <summary>
        /// The "_" prefix keeps the element name valid XML, because a Guid's hex form may begin
        /// with a digit and an XML name may not.
        /// </summary>
        [Fact]
        public void Terms_choice_is_kept_per_speaker_in_the_user_settings_file()
        {
            // What TermViewControl does: "don't show again" + Agree stores "_<MAC>", Disagree removes it.
            var mac = "_" + Guid.NewGuid().ToString("N");
            // Every block opens a serializer on a settings file name never used before, so
            // whatever the next block finds was carried there by SaveTermElement.
            using (var settings = new UserSettingsSerializer("settings-" + Guid.NewGuid().ToString("N") + ".xml"))
            {
                // SetElementValue adds the child when it is missing or replaces its value, storing
                // 1 as the text "1".
                UserSettingsSerializer.Instance.getTermElement().SetElementValue(mac, 1);
                UserSettingsSerializer.Instance.SaveTermElement();
            }
            using (var settings = new UserSettingsSerializer("settings-" + Guid.NewGuid().ToString("N") + ".xml"))
            {
                // Single also checks that saving did not leave the entry twice.
                var kept = UserSettingsSerializer.Instance.getTermElement().Elements().Single(e => e.Name.LocalName == mac);
                Assert.Equal("1", kept.Value);
                kept.Remove();
                UserSettingsSerializer.Instance.SaveTermElement();
            }
            using (new UserSettingsSerializer("settings-" + Guid.NewGuid().ToString("N") + ".xml"))
                Assert.DoesNotContain(UserSettingsSerializer.Instance.getTermElement().Elements(), e => e.Name.LocalName == mac);
        }

        /// <summary>
        /// An empty file is not well-formed XML, so this checks that a term element can still be
        /// written and read back after the terms file was left holding nothing.
        /// </summary>
        [Fact]
        public void Terms_choice_is_kept_when_the_terms_file_was_left_empty()
        {
            var mac = "_" + Guid.NewGuid().ToString("N");
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WirelessAudio.Properties.Settings.Default.UserSettingsFolder);
            Directory.CreateDirectory(dir);
            // Overwrites any existing TermsCondition.xml with zero characters before the
            // serializer is created.
            File.WriteAllText(dir + "\\TermsCondition.xml", "");
            using (new UserSettingsSerializer("settings-" + Guid.NewGuid().ToString("N") + ".xml"))
            {
                UserSettingsSerializer.Instance.getTermElement().SetElementValue(mac, 1);
                UserSettingsSerializer.Instance.SaveTermElement();
            }
            using (new UserSettingsSerializer("settings-" + Guid.NewGuid().ToString("N") + ".xml"))
            {
                Assert.Contains(UserSettingsSerializer.Instance.getTermElement().Elements(), e => e.Name.LocalName == mac);
                // The entry is removed and saved again so the terms file does not keep this test's
                // element.
                UserSettingsSerializer.Instance.getTermElement().Elements().Single(e => e.Name.LocalName == mac).Remove();
                UserSettingsSerializer.Instance.SaveTermElement();
            }
        }
    }
}
