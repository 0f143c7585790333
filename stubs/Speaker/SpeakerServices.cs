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
            public void Ng(string method, string error) =>
                List.Add((_d.Env(_prefix, method, false, new object[] { E("errcode", error), E("errmessage", error) }), false));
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

        private static string A(XElement e, string name) => (string)e.Attribute(name) ?? "";

        private object[] Cp(XElement s) => new object[] { E("cpname", A(s, "cpname")), E("signinstatus", A(s, "signinstatus")), E("username", A(s, "username")) };

        private IEnumerable<XElement> Level() => (_path.Count == 0 ? _cp : _path[^1]).Elements().Where(e => e.Name == "list" || e.Name == "menuitem");

        private static XElement Item(XElement e) => e.Name != "list" ? new XElement(e) :
            new XElement("menuitem", new XAttribute("type", e.Attribute("type")?.Value ?? "0"), E("title", A(e, "title")), E("contentid", A(e, "id")), E("description", ""), E("thumbnail", ""));

        private void List(Answer a, Request r, string method, string root, string category, IEnumerable<XElement> items)
        {
            var all = items.Select(Item).ToList();
            var page = all.Skip(r.Int("startindex")).Take(r.Int("listcount", all.Count)).ToList();
            a.Reply(method, E("cpname", A(_cp, "cpname")), E("root", root), new XElement("category", new XAttribute("isroot", _path.Count <= 1 ? 1 : 0), category),
                E("startindex", r.Int("startindex")), E("listcount", page.Count), E("totallistcount", all.Count), new XElement("menulist", page));
        }

        private void Browse(Answer a, Request r) => List(a, r, "RadioList", _path.Count > 0 ? A(_path[0], "title") : A(_cp, "cpname"),
            _path.Count > 0 ? A(_path[^1], "title") : A(_cp, "cpname"), Level());

        private object[] RadioInfo() => new object[] { E("cpname", _stationCp), F("playstatus"), _station.Elements().Select(e => new XElement(e)) };

        private void PlayStation(Answer a, XElement item)
        {
            _station = item;
            _stationCp = A(_cp, "cpname");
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
                    s = _services.FirstOrDefault(x => r.Name == "SetSelectRadio" ? A(x, "cpname") == "TuneIn" : A(x, "cpid") == r["cpservice_id"]);
                    string method = r.Name == "SetSelectRadio" ? "RadioSelected" : "SelectCpService";
                    if (s == null) { a.Ng(method, "NO_SUCH_SERVICE"); return true; }
                    if (_cp != s) { _cp = s; _path.Clear(); }
                    a.Push(method, Cp(s));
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
                        var rows = (x.Element("search")?.Elements("menuitem") ?? Enumerable.Empty<XElement>())
                            .Where(m => ((string)m.Element("title") ?? "").ToLowerInvariant().Contains(gq)).Select(m => new XElement(type, m.Elements())).ToList();
                        a.Reply("GlobalSearch", E("cpname", A(x, "cpname")), E("category", type), E(type + "s", rows.Count), rows);
                    }
                    return true;
            }
            if (_cp == null) { a.Ng(r.Name, "NO_SERVICE_SELECTED"); return true; }
            var cpname = E("cpname", A(_cp, "cpname"));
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
                    a.Reply("PresetList", cpname, E("listcount", _presets.Count), new XElement("presetlist", _presets.Select(p => new XElement(p))));
                    break;
                case "SetSavePreset":
                    if (_station == null) { a.Ng("SavePreset", "NOT_PLAYING"); break; }
                    _presets.Add(new XElement("preset", E("kind", "my"), "contentid mediaid thumbnail title description".Split(' ').Select(k => E(k, (string)_station.Element(k) ?? ""))));
                    a.Push("SavePreset", cpname);
                    break;
                case "SetRemovePreset":
                case "SetRemovePresetList":
                    var gone = r.P.SelectMany(p => p.Items.Count > 0 ? p.Items : new List<string> { p.Value }).ToList();
                    foreach (var p in _presets.Where((p, i) => gone.Contains((string)p.Element("mediaid")) || gone.Contains(i.ToString())).ToList()) _presets.Remove(p);
                    a.Push("PresetList", cpname, E("listcount", _presets.Count), new XElement("presetlist", _presets.Select(p => new XElement(p))));
                    break;
                case "SetPlayPreset":
                    item = _presets.ElementAtOrDefault(r.Int("presetindex", -1));
                    if (item == null) { a.Ng("RadioInfo", "NO_SUCH_ITEM"); break; }
                    PlayStation(a, item);
                    break;
                default: return false;
            }
            return true;
        }
    }
}
