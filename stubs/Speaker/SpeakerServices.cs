// Speaker stand-in: reply envelope, dispatch, and the streaming services (CPM commands) browsed from the data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SpeakerStandIn
{
    public partial class SpeakerDevice
    {
        /// <summary>The replies to one command: to the asker only, or pushed to every connection.</summary>
        private class Answer
        {
            public readonly List<(XElement Reply, bool All)> List = new List<(XElement, bool)>();
            private readonly SpeakerDevice _d;
            private readonly string _prefix;
            public Answer(SpeakerDevice d, string prefix) { _d = d; _prefix = prefix; }
            public void Reply(string method, params object[] c) => List.Add((_d.Env(_prefix, method, true, c), false));
            public void Push(string method, params object[] c) => List.Add((_d.Env(_prefix, method, true, c), true));
            public void Ng(string method, string error) => List.Add((_d.Env(_prefix, method, false, new object[] {
                _prefix == "CPM" && _d._cp != null ? E("cpname", A(_d._cp, "cpname")) : null, E("errcode", error), E("errmessage", error) }), false)); // cpname: a service's error reaches its command
        }

        private XElement Env(string prefix, string method, bool ok, object[] content) =>
            new XElement(prefix == "CPM" ? "CPM" : "UIC", E("method", method), E("version", "1.0"), E("speakerip", Ip), E("user_identifier", ""),
                new XElement("response", new XAttribute("result", ok ? "ok" : "ng"), content));

        private List<(XElement Reply, bool All)> Handle(Request r)
        {
            var a = new Answer(this, r.Prefix);
            try
            {
                lock (_lock)
                    if (!(r.Prefix == "CPM" ? Cpm(r, a) : Uic(r, a))) a.Ng(r.Name, "UNKNOWN_COMMAND");
            }
            catch (Exception e) // a parameter the command can't take (e.g. a date out of range)
            {
                a = new Answer(this, r.Prefix);
                a.Ng(r.Name, e.GetType().Name);
            }
            return a.List;
        }

        // Services: <service cpname cpid signinstatus username> holding <list id title [type]> (nested lists are folders)
        // with <menuitem> entries, and one <search title> of <menuitem>s (see services.xml).
        private List<XElement> _services = new List<XElement>();
        private XElement _cp, _station;                       // active service, the item playing
        private string _stationCp;                            // the service of the item playing
        private readonly List<XElement> _path = new List<XElement>();   // browse position in the active service
        private readonly List<XElement> _presets = new List<XElement>();
        private readonly List<XElement> _cpQueue = new List<XElement>();  // the service's play queue: the list the item was played from
        private readonly HashSet<string> _liked = new HashSet<string>();   // liked/favourite items: cpname/contentid
        private readonly Random _random = new Random();

        private static string A(XElement e, string name) => (string)e.Attribute(name) ?? "";

        private object[] Cp(XElement s) => new object[] { E("cpname", A(s, "cpname")), E("signinstatus", A(s, "signinstatus")), E("username", A(s, "username")) };

        private IEnumerable<XElement> Level() => (_path.Count == 0 ? _cp : _path[^1]).Elements().Where(e => e.Name == "list" || e.Name == "menuitem");

        private static XElement Item(XElement e) => e.Name != "list" ? new XElement(e) :
            new XElement("menuitem", new XAttribute("type", e.Attribute("type")?.Value ?? "0"), E("title", A(e, "title")), E("contentid", A(e, "id")), E("description", ""), E("thumbnail", ""));

        private void List(Answer a, Request r, string method, string root, string category, IEnumerable<XElement> items)
        {
            var all = items.Select(Item).ToList();
            var page = all.Skip(r.Int("startindex")).Take(r.Int("listcount", all.Count)).ToList();
            a.Reply(method, E("cpname", A(_cp, "cpname")), E("root", root), new XElement("category", new XAttribute("isroot", _path.Count <= 1 || A(_path[^1], "isroot") == "1" ? 1 : 0), category),
                E("startindex", r.Int("startindex")), E("listcount", page.Count), E("totallistcount", all.Count), new XElement("menulist", page));
        }

        private void Browse(Answer a, Request r) => List(a, r, "RadioList", _path.Count > 0 ? A(_path[0], "title") : A(_cp, "cpname"),
            _path.Count > 0 ? A(_path[^1], "title") : A(_cp, "cpname"), Level());

        private XElement Playing => _services.FirstOrDefault(x => A(x, "cpname") == _stationCp) ?? _cp;   // the service of the item playing

        private string Liked => _stationCp + "/" + (string)_station.Element("contentid");
        private string LikedMix => Liked + "/mix";   // the like of the mix playing (8tracks), kept apart from its track's

        // presetindex: the contentid of the preset the station is (the app plays and removes presets by it), -1 when none
        private object[] RadioInfo() => new object[] { E("cpname", _stationCp), F("playstatus"), _station.Elements().Select(e => new XElement(e)),
            E("shufflemode", A(Playing, "shufflemode") == "1" ? 1 : 0), E("repeatmode", Request.ToInt(A(Playing, "repeatmode"))), E("likestatus", _liked.Contains(Liked) ? 1 : 0), E("mixlikestatus", _liked.Contains(LikedMix) ? 1 : 0),
            E("presetindex", _presets.Any(p => (string)p.Element("contentid") == (string)_station.Element("contentid")) ? (string)_station.Element("contentid") : "-1") };

        private object[] PresetList(XElement cpname) => new object[] { cpname, E("listcount", _presets.Count), new XElement("presetlist", _presets.Select(p => new XElement(p))) };

        // A result row without its artist/album fields: the app collects <artist>/<album> rows from anywhere in the reply.
        private static XElement Row(string name, XElement item) => new XElement(name, item.Elements().Where(e => e.Name != "artist" && e.Name != "album"));

        // The items of a service, wherever they stand in its data, with the first of each contentid.
        private static IEnumerable<XElement> Items(XElement service) => service.Descendants("menuitem").GroupBy(m => (string)m.Element("contentid")).Select(g => g.First());

        private void PlayStation(Answer a, XElement item, string cp = null)
        {
            _station = item;
            _stationCp = cp ?? A(_cp, "cpname");
            S["function"] = "wifi"; S["submode"] = "cp";
            SetStatus("play", 0);
            a.Push("RadioInfo", RadioInfo());
            a.Push("PlaybackStatus", E("cpname", _stationCp), F("playstatus"));
        }

        private bool Cpm(Request r, Answer a)
        {
            XElement s, item;
            switch (r.Name)
            {
                case "GetCpList":
                    a.Reply("CpList", E("listtotalcount", _services.Count), new XElement("cplist", _services.Skip(r.Int("liststartindex")).Take(r.Int("listcount", 20))
                        .Select(x => new XElement("cp", E("cpid", A(x, "cpid")), Cp(x)))));
                    return true;
                case "GetCpInfo":
                    s = _services.FirstOrDefault(x => A(x, "cpname") == r["cpname"]);
                    a.Reply("CpInfo", E("cpname", r["cpname"]), E("signinstatus", s == null ? "0" : A(s, "signinstatus")));
                    return true;
                case "SetCpService":
                case "SetSelectRadio":
                case "SetSelectAmazonCp":
                    s = _services.FirstOrDefault(x => r.Name == "SetCpService" ? A(x, "cpid") == r["cpservice_id"] : A(x, "cpname") == (r.Name == "SetSelectRadio" ? "TuneIn" : "Amazon"));
                    string method = r.Name == "SetSelectRadio" ? "RadioSelected" : r.Name == "SetCpService" ? "SelectCpService" : "AmazonCpSelected";
                    if (s == null) { a.Ng(method, "NO_SUCH_SERVICE"); return true; }
                    if (_cp != s) { _cp = s; _path.Clear(); }
                    a.Push(method, Cp(s), method == "AmazonCpSelected" && A(s, "signinstatus") != "1" ? E("errcode", 4000) : null); // 4000: not registered (Get started)
                    return true;
                case "SetLocale":
                    a.Reply(r.Name);
                    return true;
                case "GetRadioInfo":
                    if (_station == null) a.Ng("RadioInfo", "NOT_PLAYING"); else a.Reply("RadioInfo", RadioInfo());
                    return true;
                case "GlobalSearch": // a plain GlobalSearch reply for each named service the data file holds: its search items that match, as <type> rows
                    string type = r["type"] ?? "song", gq = (r["query"] ?? "").ToLowerInvariant();
                    var names = r.P.Where(p => p.Name == "cpnames").SelectMany(p => p.Items).ToList();
                    foreach (var x in _services.Where(x => names.Contains(A(x, "cpname"))))
                    {
                        // song rows keep their artist/album fields, other rows don't (Row)
                        var rows = (x.Element("search")?.Elements("menuitem") ?? Enumerable.Empty<XElement>())
                            .Where(m => ((string)m.Element("title") ?? "").ToLowerInvariant().Contains(gq))
                            .Select(m => type == "song" ? new XElement(type, m.Elements()) : Row(type, m)).ToList();
                        a.Reply("GlobalSearch", E("cpname", A(x, "cpname")), E("category", type), E(type + "s", rows.Count), rows);
                    }
                    return true;
                case "PlayById": // a global-search result: the item of that media id in the named service, played as SetPlaySelect plays it
                case "Browse":   // an artist or album result opened: the service's songs of that artist/album become the browse level
                    s = _services.FirstOrDefault(x => A(x, "cpname") == r["cpname"]) ?? _cp;
                    item = s?.Descendants("menuitem").FirstOrDefault(m => (string)m.Element("mediaid") == (r["mediaid"] ?? r["contentid"]));
                    if (item == null) { a.Ng(r.Name == "Browse" ? "Browse" : "RadioInfo", "NO_SUCH_ITEM"); return true; }
                    if (_cp != s) { _cp = s; _path.Clear(); }
                    if (r.Name == "PlayById")
                    {
                        _cpQueue.Clear(); _cpQueue.Add(item);
                        PlayStation(a, item);
                        return true;
                    }
                    string by = r["type"] == "artist" ? "artist" : "album", value = (string)item.Element(by);
                    if (value == null) { a.Ng("Browse", "NO_SUCH_ITEM"); return true; }   // a station: no artist or album to open
                    _path.Clear();
                    _path.Add(new XElement("list", new XAttribute("id", r["contentid"]), new XAttribute("title", value), Items(s).Where(m => (string)m.Element(by) == value).Select(m => new XElement(m))));
                    var songs = Level().ToList();
                    a.Reply("Browse", E("cpname", A(s, "cpname")), E("category", r["type"]), E("startindex", r.Int("startindex")), E("totallistcount", songs.Count),
                        songs.Skip(r.Int("startindex")).Take(r.Int("listcount", songs.Count)).Select(m => Row("song", m)));
                    return true;
            }
            // Presets are TuneIn's (its factory builds these; the Favourites tab asks before TuneIn is selected): answered under TuneIn
            // whatever service is active, a player's save/remove under the service of the station playing (TuneIn's or iHeartRadio's player).
            bool preset = r.Name.Contains("Preset");
            if (_cp == null && !preset) { a.Ng(r.Name, "NO_SERVICE_SELECTED"); return true; }
            var cpname = E("cpname", preset ? (r.Name is "SetSavePreset" or "SetRemovePreset" ? _stationCp : null) ?? "TuneIn" : A(_cp, "cpname"));
            switch (r.Name)
            {
                case "SetSignIn":
                    _cp.SetAttributeValue("signinstatus", "1");
                    _cp.SetAttributeValue("username", r["username"] ?? "");
                    a.Push("SignInStatus", Cp(_cp));
                    break;
                case "SetSignOut":
                    _cp.SetAttributeValue("signinstatus", "0");
                    a.Push("SignOutStatus", cpname, E("signoutstatus", 1));
                    break;
                // Device registration: RegisterDevice hands out a new code for the active service, kept in its data. No website can
                // activate it here: a code handed out counts as activated, and the registration completes (the service signed in
                // under its data's username) when CheckRegistrationComplete asks, or for Amazon, which doesn't ask, in a DeviceInfo
                // pushed 5 seconds after its last code (activatein, counted down by Countdown), as if the user had entered it.
                case "RegisterDevice":
                    _cp.SetAttributeValue("registrationcode", _random.Next(100000, 1000000));
                    _cp.SetAttributeValue("activatein", A(_cp, "cpname") == "Amazon" ? 5 : null);
                    a.Reply("DeviceInfo", cpname, E("registrationcode", A(_cp, "registrationcode")));
                    break;
                case "CheckRegistrationComplete":
                    if (A(_cp, "registrationcode") == "") { a.Ng("RegisterStatus", "NOT_REGISTERED"); break; }
                    Registered(a, _cp, "RegisterStatus");
                    break;
                case "UnregisterDevice":
                    if (A(_cp, "signinstatus") != "1") { a.Ng("DeviceInfo", "NOT_REGISTERED"); break; }
                    _cp.SetAttributeValue("signinstatus", "0");
                    a.Push("DeviceInfo", cpname, E("unregister", 1));
                    break;
                case "GetCpSubmenu":
                    a.Reply("SubMenu", cpname, new XElement("submenu", new XAttribute("selected_id", 0),
                        _cp.Elements("list").Select(l => new XElement("submenuitem", new XAttribute("id", A(l, "id")), new XAttribute("text", A(l, "title"))))));
                    break;
                case "BrowseMain":
                    _path.Clear();
                    Browse(a, r);
                    break;
                case "SetSelectCpSubmenu":
                case "GetSelectRadioList":
                    item = (r.Name == "SetSelectCpSubmenu" ? _cp.Elements("list") : Level()).FirstOrDefault(l => l.Name == "list" && A(l, "id") == r["contentid"]);
                    if (item == null) { a.Ng("RadioList", "NO_SUCH_ITEM"); break; }
                    if (r.Name == "SetSelectCpSubmenu") _path.Clear();
                    _path.Add(item);
                    Browse(a, r);
                    break;
                case "GetUpperRadioList":
                    if (_path.Count > 0) _path.RemoveAt(_path.Count - 1);
                    Browse(a, r);
                    break;
                case "GetCurrentRadioList": Browse(a, r); break;
                case "SearchQuery":
                    var search = _cp.Element("search") ?? new XElement("search");
                    string q = (r["query"] ?? "").ToLowerInvariant();
                    List(a, r, "QueryList", A(search, "title"), r["query"] ?? "",
                        search.Elements("menuitem").Where(m => ((string)m.Element("title") ?? "").ToLowerInvariant().Contains(q)));
                    break;
                case "SetPlaySelect":
                case "GetStationData":
                    string id = r["selectitemid"] ?? r.P.SelectMany(p => p.Items).FirstOrDefault();
                    var items = Level().Concat(_cp.Element("search")?.Elements("menuitem") ?? Enumerable.Empty<XElement>()).Where(m => m.Name == "menuitem").ToList();
                    item = items.FirstOrDefault(m => (string)m.Element("contentid") == id) ?? Level().Where(m => m.Name == "menuitem").ElementAtOrDefault(Request.ToInt(id, -1));
                    if (item == null) { a.Ng(r.Name == "GetStationData" ? "StationData" : "RadioInfo", "NO_SUCH_ITEM"); break; }
                    if (r.Name == "SetPlaySelect")
                    {
                        _cpQueue.Clear();
                        _cpQueue.AddRange(Level().Contains(item) ? Level().Where(m => m.Name == "menuitem") : new[] { item });
                        PlayStation(a, item);
                    }
                    else a.Reply("StationData", "title description thumbnail stationurl".Split(' ').Select(k => E(k, (string)item.Element(k) ?? "")));
                    break;
                case "GetPlayStatus": a.Reply("PlaybackStatus", E("cpname", _stationCp ?? A(_cp, "cpname")), F("playstatus")); break;
                case "SetPlaybackControl":
                    if (_station == null) { a.Ng("PlaybackStatus", "NOT_PLAYING"); break; }
                    string pc = r["playbackcontrol"];
                    SetStatus(pc == "pause" ? "pause" : pc == "stop" ? "stop" : "play");
                    a.Push("PlaybackStatus", E("cpname", _stationCp), F("playstatus"));
                    break;
                case "SetSkipCurrentTrack":
                case "SetPreviousTrack":
                    int at = _station == null ? -1 : _cpQueue.IndexOf(_station), n = _cpQueue.Count, to = at + (r.Name == "SetPreviousTrack" ? -1 : 1);
                    if (at < 0) { a.Ng("SkipInfo", "NOT_PLAYING"); break; }
                    if (r.Name == "SetSkipCurrentTrack" && A(Playing, "shufflemode") == "1" && n > 1) to = (at + 1 + _random.Next(n - 1)) % n; // any other track
                    if (A(Playing, "repeatmode") is var rm && rm != "" && rm != "0") to = (to + n) % n;
                    if (to < 0 || to >= n) { a.Ng("SkipInfo", "NO_MORE_TRACKS"); break; }
                    PlayStation(a, _cpQueue[to]);
                    break;
                case "SetToggleShuffle":
                case "SetRepeatMode":
                    string mode = r.Name == "SetToggleShuffle" ? "shufflemode" : "repeatmode";
                    Playing.SetAttributeValue(mode, r.Int("mode").ToString());
                    a.Push(r.Name == "SetToggleShuffle" ? "ShuffleMode" : "RepeatMode", E("cpname", A(Playing, "cpname")), E(mode, r.Int("mode")));
                    break;
                case "SetLikeStatus":
                case "SetLikeMix":   // names no mix: the mix playing, liked apart from its track's like
                case "AddToFavoriteCurrentPlaying":
                case "RemoveFromFavoriteCurrentPlaying":
                    bool mix = r.Name == "SetLikeMix";
                    string liked = mix ? "MixLikeStatus" : r.Name == "SetLikeStatus" ? "LikeStatus" : r.Name.StartsWith("Add") ? "FavoriteAdded" : "FavoriteRemoved";
                    if (_station == null) { a.Ng(liked, "NOT_PLAYING"); break; }
                    string key = mix ? LikedMix : Liked;
                    if (r.Name.StartsWith("Add") || r.Name.StartsWith("SetLike") && r.Int("isLiked") == 1) _liked.Add(key); else _liked.Remove(key);
                    a.Push(liked, E("cpname", _stationCp), E(mix ? "mixlikestatus" : "likestatus", _liked.Contains(key) ? 1 : 0));
                    break;
                case "RemoveFromFavorite":   // the checked rows of a favourites list (their contentids) leave the list shown
                    var unfaved = r.P.SelectMany(p => p.Items).ToList();
                    Level().Where(m => m.Name == "menuitem" && unfaved.Contains((string)m.Element("contentid"))).ToList().ForEach(m => m.Remove());
                    a.Reply("FavoriteRemoved", cpname);
                    break;
                case "Equalizer": // the service's sound setting: the speaker's current equalizer preset
                    a.Reply("Equalizer", cpname, Eq(_preset));
                    break;
                case "GetCpPlayerPlaylist": List(a, r, "RadioPlayList", A(_cp, "cpname"), "Playlist", _cpQueue); break;
                case "SetPlayCpPlaylistTrack":
                    item = _cpQueue.FirstOrDefault(m => (string)m.Element("contentid") == r["selectitemid"]);
                    if (item == null) { a.Ng("RadioInfo", "NO_SUCH_ITEM"); break; }
                    PlayStation(a, item);
                    break;
                case "DeleteTracksFromCpPlaylist":
                    var ids = r.P.SelectMany(p => p.Items).ToList();
                    _cpQueue.RemoveAll(m => ids.Contains((string)m.Element("contentid")));
                    a.Reply("DeleteStatus", cpname);
                    break;
                case "GetPresetList":
                    a.Reply("PresetList", PresetList(cpname));
                    break;
                case "SetSavePreset":
                    if (_station == null) { a.Ng("SavePreset", "NOT_PLAYING"); break; }
                    _presets.Add(new XElement("preset", E("kind", "my"), "contentid mediaid thumbnail title description".Split(' ').Select(k => E(k, (string)_station.Element(k) ?? ""))));
                    a.Push("SavePreset", cpname);
                    break;
                case "SetRemovePreset":     // one preset (presetindex)
                case "SetRemovePresetList": // the presets listed (presetindexes)
                    var gone = r.Name == "SetRemovePreset" ? new List<string> { r["presetindex"] } : r.P.SelectMany(p => p.Items).ToList();
                    _presets.RemoveAll(p => gone.Contains((string)p.Element("mediaid")) || gone.Contains((string)p.Element("contentid"))); // the app names presets by contentid (presetindex) or mediaid
                    a.Push("PresetList", PresetList(cpname));
                    break;
                case "SetPlayPreset":
                    item = _presets.FirstOrDefault(p => (string)p.Element("contentid") == r["presetindex"]);   // presetindex: the preset's contentid
                    if (item == null) { a.Ng("RadioInfo", "NO_SUCH_ITEM"); break; }
                    PlayStation(a, item, "TuneIn");
                    break;
                case "SetMovePreset":   // the dragged preset (its contentid) takes the place of the one dropped on
                    item = _presets.FirstOrDefault(p => (string)p.Element("contentid") == r["presetfromindex"]);
                    int place = _presets.FindIndex(p => (string)p.Element("contentid") == r["presettoindex"]);
                    if (item != null && place >= 0) { _presets.Remove(item); _presets.Insert(place, item); }
                    a.Push("PresetList", PresetList(cpname));
                    break;
                case "GetGenreStations": // the service's list titled "Genres", wherever it stands, becomes the browse level
                    item = _cp.Descendants("list").FirstOrDefault(l => A(l, "title") == "Genres");
                    if (item == null) { a.Ng("GenreStations", "NO_SUCH_ITEM"); break; }
                    _path.Clear(); _path.AddRange(item.AncestorsAndSelf("list").Reverse());
                    List(a, r, "GenreStations", A(_path[0], "title"), A(item, "title"), Level());
                    break;
                case "SetDeleteStation": // the stations of the list shown that are named go
                    var stations = r.P.SelectMany(p => p.Items.Count > 0 ? p.Items : new List<string> { p.Value }).ToList();
                    (_path.Count == 0 ? _cp : _path[^1]).Elements("menuitem").Where(m => stations.Contains((string)m.Element("contentid"))).Remove();
                    a.Reply("DeleteStationStatus", cpname);
                    break;
                case "SetCreateNewStation": // a station of a search or genre row (itemid) or, without one, of the item playing (track radio), which plays
                    bool fromRow = r["itemid"] != null;
                    item = fromRow ? Items(_cp).FirstOrDefault(m => (string)m.Element("contentid") == r["itemid"]) : _station;
                    if (item == null) { a.Ng(fromRow ? "CreateStationStatus" : "RadioInfo", fromRow ? "NO_SUCH_ITEM" : "NOT_PLAYING"); break; }
                    var made = new XElement("menuitem", new XAttribute("type", 2), item.Elements());
                    made.SetElementValue("contentid", NextId());
                    made.SetElementValue("streamtype", "station");   // the player shows no queue for it
                    if (!fromRow)
                    {
                        a.Reply("CreateStationStatus", E("cpname", _stationCp));
                        _cpQueue.Clear(); _cpQueue.Add(made);
                        PlayStation(a, made, _stationCp);
                        break;
                    }
                    // the row's station joins the service's station list (its list titled Favorites, else its top level), which the app reads again
                    var mine = _cp.Descendants("list").FirstOrDefault(l => A(l, "title") == "Favorites") ?? _cp;
                    mine.Add(made);
                    _path.Clear(); _path.AddRange(mine.AncestorsAndSelf("list").Reverse());
                    a.Reply("CreateStationStatus", cpname);
                    break;
                // The user's playlists (7digital, Anghami): the lists in the service's "Playlists" list.
                case "GetMyPlaylists": List(a, r, "UserPlaylists", "Playlists", "Playlists", Playlists.Elements("list")); break;
                case "CreatePlaylist":
                    Playlists.Add(item = new XElement("list", new XAttribute("id", NextId()), new XAttribute("title", r["playlistname"] ?? ""), new XAttribute("type", 7)));
                    AddTo(item, r);
                    a.Reply("PlaylistCreated", cpname);
                    break;
                case "AddToPlaylist":
                case "AddToPlaylistCurrentPlaying":
                    item = Playlists.Elements("list").FirstOrDefault(l => A(l, "id") == r["playlistid"]);
                    if (item == null) { a.Ng("PlaylistAdded", "NO_SUCH_ITEM"); break; }
                    AddTo(item, r);
                    a.Reply("PlaylistAdded", cpname);
                    break;
                case "DeletePlaylist":    // playlists by id
                case "RemoveFromPlaylist": // items of the playlist shown
                    var drop = r.P.SelectMany(p => p.Items).ToList();
                    (r.Name == "DeletePlaylist" ? Playlists.Elements("list") : Level()).Where(e => drop.Contains(e.Name == "list" ? A(e, "id") : (string)e.Element("contentid"))).Remove();
                    a.Reply(r.Name == "DeletePlaylist" ? "PlaylistDeleted" : "PlaylistRemoved", cpname);
                    break;
                case "AddSongBookmark":   // the item playing bookmarked; why it plays: its <trackexplain> in the data (none: empty)
                case "WhyThisTrack":
                    string told = r.Name == "AddSongBookmark" ? "BookmarkSong" : "TrackExplain";
                    if (_station == null) { a.Ng(told, "NOT_PLAYING"); break; }
                    a.Reply(told, E("cpname", _stationCp), r.Name == "WhyThisTrack" ? E("trackexplain", (string)_station.Element("trackexplain") ?? "") : null);
                    break;
                case "Promotions":   // a code of the service's <promotion code> entries, redeemed once
                    item = _cp.Elements("promotion").FirstOrDefault(p => A(p, "code") == r["Code"]);
                    if (item == null) { a.Ng("Promotions", "INVALID_CODE"); break; }
                    item.Remove();
                    a.Reply("Promotions", cpname);
                    break;
                default: return false;
            }
            return true;
        }

        // A registration completed: the service signed in under its data's username.
        private void Registered(Answer a, XElement s, string method)
        {
            s.SetAttributeValue("registrationcode", null);
            s.SetAttributeValue("signinstatus", "1");
            a.Push(method, Cp(s));
        }

        private XElement Playlists
        {
            get
            {
                var list = _cp.Descendants("list").FirstOrDefault(l => A(l, "title") == "Playlists");
                if (list == null) _cp.Add(list = new XElement("list", new XAttribute("id", NextId()), new XAttribute("title", "Playlists")));
                return list;
            }
        }

        private int NextId() => _cp.Descendants("list").Select(l => Request.ToInt(A(l, "id"))).Concat(_cp.Descendants("contentid").Select(c => Request.ToInt(c.Value))).DefaultIfEmpty(0).Max() + 1;

        // The items named (selectitemids) from the service's data, and the item playing when the request asks for it.
        private void AddTo(XElement playlist, Request r)
        {
            var ids = r.P.SelectMany(p => p.Items).ToList();
            playlist.Add(Items(_cp).Where(m => ids.Contains((string)m.Element("contentid"))).Select(m => new XElement(m)));
            if ((r.Name == "AddToPlaylistCurrentPlaying" || r["currentplaying"] == "1") && _station != null) playlist.Add(new XElement(_station));
        }
    }
}
