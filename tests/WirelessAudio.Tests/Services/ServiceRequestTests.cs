using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Deezer.Models;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;

namespace WirelessAudio.Tests.Services
{
    /// <summary>
    /// The streaming-service, My PC and search requests at the level below their view models (those use WPF types):
    /// the request factory builds the request, the communicator sends it to the speaker stand-in, the reply comes
    /// back to the command registered under service name + reply method (as ServiceBaseViewModel.RegisterCallBack
    /// registers it), and the list items the menu items build are made from its rows.
    /// </summary>
    [Collection("Speakers")]
    public class ServiceRequestTests
    {
        private static List<XElement> Rows(XElement reply) => reply.Descendants("menuitem").ToList();

        private static int Type(XElement row) => (int)row.Attribute("type");

        [Fact]
        public async Task Deezer_open_browse_play_and_search_through_the_generic_factory()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var opened = s.Registered("DeezerSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 3));
            Assert.Equal("Deezer", SpeakerSession.Value(await opened, "cpname"));

            var menu = s.Registered("DeezerSubMenu");
            s.Send(CPMRequestFactory.Get("GetCpSubmenu", null));
            var tabs = (await menu).Descendants("submenuitem").Select(e => (string)e.Attribute("text")).ToList();
            Assert.Equal(new[] { "Charts", "Albums" }, tabs);

            // a tab's list: the track rows (type 1) become Deezer track items, as DeezerWhatsHotMenuItem builds them
            var list = s.Registered("DeezerRadioList");
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            var tracks = Rows(await list).Select(r => new DeezerTrackListItem(r, null, null, null)).ToList();
            Assert.Equal(new[] { "Morning Light", "Paper Boats", "Slow River" }, tracks.Select(t => t.Title));
            Assert.Equal(1002, tracks[1].ContentID);

            var playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPlaySelect", tracks[1].ContentID));
            Assert.Equal("Paper Boats", SpeakerSession.Value(await playing, "title"));

            // an album row (type 4) opens its own list
            list = s.Registered("DeezerRadioList");
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "2", 0, 30));
            var album = Rows(await list).Single();
            Assert.Equal((int)ListItemType.Album, Type(album));
            var albumItem = new AlbumListItem(album, null);
            list = s.Registered("DeezerRadioList");
            s.Send(CPMRequestFactory.Get("GetSelectRadioList", albumItem.ContentID, 0, 30));
            Assert.Equal(2, Rows(await list).Count);

            var found = s.Registered("DeezerQueryList");
            s.Send(CPMRequestFactory.Get("SearchQuery", "light", 0, 30));
            Assert.Equal("Morning Light", new TrackListItem(Rows(await found).Single(), null).Title);
        }

        /// <summary>Opens Deezer, its Charts tab, and plays a track of it (the first by default): the service's queue is that tab.</summary>
        internal static async Task<XElement> PlayDeezerChartsTrack(SpeakerSession s, int contentId = 1001)
        {
            var opened = s.Registered("DeezerSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 3));
            await opened;
            var list = s.Registered("DeezerRadioList");
            s.Send(CPMRequestFactory.Get("SetSelectCpSubmenu", "1", 0, 30));
            await list;
            var playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPlaySelect", contentId));
            return await playing;
        }

        [Fact]
        public async Task Service_queue_plays_a_track_of_it_and_deletes_one()
        {
            // the speaker's queue for a service is read into the track items BasePlaylistViewModel builds
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            await PlayDeezerChartsTrack(s);

            var queue = s.Registered("DeezerRadioPlayList");
            s.Send(CPMRequestFactory.Get("GetCpPlayerPlaylist", 0, 30));
            var reply = await queue;
            Assert.Equal("Playlist", SpeakerSession.Value(reply, "category"));
            var tracks = Rows(reply).Select(r => new TrackListItem(r, null, null, null)).ToList();
            Assert.Equal(3, tracks.Count);

            var playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPlayCpPlaylistTrack", tracks[2].ContentID));
            Assert.Equal("Slow River", SpeakerSession.Value(await playing, "title"));

            var deleted = s.Registered("DeezerDeleteStatus");
            s.Send(CPMRequestFactory.Get("DeleteTracksFromCpPlaylist", new object[] { tracks[0].ContentID }, "item"));
            await deleted;
            queue = s.Registered("DeezerRadioPlayList");
            s.Send(CPMRequestFactory.Get("GetCpPlayerPlaylist", 0, 30));
            Assert.Equal(new[] { "Paper Boats", "Slow River" }, Rows(await queue).Select(r => new TrackListItem(r, null).Title));
        }

        [Fact]
        public async Task Service_player_skips_back_and_forth_in_the_queue_and_shuffles()
        {
            // the player's next/previous/shuffle (BasePlayerViewModel) move within the service's queue;
            // each track comes back as RadioInfo, an end of the queue as a SkipInfo error the player shows
            using var s = new SpeakerSession(SpeakersFixture.SecondIp);
            await PlayDeezerChartsTrack(s);

            var playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetSkipCurrentTrack", null));
            Assert.Equal("Paper Boats", SpeakerSession.Value(await playing, "title"));
            playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetPreviousTrack", null));
            Assert.Equal("Morning Light", SpeakerSession.Value(await playing, "title"));
            var skip = s.Registered("DeezerSkipInfo");
            s.Send(CPMRequestFactory.Get("SetPreviousTrack", null));         // first of the queue, no repeat
            Assert.NotEqual("", SpeakerSession.Value(await skip, "errmessage"));

            s.Send(CPMRequestFactory.Get("SetToggleShuffle", 1));
            playing = s.Registered("DeezerRadioInfo");
            s.Send(CPMRequestFactory.Get("SetSkipCurrentTrack", null));
            var shuffled = await playing;
            Assert.Equal("1", SpeakerSession.Value(shuffled, "shufflemode"));
            Assert.Contains(SpeakerSession.Value(shuffled, "title"), new[] { "Paper Boats", "Slow River" });
            s.Send(CPMRequestFactory.Get("SetToggleShuffle", 0));
        }

        [Fact]
        public async Task Global_search_result_plays_by_its_media_id_and_its_album_opens()
        {
            // a found song is played by its service and media id (GlobalSearchBaseMenuItem.SetPlaySelectCommand),
            // an album result opened with Browse lists that album's songs
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var found = s.Registered("RhapsodyGlobalSearch");
            s.Send(RequestsFactoryTuneIn.GlobalSearchSong("rain", 0, 30));
            var reply = await found;
            var song = new GblSearchTrackListItem(reply.Descendants("song").Single(), null) { Category = SpeakerSession.Value(reply, "cpname") };

            var playing = s.Registered("RhapsodyRadioInfo");
            s.Send(CPMRequestFactory.Get("PlayById", song.Category, song.Mediaid));
            Assert.Equal("Rain Song", SpeakerSession.Value(await playing, "title"));

            var browsed = s.Registered("Browse");
            s.Send(CPMRequestFactory.Get("Browse", song.Category, song.Mediaid, 0, 200, "album", 1451198837));
            reply = await browsed;
            Assert.Equal("album", SpeakerSession.Value(reply, "category"));
            Assert.Equal(new[] { "Rain Song" }, reply.Descendants("song").Select(r => new GblSearchTrackListItem(r, null).Title));

            // an artist search gives one row per hit: ProcessArtistListResponse takes every <artist> and <album> in the reply
            found = s.Registered("RhapsodyGlobalSearch");
            s.Send(RequestsFactoryTuneIn.GlobalSearchArtist("rain", 0, 30));
            reply = await found;
            Assert.Equal(new[] { "t3002" }, reply.Descendants("artist").Select(r => (string)r.Element("mediaid")));
            Assert.Empty(reply.Descendants("album"));
        }

        [Fact]
        public async Task TuneIn_open_browse_folders_play_and_search_through_its_factory()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var opened = s.Registered("TuneInRadioSelected");
            s.Send(RequestsFactoryTuneIn.SetSelectRadio());
            await opened;

            var list = s.Registered("TuneInRadioList");
            s.Send(RequestsFactoryTuneIn.BrowseMain(0, 30));
            var folders = Rows(await list).Select(r => new DefaultListItem(r, null)).ToList();
            Assert.Equal(new[] { "Local Radio", "Music" }, folders.Select(f => f.Title));

            list = s.Registered("TuneInRadioList");
            s.Send(RequestsFactoryTuneIn.GetSelectRadioList(folders[1].ContentID, 0, 30));
            var rows = Rows(await list);
            Assert.Equal(new[] { 0, 0, 2 }, rows.Select(Type));           // two sub-folders, then a station
            var station = new RadioListItem(rows[2], null);

            var playing = s.Registered("TuneInRadioInfo");
            s.Send(RequestsFactoryTuneIn.SetPlaySelect(station.ContentID));
            Assert.Equal("Top 40 Now", SpeakerSession.Value(await playing, "title"));

            // the Milk player's factory asks the same speaker for what it plays
            playing = s.Registered("TuneInRadioInfo");
            s.Send(RequestFactoryMilk.GetRadioInfo());
            Assert.Equal("Top 40 Now", SpeakerSession.Value(await playing, "title"));

            var found = s.Registered("TuneInQueryList");
            s.Send(RequestsFactoryTuneIn.SearchQuery("jazz", 0, 30));
            Assert.Equal(new[] { "City Jazz 101.1", "Smooth Jazz Lounge" }, Rows(await found).Select(r => new RadioListItem(r, null).Title));
        }

        [Fact]
        public async Task TuneIn_presets_answer_under_TuneIn_before_it_is_selected_and_with_another_service_active()
        {
            // the Favourites tab asks for the presets first; a fresh speaker has no service selected
            using var speaker = new SpeakerStandIn.SpeakerDevice("127.0.0.3", dataFile: SpeakersFixture.DataFile);
            speaker.Start();
            using var s = new SpeakerSession("127.0.0.3");
            var presets = s.Registered("TuneInPresetList");
            s.Send(RequestsFactoryTuneIn.GetPresetList(0, 100));
            Assert.Equal("0", SpeakerSession.Value(await presets, "listcount"));

            var opened = s.Registered("TuneInRadioSelected");
            s.Send(RequestsFactoryTuneIn.SetSelectRadio());
            await opened;
            var playing = s.Registered("TuneInRadioInfo");
            s.Send(RequestsFactoryTuneIn.SetPlaySelect(101));
            await playing;
            var saved = s.Registered("TuneInSavePreset");
            s.Send(RequestsFactoryTuneIn.SetSavePreset());
            Assert.Equal("ok", SpeakerSession.Result(await saved));

            var deezer = s.Registered("DeezerSelectCpService");
            s.Send(CPMRequestFactory.Get("SetCpService", 3));
            await deezer;
            presets = s.Registered("TuneInPresetList");
            s.Send(RequestsFactoryTuneIn.GetPresetList(0, 100));
            Assert.Equal("101", SpeakerSession.Value(await presets, "contentid"));
            playing = s.Registered("TuneInRadioInfo");
            s.Send(RequestsFactoryTuneIn.SetPlayPreset(101, 0));
            Assert.Equal("City Jazz 101.1", SpeakerSession.Value(await playing, "title"));
            presets = s.Registered("TuneInPresetList");
            s.Send(RequestsFactoryTuneIn.SetRemovePresetList(new[] { 101 }));
            Assert.Equal("0", SpeakerSession.Value(await presets, "listcount"));

            // the list can name the presets by media id as well
            saved = s.Registered("TuneInSavePreset");
            s.Send(RequestsFactoryTuneIn.SetSavePreset());
            await saved;
            presets = s.Registered("TuneInPresetList");
            s.Send(RequestsFactoryTuneIn.SetRemovePresetList(new[] { "s101" }));
            Assert.Equal("0", SpeakerSession.Value(await presets, "listcount"));
        }

        [Fact]
        public async Task MyPc_opens_and_plays_a_song_and_an_album_from_the_requests_of_the_dms_factory()
        {
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            // opening My PC points the speaker at this PC's server (MyPcSourceViewModel.ActivateCommand)
            var dms = SpeakerSession.Next(h => s.Events.OnReturnDmsResponse += h);
            s.Send(RequestsFactoryDms.SetDMS("uuid:pc"));
            Assert.Equal("uuid:pc", SpeakerSession.Value(await dms, "device_udn"));

            var song = SpeakerSession.Next(h => s.Events.OnMusicInfoResponse += h, r => SpeakerSession.Value(r, "objectid") == "songs:0007");
            s.Send(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, 1, "uuid:pc", "songs:0007", "PC", "Song", "", "Artist"));
            Assert.Equal("Song", SpeakerSession.Value(await song, "title"));

            // an album plays from its first song, with the album as the parent (MyPcAlbumListItem.PlayAlbumCommand)
            var album = SpeakerSession.Next(h => s.Events.OnMusicInfoResponse += h, r => SpeakerSession.Value(r, "objectid") == "songs:0101");
            s.Send(RequestsFactoryDms.SetFolderPlaybackControl("uuid:pc", "albums:0100", "songs:0101", 0, "myphone", "PC"));
            await album;
            var status = SpeakerSession.Next(h => s.Events.OnPlayStatusResponseUic += h);
            s.Send(RequestsFactoryUic.GetPlayStatus());
            Assert.Equal("play", SpeakerSession.Value(await status, "playstatus"));
        }

        /// <summary>A checked My PC row as the list overload of SetNewPlaylistPlaybackControl reads it (dynamic).</summary>
        public sealed class Song { public string ObjectID, Title, Thumbnail = "", Artist = "A"; }

        [Fact]
        public async Task MyPc_checked_songs_replace_the_queue_and_play_from_the_first()
        {
            // the first song comes with SetNewPlaylistPlaybackControl (type "last"), the rest
            // follow as AddSongsToMultiQueue (MyPcBaseMenuItem.PlayCheckedExecute, then MyPcPlaylists.SetQueueList)
            using var s = new SpeakerSession(SpeakersFixture.FirstIp);
            var old = SpeakerSession.Next(h => s.Events.OnMusicInfoResponse += h, r => SpeakerSession.Value(r, "objectid") == "songs:0001");
            s.Send(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, 1, "uuid:pc", "songs:0001", "PC", "Old", "", "A"));
            await old;

            var songs = new List<object> { new Song { ObjectID = "songs:0201", Title = "One" }, new Song { ObjectID = "songs:0202", Title = "Two" } };
            var first = SpeakerSession.Next(h => s.Events.OnMusicInfoResponse += h, r => SpeakerSession.Value(r, "objectid") == "songs:0201");
            s.Send(RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0, songs.Count, "uuid:pc", ref songs, "PC"));
            Assert.Equal("One", SpeakerSession.Value(await first, "title"));

            var added = SpeakerSession.Next(h => s.Events.OnAddSongsToMultiQueueResult += h);
            s.Send(RequestsFactoryDms.SetQueuelist("uuid:pc", songs));
            Assert.Equal("2", SpeakerSession.Value(await added, "totalcount"));   // the old song is gone
        }

        [Fact]
        public async Task Search_across_two_services_groups_the_results_by_service()
        {
            // The song search the source list sends names three services; each the speaker has answers with
            // its own GlobalSearch reply, which reaches the command the global search registers under "GlobalSearch".
            using var s = new SpeakerSession(SpeakersFixture.SecondIp);
            var replies = new List<XElement>();
            var both = new TaskCompletionSource<bool>();
            s.Communicator.Register("GlobalSearch", new SpeakerSession.Command(p =>
            {
                lock (replies) { replies.Add((XElement)p); if (replies.Count == 2) both.TrySetResult(true); }
            }));
            s.Send(RequestsFactoryTuneIn.GlobalSearchSong("jazz", 0, 30));
            await both.Task.WaitAsync(SpeakerSession.Timeout);

            var results = replies.SelectMany(r => r.Descendants("song").Select(row => new GblSearchTrackListItem(row, null)
                { Category = SpeakerSession.Value(r, "cpname") })).OrderBy(i => i.Category).ToList();
            Assert.Equal(new[] { "Rhapsody", "TuneIn", "TuneIn" }, results.Select(r => r.Category));
            Assert.Equal("Jazz Morning", results[0].Title);
            Assert.Equal("s101", results[1].Mediaid);                       // a station is played by its media id (PlayById)
        }
    }
}
