using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services.Anghami.ViewModels;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.PlayerExtras
{
    /// <summary>The Pandora player's bookmark and why-this-track, 8tracks' mix like, Anghami's promotion codes.</summary>
    [Collection("Speakers")]
    public class PlayerExtrasTests
    {
        /// <summary>
        /// Pandora's station 61 carries the trackexplain text, 8tracks' Home list holds mix 51, and
        /// Anghami holds WELCOME30, the code the redeem test expects to be accepted.
        /// </summary>
        private const string Ip = "127.0.0.63", Data = @"<services>
  <service cpname=""Pandora"" cpid=""1"" signinstatus=""1"" username=""listener"">
    <menuitem type=""2""><title>Trio Radio</title><contentid>61</contentid><trackexplain>Swing and a walking bass</trackexplain></menuitem>
  </service>
  <service cpname=""8tracks"" cpid=""17"" signinstatus=""1"" username=""listener"">
    <list id=""1"" title=""Home""><menuitem type=""2""><title>Rainy Day Mix</title><contentid>51</contentid></menuitem></list>
  </service>
  <service cpname=""Anghami"" cpid=""21"" signinstatus=""1"" username=""listener""><promotion code=""WELCOME30"" /></service>
</services>";

        /// <summary>PandoraPlayerViewModel's BookMarkCommand and WhyThisTrackCommand: their handlers read the result and trackexplain.</summary>
        [Fact]
        public async Task Pandora_bookmark_and_why_this_track_are_reported_for_the_station_playing()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            // Each wait is registered before its request is sent, so the reply has a handler when
            // it comes back.
            var playing = s.Registered("PandoraRadioInfo");
            s.Send(CPMRequestFactory.Get("SetCpService", 1));
            s.Send(RequestsFactoryPandora.SetPlaySelect(61));
            await playing;

            // Both waits are set up before either request goes out, so neither reply can arrive
            // unhandled while the other is awaited.
            var bookmark = s.Registered("PandoraBookmarkSong");
            var explain = s.Registered("PandoraTrackExplain");
            s.Send(RequestsFactoryPandora.AddSongBookmark());
            s.Send(RequestsFactoryPandora.WhyThisTrack());
            Assert.Equal("ok", Result(await bookmark));
            Assert.Equal("Swing and a walking bass", Value(await explain, "trackexplain"));
        }

        /// <summary>A mix row's like (MixListItem.LikeStatusCommand) sends SetLikeMix for the mix playing; its handler sets the like from the reply, as the player does from RadioInfo, also with later rows built.</summary>
        [Fact]
        public async Task EightTracks_mix_playing_is_liked_from_its_row()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var list = s.Registered("8tracksRadioList");
            s.Send(CPMRequestFactory.Get("SetCpService", 17));
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            var mixes = await list;
            var row = new MixListItem(new ServiceOnSpeaker(s, "8tracks"), mixes.Descendants("menuitem").First(), null);
            // A second item for the same row, built before the like, to check that a row made
            // later does not take the reply away from the first.
            _ = new MixListItem(new ServiceOnSpeaker(s, "8tracks"), mixes.Descendants("menuitem").First(), null);   // a later row of the list
            var playing = s.Registered("8tracksRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPlaySelect", row.ContentID));
            await playing;

            int told = 0;
            // Counts only LikeStatus notices; other property changes are ignored.
            row.PropertyChanged += (_, e) => told += e.PropertyName == "LikeStatus" ? 1 : 0;
            row.LikeStatusCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => told == 2, SpeakerSession.Timeout));   // the command's own notice, then LikeStatusResponce's
            Assert.True(row.LikeStatus);
            // Reads the speaker's own RadioInfo afterwards, so the like is shown to be held by the
            // speaker ("1"), not just by the row.
            playing = s.Registered("8tracksRadioInfo");
            s.Send(RequestsFactoryTuneIn.GetRadioInfo());   // BaseSpeakerViewModel's; _8tracksPlayerViewModel.GetPlayerInfo reads the mix's like from it
            Assert.Equal("1", Value(await playing, "mixlikestatus"));
        }

        /// <summary>ReedemMenuItem's RedeemCommand; AnghamiSourceViewModel.RedeemResponse reports success unless the reply has an errcode.</summary>
        [Fact]
        public async Task Anghami_code_of_the_service_is_redeemed_and_a_wrong_code_refused()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var opened = s.Registered("AnghamiSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 21));
            await opened;
            var redeem = new ReedemMenuItem(new ServiceOnSpeaker(s, "Anghami"), 1, "Redeem");

            // WELCOME30 must come back without an errcode and WELCOME31 with one; each pass
            // registers for the Promotions reply before redeeming.
            foreach (var (code, error) in new[] { ("WELCOME30", false), ("WELCOME31", true) })
            {
                var answer = s.Registered("AnghamiPromotions");
                redeem.Code = code;
                redeem.RedeemCommand.Execute(null);
                Assert.Equal(error, Value(await answer, "errcode") != null);
            }
        }
    }
}
