/*
 * Holds string templates for the speaker's CPM commands, keyed by name, and fills them with caller
 * values through string.Format. Every command template starts with the shared CPM prefix, then a
 * name element and typed p parameter elements. The Get overloads look up a key and either return
 * the raw template or substitute arguments. The three-argument overload first wraps each value in
 * a second template, usually item, and joins the results to fill an array parameter. Unknown keys
 * yield an empty string rather than an exception.
 */
using System.Collections.Generic;

namespace WirelessAudio.Services._ServiceBase
{
    /// <summary>
    /// Static-only class: the template table and lookups are shared process-wide, and nothing here
    /// writes to the dictionary after type initialization.
    /// </summary>
    public class CPMRequestFactory
    {
        /// <summary>
        /// Shared prefix placed at the start of every command template and of the equalizer
        /// command.
        /// </summary>
        static readonly string CPM = "CPM?cmd=";
        /// <summary>
        /// Templates keep numbered placeholders for later formatting. Entries built with
        /// string.Format pass the literal strings "{0}", "{1}" and so on as arguments, so the
        /// prefix lands in slot zero and the placeholders reappear renumbered: Browse writes {1} to
        /// {6} in its pattern but stores {0} to {5}. The item entry has no prefix and serves as the
        /// per-element wrapper for dec_arr parameters.
        /// </summary>
        static Dictionary<string, string> _requests = new Dictionary<string, string>()
                        {
                            {"SetCpService","CPM?cmd=<name>SetCpService</name><p type=\"dec\" name=\"cpservice_id\" val=\"{0}\"/>"},
                            {"SetSignIn","CPM?cmd=<name>SetSignIn</name><p type=\"str\" name=\"username\" val=\"{0}\"/><p type=\"str\" name=\"password\" val=\"{1}\"/>"},
                            {"SetSignOut","CPM?cmd=<name>SetSignOut</name>"},
                            {"Promotions", string.Format("{0}<name>Promotions</name><p type=\"str\" name=\"Code\" val=\"{1}\"/>",CPM,"{0}")},
                            {"GetCpSubmenu", string.Format("{0}<name>GetCpSubmenu</name>",CPM)},
                            {"RegisterDevice",string.Format("{0}<name>RegisterDevice</name>",CPM)},
                            {"RegisterDeviceMilk", string.Format("{0}<name>RegisterDevice</name><p type=\"str\" name=\"device_udn\" val=\"Milk Music\"/>",CPM)},
                            {"PlayById", string.Format("{0}<name>PlayById</name><p type=\"str\" name=\"cpname\" val=\"{1}\"/><p type=\"str\" name=\"mediaid\" val=\"{2}\"/>",CPM,"{0}","{1}")},
                            {"Browse", string.Format("{0}<name>Browse</name><p type=\"str\" name=\"cpname\" val=\"{1}\"/><p type=\"str\" name=\"contentid\" val=\"{2}\"/><p type=\"dec\" name=\"startindex\" val=\"{3}\"/><p type=\"dec\" name=\"listcount\" val=\"{4}\"/><p type=\"str\" name=\"type\" val=\"{5}\"/><p type=\"str\" name=\"timestamp\" val=\"{6}\"/>",CPM,"{0}","{1}","{2}","{3}","{4}","{5}")},
                            
                            {"GetCurrentRadioList", CPM+"<name>GetCurrentRadioList</name><p type=\"dec\" name=\"startindex\" val=\"{0}\"/><p type=\"dec\" name=\"listcount\" val=\"{1}\"/>"},
                            {"GetSelectRadioList", CPM+"<name>GetSelectRadioList</name><p type=\"dec\" name=\"contentid\" val=\"{0}\"/><p type=\"dec\" name=\"startindex\" val=\"{1}\"/><p type=\"dec\" name=\"listcount\" val=\"{2}\"/>"},
                            {"GetUpperRadioList", CPM+"<name>GetUpperRadioList</name><p type=\"dec\" name=\"startindex\" val=\"{0}\"/><p type=\"dec\" name=\"listcount\" val=\"{1}\"/>"},

                            {"SetSelectCpSubmenu", CPM+"<name>SetSelectCpSubmenu</name><p type=\"dec\" name=\"contentid\" val=\"{0}\"/><p type=\"dec\" name=\"startindex\" val=\"{1}\"/><p type=\"dec\" name=\"listcount\" val=\"{2}\"/>"},
                            {"SetPlaySelect", CPM+"<name>SetPlaySelect</name><p type=\"dec\" name=\"selectitemid\" val=\"{0}\"/>"},
                            {"SetPlaySelectRange", CPM+"<name>SetPlaySelect</name><p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{0}</p>"},
                            
                            {"SearchQuery", string.Format("{0}<name>SearchQuery</name><p type=\"str\" name=\"query\" val=\"{1}\"/><p type=\"dec\" name=\"startindex\" val=\"{2}\"/><p type=\"dec\" name=\"listcount\" val=\"{3}\"/>",CPM,"{0}","{1}","{2}")},
                            {"SearchQueryMilk", string.Format("{0}<name>SearchQuery</name><p type=\"str\" name=\"query\" val=\"{1}\"/><p type=\"dec\" name=\"startindex\" val=\"{2}\"/><p type=\"dec\" name=\"listcount\" val=\"{3}\"/><p type=\"str\" name=\"type\" val=\"fast\"/>",CPM,"{0}","{1}","{2}")},
                            
                            {"SetPlaybackControl", CPM+"<name>SetPlaybackControl</name><p type=\"str\" name=\"playbackcontrol\" val=\"{0}\"/>"},
                            {"SetSkipCurrentTrack", CPM+"<name>SetSkipCurrentTrack</name>"},
                            {"SetPreviousTrack", CPM+"<name>SetPreviousTrack</name>"},
                            {"GetPlayStatus", CPM+"<name>GetPlayStatus</name>"},
                            {"GetRadioInfo", CPM+"<name>GetRadioInfo</name>"},
                            
                            {"SetToggleShuffle", CPM+"<name>SetToggleShuffle</name><p type=\"dec\" name=\"mode\" val=\"{0}\"/>"},
                            {"SetRepeatMode", CPM+"<name>SetRepeatMode</name><p type=\"dec\" name=\"mode\" val=\"{0}\"/>"},
                            
                            {"AddToFavoriteCurrentPlaying", CPM+"<name>AddToFavoriteCurrentPlaying</name>"},
                            {"RemoveFromFavoriteCurrentPlaying", CPM+"<name>RemoveFromFavoriteCurrentPlaying</name>"},
                            {"RemoveFromFavorite", CPM+"<name>RemoveFromFavorite</name><p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{0}</p>"},
                            {"SetLikeStatus", CPM+"<name>SetLikeStatus</name><p type=\"dec\" name=\"isLiked\" val=\"{0}\"/>"},
                            {"SetLikeMix", CPM+"<name>SetLikeMix</name><p type=\"dec\" name=\"isLiked\" val=\"{0}\"/>"},
                            
                            {"SetPlayCpPlaylistTrack", CPM+"<name>SetPlayCpPlaylistTrack</name><p type=\"dec\" name=\"selectitemid\" val=\"{0}\"/>"},
                            {"GetCpPlayerPlaylist", CPM+"<name>GetCpPlayerPlaylist</name><p type=\"dec\" name=\"startindex\" val=\"{0}\"/><p type=\"dec\" name=\"listcount\" val=\"{1}\"/>"},
                            {"DeleteTracksFromCpPlaylist", CPM+"<name>DeleteTracksFromCpPlaylist</name><p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{0}</p>"},
                           
                            {"PopupAction", CPM+"<name>PopupAction</name><p type=\"dec\" name=\"Status\" val=\"{0}\"/>"},

                            {"GetMyPlaylists", CPM+"<name>GetMyPlaylists</name><p type=\"dec\" name=\"startindex\" val=\"{0}\"/><p type=\"dec\" name=\"listcount\" val=\"{1}\"/>"},    
                            {"AddToPlaylist", CPM+"<name>AddToPlaylist</name><p type=\"dec\" name=\"playlistid\" val=\"{0}\"/><p type=\"dec_arr\" name=\"selectitemids\">{1}</p>"},
                            {"AddToPlaylistCurrentPlaying", CPM+"<name>AddToPlaylistCurrentPlaying</name><p type=\"dec\" name=\"playlistid\" val=\"{0}\"/>"},
                            {"CreatePlaylist", CPM+"<name>CreatePlaylist</name><p type=\"str\" name=\"playlistname\" val=\"{0}\"/><p type=\"dec_arr\" name=\"selectitemids\">{1}</p>"},
                            {"CreatePlaylistWithoutItems", CPM+"<name>CreatePlaylist</name><p type=\"str\" name=\"playlistname\" val=\"{0}\"/>"},
                            {"CreateAnghamiPlaylist", CPM+"<name>CreatePlaylist</name><p type=\"str\" name=\"playlistname\" val=\"{0}\"/><p type=\"dec\" name=\"currentplaying\" val=\"1\"/>"},
                            {"DeletePlaylist", CPM+"<name>DeletePlaylist</name><p type=\"dec_arr\" name=\"selectitemids\">{0}</p>"},
                            {"RemoveFromPlaylist", CPM+"<name>RemoveFromPlaylist</name><p type=\"dec_arr\" name=\"selectitemids\">{0}</p>"},

                            {"item", "<item>{0}</item>"}
                        };


        /// <summary>
        /// Chosen when the caller passes a single non-array value, such as an int or string, which
        /// fills {0}. Example: Get("SetRepeatMode", 2) yields
        /// CPM?cmd=&lt;name&gt;SetRepeatMode&lt;/name&gt; followed by a mode parameter whose val is
        /// 2.
        /// </summary>
        public static string Get(string key, object args)
        {
            if (_requests.ContainsKey(key))
            {
                // A null argument returns the template unformatted, so any placeholders stay in
                // the text.
                if (args != null)
                    return string.Format(_requests[key], args);
                else
                    return _requests[key];
            }
            else
                return string.Empty;
        }


        /// <summary>
        /// Called with only a key, or with an object array whose elements fill {0}, {1} and onward
        /// in order. A literal null argument binds here, since object[] is more specific than
        /// object. Too few elements for the template's placeholders makes string.Format throw a
        /// FormatException.
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            if (_requests.ContainsKey(key))
            {
                if (args != null && args.Length > 0)
                    return string.Format(_requests[key], args);
                else
                    return _requests[key];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Builds an array parameter: each element of args is formatted into the container
        /// template, the results are concatenated, and the whole string fills {0} of the key's
        /// template. Example: Get("RemoveFromFavorite", new object[] {5, 7}, "item") puts
        /// &lt;item&gt;5&lt;/item&gt;&lt;item&gt;7&lt;/item&gt; inside the selectitemids element.
        /// Only key is checked with ContainsKey; an unknown container raises KeyNotFoundException.
        /// </summary>
        public static string Get(string key, object[] args, string container)
        {
            if (_requests.ContainsKey(key))
            {
                // Starts empty, so an empty args array yields an array parameter with no children.
                string joined = string.Empty;
                string str = _requests[container];
                if (args != null)
                    foreach (var obj in args)
                    {
                        joined += string.Format(str,obj);
                    }
                // Null args return the raw template with its {0} placeholder still in place.
                if (args != null)
                    return string.Format(_requests[key], joined);
                else
                    return _requests[key];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Builds the equalizer command directly from the prefix with no parameters; it has no
        /// dictionary entry, so the Get overloads cannot produce it.
        /// </summary>
        public static string AddEqualizer()
        {
            return string.Format("{0}<name>Equalizer</name>", CPM);
        }
    }
}
