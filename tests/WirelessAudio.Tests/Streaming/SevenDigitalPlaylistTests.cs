using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Streaming
{
    /// <summary>7digital's Your Music and player put tracks into the user's playlists with the factory's key-only templates.</summary>
    [Collection("Speakers")]
    public class SevenDigitalPlaylistTests
    {
        private const string Ip = "127.0.0.16", Data = @"<services><service cpname=""7digital"" cpid=""9"" signinstatus=""1"" username=""listener"">
  <list id=""1"" title=""Tracks"">
    <menuitem type=""1""><title>One</title><contentid>11</contentid></menuitem>
    <menuitem type=""1""><title>Two</title><contentid>12</contentid></menuitem>
    <menuitem type=""1""><title>Three</title><contentid>13</contentid></menuitem>
  </list>
  <list id=""2"" title=""Playlists"" />
</service></services>";

        [Fact]
        public async Task Checked_tracks_make_a_new_playlist_and_the_player_adds_the_track_playing_to_it()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var opened = s.Registered("7digitalSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 9));
            await opened;
            var list = s.Registered("7digitalRadioList");
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            // Each TrackListItem is built with a null second argument; only the rows' ContentID is
            // used after this.
            var tracks = (await list).Descendants("menuitem").Select(r => new TrackListItem(r, null)).ToList();

            // _7digitalYourMusic.OnAddToPlayListCompletedCommand: the checked tracks as the items of a new playlist
            var created = s.Registered("7digitalPlaylistCreated");
            // The CreatePlaylist template gets the name Road and, as its second value, the item
            // templates for contentid 11 and 12 joined together.
            s.Send(string.Format(CPMRequestFactory.Get("CreatePlaylist"), "Road", string.Concat(tracks.Take(2).Select(t => CPMRequestFactory.Get("item", t.ContentID)))));
            Assert.Equal("ok", SpeakerSession.Result(await created));

            // the player's picker (_7digitalPlayerViewModel) registers UserPlaylists without the service name
            var mine = s.Registered("UserPlaylists");
            s.Send(CPMRequestFactory.Get("GetMyPlaylists", 0, 25));
            // Single expects Road to be the only playlist, since the data starts with none.
            var road = (await mine).Descendants("menuitem").Select(e => new _7DigitalPlaylist(e)).Single();
            Assert.Equal("Road", road.PlaylistName);

            var playing = s.Registered("7digitalRadioInfo");
            // Playing the third track (contentid 13) makes it the current track that
            // AddToPlaylistCurrentPlaying adds.
            s.Send(CPMRequestFactory.Get("SetPlaySelect", tracks[2].ContentID));
            await playing;
            var added = s.Registered("7digitalPlaylistAdded");
            // Only the playlist's ContentId is passed; the track to add is whatever is playing.
            s.Send(string.Format(CPMRequestFactory.Get("AddToPlaylistCurrentPlaying"), road.ContentId));
            Assert.Equal("ok", SpeakerSession.Result(await added));

            // opened from the Playlists tab, the playlist holds the three tracks and is still of the playlists (Delete removes from it)
            var service = new ServiceOnSpeaker(s, "7digital");
            var tab = new BaseMenuItem(service, 2, "Playlists");
            int lists = 0;
            // The callback counts list replies so the test can wait first for the tab's list and
            // then for the playlist opened from it.
            service.RegisterCallBack("RadioList", new RelayCommand(p => { tab.ProcessListResponce((XElement)p); lists++; }));
            tab.Activate();
            Assert.True(SpinWait.SpinUntil(() => lists == 1, SpeakerSession.Timeout));
            // CurrentItem is set before the row's select command runs.
            tab.CurrentItem = tab.ListItems.Single();
            ((DefaultListItem)tab.CurrentItem).ItemSelectCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => lists == 2, SpeakerSession.Timeout));
            // The order One, Two, Three is the two tracks the playlist was created with, then the
            // one added while playing.
            Assert.Equal(new[] { "One", "Two", "Three" }, tab.ListItems.Select(r => r.Title));
            Assert.Equal(ItemType.Playlists, tab.CurrentItemType);
        }
    }
}
