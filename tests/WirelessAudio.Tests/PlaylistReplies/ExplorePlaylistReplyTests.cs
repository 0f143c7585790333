using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.Anghami.ViewModels;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using WirelessAudio.Views.PlayListWindow;
using Xunit;

namespace WirelessAudio.Tests.PlaylistReplies
{
    /// <summary>A playlist reply goes back to the Explore tab that sent the request, though the Anghami player registers the same reply names.</summary>
    [Collection("Speakers")]
    public class ExplorePlaylistReplyTests
    {
        /// <summary>
        /// Explore (list 1) holds two tracks; Playlists (list 2) holds one playlist, Road Trip, of
        /// type 7, which the add-to-playlist step offers.
        /// </summary>
        private const string Ip = "127.0.0.41", Data = @"<services><service cpname=""Anghami"" cpid=""21"" signinstatus=""1"" username=""listener"">
  <list id=""1"" title=""Explore"">
    <menuitem type=""1""><title>One</title><contentid>11</contentid></menuitem>
    <menuitem type=""1""><title>Two</title><contentid>12</contentid></menuitem>
  </list>
  <list id=""2"" title=""Playlists""><list id=""3"" title=""Road Trip"" type=""7"" /></list>
</service></services>";

        /// <summary>The Anghami source as Explore is handed it: replies come back under the service's name.</summary>
        private sealed class Anghami : ServiceBaseViewModel
        {
            /// <summary>
            /// Passes cpid 21 and sets _serviceName, so replies are keyed under "Anghami" plus the
            /// reply method.
            /// </summary>
            public Anghami(ISpeakerCommunicator communicator) : base(communicator, 21) { _serviceName = "Anghami"; }
        }

        [Fact]
        public void Explore_add_to_playlist_reply_reaches_Explore_not_the_player()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var anghami = new Anghami(s.Communicator);
            var explore = new ExploreNewMenuItem(anghami, 1, "Explore");
            int lists = 0, player = 0;
            anghami.RegisterCallBack("RadioList", new RelayCommand(p => { explore.ProcessListResponce((XElement)p); anghami.IsBusy = false; lists++; }));
            // AnghamiPlayerViewModel, made when Anghami plays, registers its own PlaylistAdded command under the same key
            s.Communicator.Register("AnghamiPlaylistAdded", new SpeakerSession.Command(p => player++));
            // Selecting the service and then activating the tab lists it; the first reply fills
            // ListItems.
            s.Send(CPMRequestFactory.Get("SetCpService", 21));
            explore.Activate();
            Assert.True(SpinWait.SpinUntil(() => lists == 1, SpeakerSession.Timeout));

            // Adding the selected first row fetches the user's playlists into PlaylistItems, one
            // here (Road Trip).
            explore.ListItems[0].IsSelected = true;
            explore.AddToPlayListCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => explore.PlaylistItems.Count == 1, SpeakerSession.Timeout));
            // Stands for the picker's OK: the chosen playlist together with the window Explore
            // showed.
            explore.AddToPlayListCompletedCommand.Execute(new object[] { explore.PlaylistItems[0], new _7DigitalPlayListWindow() });

            // Explore's reply command lists the tab again
            Assert.True(SpinWait.SpinUntil(() => lists == 2, SpeakerSession.Timeout));
            // The player's counter stays at zero: the PlaylistAdded reply reached Explore only.
            Assert.Equal(0, player);
        }

        [Fact]
        public void Explore_list_of_one_track_shows_as_a_playlist()
        {
            // A separate address and data, so that the Explore list holds a single track.
            const string ip = "127.0.0.85", data = @"<services><service cpname=""Anghami"" cpid=""21"" signinstatus=""1"" username=""listener"">
  <list id=""1"" title=""Explore""><menuitem type=""1""><title>Only</title><contentid>11</contentid></menuitem></list>
</service></services>";
            using var speaker = SpeakersFixture.Start(ip, data);
            using var s = new SpeakerSession(ip);
            var anghami = new Anghami(s.Communicator);
            var explore = new ExploreNewMenuItem(anghami, 1, "Explore");
            int lists = 0;
            anghami.RegisterCallBack("RadioList", new RelayCommand(p => { explore.ProcessListResponce((XElement)p); anghami.IsBusy = false; lists++; }));
            s.Send(CPMRequestFactory.Get("SetCpService", 21));
            explore.Activate();
            Assert.True(SpinWait.SpinUntil(() => lists == 1, SpeakerSession.Timeout));

            Assert.Single(explore.ListItems);
            // A single row still marks the tab as a playlist.
            Assert.True(explore.IsPlayList);
        }
    }
}
