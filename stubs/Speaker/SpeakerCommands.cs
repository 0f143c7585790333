// Speaker stand-in: the state the speaker keeps and its answers to the UIC commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SpeakerStandIn
{
    public partial class SpeakerDevice
    {
        // Plain values, keyed by the reply field that carries them.
        private readonly Dictionary<string, string> S = new Dictionary<string, string>();
        private const string MainInfoKeys = "party partymain grouptype groupmainip groupmainmacaddr spkmodelname groupmode channeltype channelvolume multichinfo groupspknum spkmacaddr platform";

        // Get/Set pairs over plain values: get|set|reply method|param[>key[>reply field]] ...
        private static readonly string[] Pairs =
        {
            "GetSpkName|SetSpkName|SpkName|spkname", "GetGroupName|SetGroupName|GroupName|groupname", "GetIcon|SetIcon|SpkIcon|icon",
            "GetMute|SetMute|MuteStatus|mute", "GetVolume||VolumeLevel|volume",
            "GetRepeatMode|SetRepeatMode|RepeatMode|repeatmode>repeat", "GetShuffleMode|SetShuffleMode|ShuffleMode|shufflemode>shuffle",
            "GetEQMode||EQMode|eqbass eqtreble eqbalance eqdrc", "|SetEQBass|EQBass|eqbass", "|SetEQTreble|EQTreble|eqtreble",
            "|SetEQBalance|EQBalance|eqbalance", "|SetEQDrc|EQDrc|eqdrc", "GetLed|SetLed|LedStatus|option>led",
            "GetAutoUpdate|SetAutoUpdate|AutoUpdate|autoupdate", "GetAudioUI|SetAudioUI|AudioUI|audioui",
            "GetLinkMateOutput|SetLinkMateOutput|LinkMateOutput|linkmateoutput",
            "GetNetworkStandByMode|SetNetworkStandByMode|NetworkStandByMode|networkstandbymode",
            "GetChVolMultich|SetChVolMultich|ChVolMultich|chvol>channelvolume", "GetUsbRepeatMode|SetUsbRepeatMode|UsbRepeatMode|repeatmode>usbrepeat>repeat",
            "GetAcmMode|SetAcmMode|AcmMode|acmmode audiosourcemacaddr audiosourcename audiosourcetype",
            "GetFunc||CurrentFunc|function submode connection devicename", "GetSoftwareVersion||SoftwareVersion|version displayversion", "GetValidAppVersion||ValidAppVersion|version>appversion>version",
            "GetSubSoftwareVersion||SubSoftwareVersion|Subversion1", "GetSpeakerBuyer||SpeakerBuyer|buyer",
            "GetSpeakerWifiRegion||SpeakerWifiRegion|wifi", "GetPlayStatus||PlayStatus|function submode playstatus",
            "GetApInfo||ApInfo|rssi ch connectiontype ssid wifidirectssid wifidirectrssi wifidirectch",
            "GetSleepTimer||SleepTime|sleepoption sleeptime", "GetCurrentDMS||CurrentDms|device_udn", "|SetKPI|KPI|kpi",
        };

        // Commands the speaker takes without a reply of its own: answered "ok" under their own name.
        private static readonly string[] Accepted = "SpkInGroup EditSpkName SelectSpk StartTesttoneGroupInMultich StopTesttoneGroupInMultich PositionedSpkInGroupMultiCh GetAlarmSoundList SetContinueListen".Split(' ');

        // Commands that need what the stand-in lacks (another media server to browse, a USB stick): "ng" under their reply's name.
        private static readonly Dictionary<string, string> Unable = "PCGetMusicListBySongs>PCMusicList PCGetMusicListByID>PCMusicList PCGetMusicListByMultiID>PCMusicList PCGetMusicListByCategory>PCMusicList PCSearchQuery>PCSearchMusicList SearchUniversalQuery>UniversalSearchMusicList SetUsbPlaybackControl>UsbPlaybackStatus SetUsbTrickMode>UsbTrickMode"
            .Split(' ').Select(x => x.Split('>')).ToDictionary(x => x[0], x => x[1]);

        private int MaxVolume => Model.StartsWith("HW-MS") ? 100 : Model.StartsWith("HW-") ? 50 : 30;

        private readonly SortedDictionary<int, (string Name, int[] Values)> _eqPresets = new SortedDictionary<int, (string, int[])>();
        private const int BuiltInPresets = 5, MaxCustomPresets = 10;
        private int _preset;
        private int[] _eq = new int[7];
        private readonly Dictionary<int, Dictionary<string, string>> _alarms = new Dictionary<int, Dictionary<string, string>>();
        private static readonly string[] AlarmKeys = "hour min week volume title description thumbnail stationurl soundenable sound duration".Split(' ');
        private readonly List<(string Ip, string Mac, string Channel)> _members = new List<(string, string, string)>();
        private readonly List<Dictionary<string, string>> _queue = new List<Dictionary<string, string>>();
        private int _index = -1, _seq;
        private double _pos;                 // seconds played before _since
        private DateTime _since = DateTime.UtcNow;
        private TimeSpan _clock;             // speaker clock minus this machine's clock
        private readonly Dictionary<string, string> _ipTable = new Dictionary<string, string>();
        /// <summary>
        /// The network list is fixed. GetApList always answers with these three names. SetAp only
        /// copies the chosen name into ssid and leaves rssi and ch as they were, while a real
        /// speaker scans for networks and joins the one picked.
        /// </summary>
        private readonly (string Name, string Lock)[] _aps = { ("HomeNet", "lock"), ("GuestNet", "unlock"), ("Office-5G", "lock") };
        private string[] _hts;               // a home theatre on the speaker's AV link: ip, mac, name (none by default)
        private readonly Dictionary<string, string> _htsState = new Dictionary<string, string> { ["volume"] = "10", ["mute"] = "off", ["grouptype"] = "N", ["groupmainip"] = "", ["groupmainmacaddr"] = "" };

        private void InitState()
        {
            foreach (var kv in new[]
            {
                "spkname", "Speaker " + Ip, "groupname", "", "icon", "0", "volume", "10", "mute", "off", "repeat", "off", "shuffle", "off",
                "eqbass", "0", "eqtreble", "0", "eqbalance", "0", "eqdrc", "off", "led", "on", "autoupdate", "on", "audioui", "on",
                "linkmateoutput", "variable", "networkstandbymode", "off", "usbrepeat", "off", "acmmode", "off", "audiosourcemacaddr", "",
                "audiosourcename", "", "audiosourcetype", "speaker", "function", "wifi", "submode", "dlna", "connection", "on", "devicename", "",
                "version", "1.0.0", "displayversion", "1.0.0", "Subversion1", "1.0.0", "appversion", "1.0.0.0", "buyer", "XY", "wifi", "US", "playstatus", "stop",
                "rssi", "-50", "ch", "6", "connectiontype", "wireless", "ssid", "HomeNet", "wifidirectssid", "", "wifidirectrssi", "0", "wifidirectch", "0",
                "sleepoption", "off", "sleeptime", "0", "device_udn", "", "kpi", "0", "party", "off", "partymain", "", "grouptype", "N",
                "groupmainip", "", "groupmainmacaddr", "", "spkmodelname", Model, "groupmode", "none", "channeltype", "front",
                "channelvolume", "0", "multichinfo", "off", "groupspknum", "1", "spkmacaddr", Mac, "platform", "linux",
                "playertype", "allshare", "sourcename", "", "parentid", "",
            }.Select((v, i) => (v, i)).GroupBy(x => x.i / 2, x => x.v))
                S[kv.First()] = kv.Last();
            string[] names = { "None", "Pop", "Jazz", "Classic", "Rock" };
            int[][] values = { new int[7], new[] { -1, 2, 4, 3, 1, -1, -2 }, new[] { 3, 2, 0, 1, 2, 3, 3 }, new[] { 4, 3, 1, 0, 1, 3, 4 }, new[] { 4, 2, -1, -2, 1, 3, 4 } };
            for (int i = 0; i < BuiltInPresets; i++) _eqPresets[i] = (names[i], values[i]);
        }

        private object[] F(string keys) => keys.Split(' ').Select(k => (object)new XElement(k, S.TryGetValue(k, out var v) ? v : "")).ToArray();

        private static XElement E(string name, object value) => new XElement(name, value);

        private double Position => _pos + (S["playstatus"] == "play" ? (DateTime.UtcNow - _since).TotalSeconds : 0);

        private void SetStatus(string status, double? at = null)
        {
            _pos = at ?? Position;
            _since = DateTime.UtcNow;
            S["playstatus"] = status;
        }

        private Dictionary<string, string> Track => _index >= 0 && _index < _queue.Count ? _queue[_index] : null;

        private object[] MusicInfo() => new object[]
        {
            F("playertype sourcename parentid"), E("playbacktype", "playlist"), E("playindex", _index), E("objectid", Track["objectid"]),
            "device_udn title artist album thumbnail timelength".Split(' ').Select(k => E(k, Track[k])), E("playtime", (long)(Position * 1000)),
        };

        private XElement Music(Dictionary<string, string> t) => new XElement("music", new XAttribute("object_id", t["objectid"]),
            "device_udn title artist album thumbnail timelength".Split(' ').Select(k => E(k, t[k])));

        // The songs of a queue or playlist command: each "objectid" starts one; "device_udn" holds for the songs after it.
        private static List<Dictionary<string, string>> Songs(Request r)
        {
            var list = new List<Dictionary<string, string>>();
            string udn = "";
            foreach (var (name, value, _) in r.P)
            {
                if (name == "device_udn") udn = value;
                else if (name == "objectid")
                    list.Add(new Dictionary<string, string> { ["objectid"] = value, ["device_udn"] = udn, ["title"] = "", ["artist"] = "", ["album"] = "", ["thumbnail"] = "", ["timelength"] = "00:00:00" });
                else if (list.Count > 0 && (name == "songtitle" || name == "artist" || name == "thumbnail" || name == "album"))
                    list[^1][name == "songtitle" ? "title" : name] = value;
            }
            return list;
        }

        /// <summary>
        /// Play makes no sound. It only switches the source to wifi/dlna, restarts the position
        /// clock at the given second, and pushes the events a real speaker sends when a track
        /// starts.
        /// </summary>
        private void Play(Answer a, double at = 0)
        {
            _station = null; _stationCp = null;
            S["function"] = "wifi"; S["submode"] = "dlna";
            SetStatus("play", at);
            a.Push("StartPlaybackEvent", E("playtime", (int)at));
            a.Push("MusicInfo", MusicInfo());
        }

        private object[] Eq(int index) => new object[] { E("presetindex", index), E("presetname", _eqPresets.TryGetValue(index, out var p) ? p.Name : ""),
            _eq.Select((v, i) => E("eqvalue" + (i + 1), v)) };

        // on/off as an attribute: a child <alarm> would be taken for another alarm by the app's Descendants("alarm")
        private XElement Alarm(int i) => new XElement("alarm", new XAttribute("index", i), new XAttribute("alarm", _alarms[i]["alarm"]), E("index", i),
            AlarmKeys.Select(k => E(k, _alarms[i][k])));

        private object[] Group(bool multich) => new object[]
        {
            F("grouptype groupname audiosourcemacaddr audiosourcename audiosourcetype"), E("spknum", S["groupspknum"]),
            multich ? F("channeltype channelvolume") : null,
            _members.Select(m => new XElement("subspk", E("subspkip", m.Ip), E("subspkmacaddr", m.Mac), multich ? E("subchanneltype", m.Channel) : null)),
        };

        private bool Uic(Request r, Answer a)
        {
            var pair = Pairs.Select(p => p.Split('|')).FirstOrDefault(p => p[0] == r.Name || p[1] == r.Name);
            if (pair != null)
            {
                var fields = pair[3].Split(' ').Select(f => f.Split('>')).ToList();
                if (pair[1] == r.Name)
                    foreach (var f in fields.Where(f => r[f[0]] != null)) S[f.Length > 1 ? f[1] : f[0]] = r[f[0]];
                var content = fields.Select(f => E(f.Length > 2 ? f[2] : f[^1], S[f.Length > 1 ? f[1] : f[0]]));
                if (pair[1] == r.Name) a.Push(pair[2], content); else a.Reply(pair[2], content);
                if (r.Name == "SetAcmMode" && S["acmmode"] != "off")
                {
                    // a TV or disc player over ACM: the speaker reports it as a device, then a subdevice (the app waits for both)
                    S["function"] = S["audiosourcetype"]; S["devicename"] = S["audiosourcename"]; S["connection"] = "on";
                    foreach (var mode in new[] { "device", "subdevice" }) { S["submode"] = mode; a.Push("CurrentFunc", F("function submode connection devicename")); }
                }
                return true;
            }
            if (Accepted.Contains(r.Name)) { a.Reply(r.Name); return true; }
            if (Unable.TryGetValue(r.Name, out var reply)) { a.Ng(reply, "NOT_AVAILABLE"); return true; }
            int idx;
            switch (r.Name)
            {
                case "GetMainInfo": a.Reply("MainInfo", F(MainInfoKeys)); break;
                case "GetFeature":
                    a.Reply("Feature", new XElement("inputmode", new[] { ("wifidlna", "111"), ("bt", "100"), ("aux", "100"), ("optical", "110"), ("hdmi", "100") }
                        .Select(x => new XElement("input", new XAttribute("func", x.Item1), E("notav", x.Item2), E("av", x.Item2)))));
                    break;
                case "SetVolume":
                case "SetRelativeVolume":
                    int v = r.Name == "SetVolume" ? r.Int("volume") : Request.ToInt(S["volume"]) + (r["updown"] == "down" ? -1 : 1) * MaxVolume * r.Int("percentage") / 100;
                    S["volume"] = Math.Clamp(v, 0, MaxVolume).ToString();
                    a.Push("VolumeLevel", F("volume"));
                    break;
                case "GetConnectionInfo":
                    string fn = r["function"] ?? S["function"];
                    a.Reply("ConnectionStatus", E("function", fn), E("connection", fn == "wifi" ? "on" : "off"));
                    break;
                case "SetEqualizeVolMultich": a.Push("VolumeLevel", F("volume")); break;
                case "SetTesttoneChVolMultich": a.Reply("TesttoneChVolMultich"); break;
                case "SetFunc":
                    S["function"] = r["function"] ?? "wifi";
                    S["submode"] = S["function"] != "wifi" ? S["function"] : _station != null ? "cp" : "dlna"; // device/subdevice only for TV/BD/HTS (SetAcmMode)
                    S["connection"] = S["function"] == "wifi" ? "on" : "off"; // nothing is plugged into the stand-in
                    a.Push("CurrentFunc", F("function submode connection devicename"));
                    break;
                case "SetSpeakerTime":
                    if (r["year"] != null)
                        _clock = new DateTime(r.Int("year"), r.Int("month"), r.Int("day"), r.Int("hour"), r.Int("min"), r.Int("sec")) - DateTime.Now;
                    var now = DateTime.Now + _clock;
                    a.Push("SpeakerTime", E("hour", now.Hour), E("min", now.Minute));
                    break;

                // play control
                case "SetPlaybackControl":
                    string pc = r["playbackcontrol"];
                    if (Track == null) { a.Ng("PlaybackStatus", "NO_CONTENT"); break; }
                    if (pc == "stop") SetStatus("stop", 0); else SetStatus(pc == "pause" ? "pause" : "play");
                    a.Push("PlaybackStatus", F("playstatus"));
                    a.Push(pc == "pause" ? "PausePlaybackEvent" : pc == "stop" ? "StopPlaybackEvent" : "StartPlaybackEvent", E("playtime", (int)Position));
                    break;
                case "SetTrickMode":
                    idx = _index + (r["trickmode"] == "previous" ? -1 : 1);
                    if (S["repeat"] == "all" && _queue.Count > 0) idx = (idx + _queue.Count) % _queue.Count;
                    if (idx < 0 || idx >= _queue.Count) { a.Ng("MusicInfo", "NO_CONTENT"); break; }
                    _index = idx;
                    Play(a);
                    break;
                case "ScrollPlay":
                    idx = r.Int("playIndex", -1);
                    if (idx < 0 || idx >= _queue.Count) { a.Ng("MusicInfo", "NO_CONTENT"); break; }
                    _index = idx;
                    Play(a);
                    break;
                case "SetSearchTime":
                    SetStatus(S["playstatus"], r.Int("playtime"));
                    a.Push("MusicPlayTime", E("playtime", r.Int("playtime")));
                    break;
                case "GetCurrentPlayTime": a.Reply("MusicPlayTime", E("playtime", (int)Position)); break;
                case "GetMusicInfo":
                    if (Track == null) a.Ng("MusicInfo", "NO_CONTENT"); else a.Reply("MusicInfo", MusicInfo());
                    break;
                case "GetCurrentPlaylist":
                    a.Reply("PlayList", F("sourcename"), E("listtotalcount", _queue.Count), E("liststartindex", r.Int("liststartindex")),
                        new XElement("musiclist", _queue.Skip(r.Int("liststartindex")).Take(r.Int("listcount", _queue.Count)).Select(Music)));
                    break;
                case "GetCurrentQueuelist":
                case "GetCurrentMultiQueuelist":
                    a.Reply("MultiQueueList", E("seqcount", _seq), E("listtotalcount", _queue.Count), F("sourcename"),
                        new XElement("musiclist", _queue.Skip(r.Int("liststartindex")).Take(r.Int("listcount", _queue.Count)).Select(Music)));
                    break;
                case "SetNewPlaylistPlaybackControl":
                case "SetNewFolderPlaybackControl":
                case "SetFolderPlaybackByArtistControl":
                case "SetMultiPlaybackControl":
                case "SetSharePlaybackControl":
                case "SetPlaylistPlaybackControl":
                    var songs = Songs(r);
                    if (songs.Count == 0) { a.Ng("MusicInfo", "NO_CONTENT"); break; }
                    // each replaces the queue and plays; SetNewPlaylistPlaybackControl's type ("new": the one song is the list,
                    // "last": a list's first song, the rest follows as AddSongsToMultiQueue) changes nothing here
                    _queue.Clear(); _queue.AddRange(songs); _index = Math.Clamp(r.Int("playindex"), 0, songs.Count - 1);
                    foreach (var k in new[] { "playertype", "sourcename", "parentid" }) if (r[k] != null) S[k] = r[k];
                    _seq++;
                    Play(a, r.Int("playtime"));
                    break;
                case "AddSongsToMultiQueue":
                    _queue.AddRange(Songs(r));
                    _seq++;
                    a.Push("AddSongsToMultiQueueResult", E("totalcount", _queue.Count), E("seqcount", _seq));
                    break;
                case "DelSongsFromMultiQueue":
                    foreach (int i in r.All("index").Select(s => Request.ToInt(s, -1)).Where(i => i >= 0 && i < _queue.Count).Distinct().OrderByDescending(i => i))
                    {
                        _queue.RemoveAt(i);
                        if (i < _index || _index >= _queue.Count) _index--;
                    }
                    _seq++;
                    a.Push("DelSongsFromMultiQueueResult", E("totalcount", _queue.Count), E("seqcount", _seq));
                    break;
                case "MoveSongFromMultiQueue":
                    int from = r.Int("srcindex"), to = r.Int("desindex");
                    if (from < 0 || from >= _queue.Count || to < 0 || to >= _queue.Count) { a.Ng("MoveSongFromMultiQueueResult", "BAD_INDEX"); break; }
                    var t = _queue[from];
                    _queue.RemoveAt(from);
                    _queue.Insert(to, t);
                    if (_index == from) _index = to; else if (from < _index && to >= _index) _index--; else if (from > _index && to <= _index) _index++;
                    _seq++;
                    a.Push("MoveSongFromMultiQueueResult", E("seqcount", _seq));
                    break;

                // equalizer
                case "Get7BandEQList":
                    a.Reply("7BandEQList", E("listcount", _eqPresets.Count), E("presetlistcount", BuiltInPresets),
                        new XElement("presetlist", _eqPresets.Select(p => new XElement("preset", E("presetindex", p.Key), E("presetname", p.Value.Name)))));
                    break;
                case "GetCurrentEQMode": a.Reply("CurrentEQMode", Eq(_preset)); break;
                case "Set7bandEQMode":
                    if (!_eqPresets.TryGetValue(r.Int("presetindex"), out var preset)) { a.Ng("7bandEQMode", "BAD_INDEX"); break; }
                    _preset = r.Int("presetindex");
                    _eq = (int[])preset.Values.Clone();
                    a.Push("7bandEQMode", Eq(_preset));
                    break;
                case "Set7bandEQValue":
                case "Reset7bandEQValue":
                    _eq = Enumerable.Range(1, 7).Select(i => r.Int("eqvalue" + i)).ToArray();
                    if (_preset >= BuiltInPresets) _eqPresets[_preset] = (_eqPresets[_preset].Name, (int[])_eq.Clone());
                    a.Push(r.Name == "Set7bandEQValue" ? "7bandEQValue" : "Reset7bandEQValue", Eq(_preset));
                    break;
                case "AddCustomEQMode":
                    if (_eqPresets.Count - BuiltInPresets >= MaxCustomPresets) { a.Ng("AddCustomEQMode", "FULL"); break; }
                    idx = r.Int("presetindex");
                    if (idx < BuiltInPresets || _eqPresets.ContainsKey(idx)) idx = Math.Max(BuiltInPresets, _eqPresets.Keys.Max() + 1);
                    _eqPresets[idx] = (r["presetname"] ?? "", (int[])_eq.Clone());
                    a.Push("AddCustomEQMode", E("presetindex", idx), E("presetname", _eqPresets[idx].Name));
                    break;
                case "DelCustomEQMode":
                    idx = r.Int("presetindex");
                    if (idx < BuiltInPresets || !_eqPresets.Remove(idx)) { a.Ng("DelCustomEQMode", "BAD_INDEX"); break; }
                    if (_preset == idx) _preset = 0;
                    a.Push("DelCustomEQMode", E("presetindex", idx));
                    break;

                // group and surround
                case "SetMultispkGroup":
                case "SetMultichGroup":
                    bool multich = r.Name == "SetMultichGroup", main = r["type"] != "sub";
                    S["groupname"] = r["name"] ?? "";
                    S["groupspknum"] = r.Int("spknum", 1).ToString();
                    S["grouptype"] = main ? "M" : "S";
                    S["groupmainip"] = main ? Ip : r["mainspkip"];
                    S["groupmainmacaddr"] = main ? Mac : r["mainspkmacaddr"];
                    S["groupmode"] = multich ? "avsync" : "none";
                    S["multichinfo"] = multich ? "on" : "off";
                    foreach (var k in new[] { "audiosourcemacaddr", "audiosourcename", "audiosourcetype", "channeltype", "channelvolume" }) if (r[k] != null) S[k] = r[k];
                    _members.Clear();
                    foreach (var (name, value, _) in r.P)
                        if (name == "subspkip") _members.Add((value, "", ""));
                        else if (_members.Count > 0 && name == "subspkmacaddr") _members[^1] = (_members[^1].Ip, value, _members[^1].Channel);
                        else if (_members.Count > 0 && name == "subchanneltype") _members[^1] = (_members[^1].Ip, _members[^1].Mac, value);
                    if (main && !multich) a.Push("MultispkGroupStartEvent");
                    a.Push(multich ? "MultichGroup" : "MultispkGroup", Group(multich));
                    break;
                case "SetUngroup":
                    foreach (var (k, val) in new[] { ("grouptype", "N"), ("groupmainip", ""), ("groupmainmacaddr", ""), ("groupmode", "none"), ("multichinfo", "off"), ("groupspknum", "1"), ("groupname", "") })
                        S[k] = val;
                    _members.Clear();
                    a.Push("Ungroup");
                    break;

                // alarms, sleep timer
                case "GetAlarmInfo": a.Reply("AllAlarmInfo", new XElement("alarmlist", _alarms.Keys.OrderBy(i => i).Select(Alarm))); break;
                case "SetAlarmInfo":
                    idx = r.Int("index", -1);
                    if (idx < 0 || idx > 2) { a.Ng("AlarmInfo", "BAD_INDEX"); break; }
                    _alarms[idx] = AlarmKeys.ToDictionary(k => k, k => r[k] ?? "");
                    _alarms[idx]["alarm"] = "on";
                    a.Push("AlarmInfo", E("index", idx), AlarmKeys.Select(k => E(k, _alarms[idx][k])));
                    break;
                case "SetAlarmOnOff":
                    idx = r.Int("index", -1);
                    if (!_alarms.ContainsKey(idx)) { a.Ng("AlarmOnOff", "BAD_INDEX"); break; }
                    _alarms[idx]["alarm"] = r["alarm"];
                    a.Push("AlarmOnOff", E("index", idx), E("alarm", r["alarm"]));
                    break;
                case "DelAlarm":
                    var deleted = r.All("index").Select(s => Request.ToInt(s, -1)).Where(i => _alarms.Remove(i)).ToList();
                    a.Push("DelAlarm", E("totaldelnum", deleted.Count), new XElement("indexlist", deleted.Select(i => E("index", i))));
                    break;
                case "SetSleepTimer":
                    S["sleepoption"] = r["option"] ?? "off";
                    if (S["sleepoption"] == "start") S["sleeptime"] = r.Int("sleeptime").ToString();
                    if (S["sleepoption"] == "off") S["sleeptime"] = "0";
                    a.Push("SleepTime", F("sleepoption sleeptime"));
                    break;

                // software, network, media servers
                case "SetManualSpeakerUpgrade": // no newer software: destination and current version are the same, and no download under way (no percentstatus)
                    a.Push("ManualSpeakerUpgrade", E("event", r["event"]), E("destinationversion", S["version"]), E("currentversion", S["version"]));
                    break;
                case "SetIpInfo":
                    if (r["uuid"] != null) _ipTable[r["uuid"]] = r["ip"];
                    a.Push("IpInfo", new XElement("iptablelist", _ipTable.Select(kv => new XElement("iptable", new XAttribute("uuid", kv.Key), E("ip", kv.Value)))));
                    break;
                case "GetAvSourceAll":
                    a.Reply("AvSourceAll", new XElement("avsourcelist", _hts == null ? null : new XElement("avsource",
                        E("avdeviceip", _hts[0]), E("avdevicetype", "bdhts"), E("avdevicemacaddr", _hts[1]), E("avdevicename", _hts[2]))));
                    break;
                case "GetHtsMainInfo":
                case "SetHtsMultispkGroup":
                case "SetHtsUngroup":
                case "GetHtsVolume":
                case "SetHtsVolume":
                case "GetHtsMute":
                case "SetHtsMute":
                    string hm = r.Name.Substring(3), htsReply = hm == "HtsVolume" ? "HtsVolumeLevel" : hm == "HtsMute" ? "HtsMuteStatus" : hm;
                    if (_hts == null || r["htsmacaddr"] != _hts[1]) { a.Ng(htsReply, "NO_SUCH_DEVICE"); break; }
                    if (r.Name == "SetHtsVolume") _htsState["volume"] = Math.Clamp(r.Int("volume"), 0, 50).ToString();
                    if (r.Name == "SetHtsMute") _htsState["mute"] = r["mute"] ?? "off";
                    if (r.Name == "SetHtsMultispkGroup" || r.Name == "SetHtsUngroup")
                        (_htsState["grouptype"], _htsState["groupmainip"], _htsState["groupmainmacaddr"]) = r.Name == "SetHtsUngroup" ? ("N", "", "") : ("S", r["mainspkip"], r["mainspkmacaddr"]);
                    var htsContent = new object[] { E("htsmacaddr", _hts[1]),
                        (hm == "HtsVolume" ? "volume" : hm == "HtsMute" ? "mute" : "grouptype groupmainip groupmainmacaddr").Split(' ').Select(k => E(k, _htsState[k])) };
                    if (r.Name.StartsWith("Get")) a.Reply(htsReply, htsContent); else a.Push(htsReply, htsContent);
                    break;
                // No media server is ever found: the list is always empty with a count of 0, while
                // a real speaker lists the servers it discovers on its network.
                case "GetDmsList": a.Reply("DmsList", E("listtotalcount", 0), new XElement("dmslist")); break;
                case "SetDms":
                    S["device_udn"] = r["device_udn"] ?? "";
                    a.Push("ReturnDms", F("device_udn"));
                    break;
                case "GetApList":
                    a.Reply("ApList", E("listcount", _aps.Length), new XElement("aplist", _aps.Select((ap, i) =>
                        new XElement("ap", new XAttribute("index", i), E("apname", ap.Name), E("lockstatus", ap.Lock)))));
                    break;
                case "SetAp":
                case "SetApManual":
                    idx = r.Int("apindex", -1);
                    string ssid = r.Name == "SetApManual" ? r["ssid"] : idx >= 0 && idx < _aps.Length ? _aps[idx].Name : null;
                    if (string.IsNullOrEmpty(ssid)) { a.Ng("ApInfo", "BAD_INDEX"); break; }
                    S["ssid"] = ssid;
                    a.Push("ApInfo", F("rssi ch connectiontype ssid wifidirectssid wifidirectrssi wifidirectch"));
                    break;
                default: return false;
            }
            return true;
        }

        // Every second: the sleep timer counts down (pushing SleepTimeEvent each minute and at 0), a finished track ends and
        // Amazon's code handed out counts down to its registration (DeviceInfo).
        private void Tick()
        {
            var pushes = new List<XElement>();
            try { lock (_lock) Countdown(pushes); }
            catch (Exception) { } // keep the timer alive
            foreach (var p in pushes) Broadcast(p);
        }

        private void Countdown(List<XElement> pushes)
        {
            if (S["sleepoption"] == "start")
            {
                int left = Request.ToInt(S["sleeptime"]) - 1;
                S["sleeptime"] = Math.Max(0, left).ToString();
                if (left <= 0)
                {
                    S["sleepoption"] = "off";
                    SetStatus("stop");
                    pushes.Add(Env("UIC", "StopPlaybackEvent", true, null));
                }
                if (left <= 0 || left % 60 == 0) pushes.Insert(0, Env("UIC", "SleepTimeEvent", true, new object[] { F("sleeptime") }));
            }
            foreach (var s in _services.Where(x => A(x, "activatein") != ""))
            {
                int left = Request.ToInt(A(s, "activatein")) - 1;
                s.SetAttributeValue("activatein", left > 0 ? left : null);
                if (left > 0) continue;
                var a = new Answer(this, "CPM");
                Registered(a, s, "DeviceInfo");
                pushes.AddRange(a.List.Select(x => x.Reply));
            }
            // Songs gives every queued song a timelength of 00:00:00, and nothing in this file
            // sets another value. So this test never passes for them and a song never ends by
            // itself. The position keeps growing until a command moves on, while a real speaker
            // goes to the next track when the audio runs out.
            if (Track != null && _station == null && S["playstatus"] == "play" && TimeSpan.TryParse(Track["timelength"], out var length)
                && length > TimeSpan.Zero && Position >= length.TotalSeconds)
            {
                var a = new Answer(this, "UIC");
                a.Push("EndPlaybackEvent");
                if (_index + 1 < _queue.Count || S["repeat"] != "off")
                {
                    _index = S["repeat"] == "one" ? _index : (_index + 1) % _queue.Count;
                    Play(a);
                }
                else
                {
                    SetStatus("stop", 0);
                    a.Push("LastMusicEvent");
                }
                pushes.AddRange(a.List.Select(x => x.Reply));
            }
        }
    }
}
