/*
 * Builds CPM command strings for radio browsing, global search, sign-in, playback and presets.
 * Every static method starts from the shared "CPM?cmd=" prefix, adds a <name> element and typed
 * <p> parameters (str, dec, str_arr or dec_arr), and returns the text without sending it. Search
 * queries and sign-in credentials pass through SecurityElement.Escape so that XML special
 * characters become entities, while numbers are written by string.Format. The methods share no
 * mutable state, so callers can build requests in any order and from any thread.
 */
using System;
using System.Security;
using System.Text;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    public class RequestsFactoryTuneIn
    {
        /// <summary>
        /// Command prefix that every method in this class places in front of the &lt;name&gt;
        /// element.
        /// </summary>
        private static readonly string CPM = "CPM?cmd=";

        public static string SetSelectRadio()
        {
            return string.Format("{0}<name>SetSelectRadio</name>",CPM);
        }

        /// <summary>
        /// Searches the three listed sources for stations. The query is escaped, so "Rock &amp;
        /// Roll" is sent as "Rock &amp;amp; Roll". Environment.TickCount fills the timestamp, so
        /// the value changes with the milliseconds since system start and turns negative once that
        /// counter wraps past int.MaxValue.
        /// </summary>
        public static string GlobalSearchStaions(string query, int indexStart, int listCount)
        {
            string sRequest = string.Format("{0}<name>GlobalSearch</name>" +
                                            "<p type=\"str_arr\" name=\"cpnames\">" +
                                                    "<item>TuneIn</item>" +
                                                    "<item>Pandora</item>" +
                                                    "<item>Rhapsody</item>" +
                                            "</p>" +
                                            "<p type=\"str\" name=\"query\" val=\"{1}\"/>" +
                                            "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                            "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>" +
                                            "<p type=\"str\" name=\"type\" val=\"station\"/>" +
                                            "<p type=\"str\" name=\"timestamp\" val=\"{4}\"/>", CPM, SecurityElement.Escape(query), indexStart, listCount, Environment.TickCount);
            return sRequest;
        }

        /// <summary>
        /// Has the same layout as the station search. Across the four GlobalSearch builders, only
        /// the cpnames items and the type value differ: here the sources are TuneIn, Rhapsody and
        /// Napster, and the type is "song".
        /// </summary>
        public static string GlobalSearchSong(string query, int indexStart, int listCount)
        {
            string sRequest = string.Format("{0}<name>GlobalSearch</name>" +
                                            "<p type=\"str_arr\" name=\"cpnames\">" +
                                                    "<item>TuneIn</item>" +
                                                    "<item>Rhapsody</item>" +
                                                    "<item>Napster</item>" +
                                            "</p>" +
                                            "<p type=\"str\" name=\"query\" val=\"{1}\"/>" +
                                            "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                            "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>" +
                                            "<p type=\"str\" name=\"type\" val=\"song\"/>" +
                                            "<p type=\"str\" name=\"timestamp\" val=\"{4}\"/>", CPM, SecurityElement.Escape(query), indexStart, listCount, Environment.TickCount);
            return sRequest;
        }


        /// <summary>
        /// Sends only two source items. Apart from the type value, the output is identical to
        /// GlobalSearchAlbum.
        /// </summary>
        public static string GlobalSearchArtist(string query, int indexStart, int listCount)
        {
            string sRequest = string.Format("{0}<name>GlobalSearch</name>" +
                                            "<p type=\"str_arr\" name=\"cpnames\">" +
                                                    "<item>TuneIn</item>" +
                                                    "<item>Rhapsody</item>" +
                                            "</p>" +
                                            "<p type=\"str\" name=\"query\" val=\"{1}\"/>" +
                                            "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                            "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>" +
                                            "<p type=\"str\" name=\"type\" val=\"artist\"/>" +
                                            "<p type=\"str\" name=\"timestamp\" val=\"{4}\"/>", CPM, SecurityElement.Escape(query), indexStart, listCount, Environment.TickCount);
            return sRequest;
        }

        /// <summary>
        /// Has the same two sources as the artist search, with the type set to "album".
        /// </summary>
        public static string GlobalSearchAlbum(string query, int indexStart, int listCount)
        {
            string sRequest = string.Format("{0}<name>GlobalSearch</name>" +
                                            "<p type=\"str_arr\" name=\"cpnames\">" +
                                                    "<item>TuneIn</item>" +
                                                    "<item>Rhapsody</item>" +
                                            "</p>" +
                                            "<p type=\"str\" name=\"query\" val=\"{1}\"/>" +
                                            "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                            "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>" +
                                            "<p type=\"str\" name=\"type\" val=\"album\"/>" +
                                            "<p type=\"str\" name=\"timestamp\" val=\"{4}\"/>", CPM, SecurityElement.Escape(query), indexStart, listCount, Environment.TickCount);
            return sRequest;
        }

        /// <summary>
        /// Both credentials are escaped, so a password containing a quote or "&lt;" cannot close
        /// the val attribute early. The returned string holds the escaped password as plain text.
        /// </summary>
        public static string SetSignIn(string username, string password)
        {
            return string.Format("{0}<name>SetSignIn</name>" +
                                "<p type=\"str\" name=\"username\" val=\"{1}\"/>" +
                                "<p type=\"str\" name=\"password\" val=\"{2}\"/>", CPM, SecurityElement.Escape(username), SecurityElement.Escape(password));
        }

        public static string SetSignOut()
        {
            return string.Format("{0}<name>SetSignOut</name>", CPM);
        }
        public static string GetPlayStatus()
        {
            return string.Format("{0}<name>GetPlayStatus</name>",CPM);
        }

        public static string GetRadioInfo()
        {
            return string.Format("{0}<name>GetRadioInfo</name>", CPM);
        }

        /// <summary>
        /// The paging parameters are always written. A sort value of -1 leaves that parameter out
        /// entirely. For example, (0, 30, 2, -1) gives startindex 0, listcount 30 and sortType 2,
        /// with no sortOrder element. Sort parameters that are present follow the paging ones in
        /// the order sortType, then sortOrder.
        /// </summary>
        public static string GetCurrentRadioList(int startIndex, int count, int sortType, int sortOrder)
        {
            string sRequest = string.Format("{0}<name>GetCurrentRadioList</name>" +
                                            "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                            "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
            if (sortType != -1)
            {
                sRequest += string.Format("<p type=\"dec\" name=\"sortType\" val=\"{0}\"/>", sortType);
            }
            if (sortOrder != -1)
            {
                sRequest += string.Format("<p type=\"dec\" name=\"sortOrder\" val=\"{0}\"/>", sortOrder);
            }
            return sRequest;
        }

        /// <summary>
        /// Passes -1 for both sort arguments, so the request carries only startindex and listcount.
        /// </summary>
        public static string GetCurrentRadioList(int startIndex, int count)
        {
            return GetCurrentRadioList(startIndex, count, -1, -1);
        }

        /// <summary>
        /// The content id comes before the paging window. For example, (12, 0, 20) gives contentid
        /// 12, startindex 0 and listcount 20.
        /// </summary>
        public static string GetSelectRadioList(int contentid, int startIndex, int count)
        {
            return string.Format("{0}<name>GetSelectRadioList</name>" +
                                 "<p type=\"dec\" name=\"contentid\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>", CPM, contentid, startIndex, count);
        }

        public static string GetUpperRadioList(int startIndex, int count)
        {
            return string.Format("{0}<name>GetUpperRadioList</name>" +
                                 "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        /// <summary>
        /// Single-item form: the id goes into one dec parameter named selectitemid.
        /// </summary>
        public static string SetPlaySelect(int selectItemId)
        {
            return string.Format("{0}<name>SetPlaySelect</name>" +
                                 "<p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectItemId);
        }

        /// <summary>
        /// Wraps each id in an &lt;item&gt; element inside a single dec_arr parameter, so {3, 7}
        /// becomes &lt;item&gt;3&lt;/item&gt;&lt;item&gt;7&lt;/item&gt;. An empty array gives an
        /// empty parameter body, and a null array throws NullReferenceException in the foreach.
        /// </summary>
        public static string SetPlaySelect(int[] selectitemids)
        {
            string sItems = "";
            foreach (int value in selectitemids)
            {
                sItems += string.Format("<item>{0}</item>", value);
            }
            return string.Format("{0}<name>SetPlaySelect</name>" +
                                 "<p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{1}</p>", CPM, sItems);
        }

        /// <summary>
        /// The control string is inserted unchanged, unlike the escaped query strings. The caller
        /// must therefore pass text that already fits inside a quoted attribute.
        /// </summary>
        public static string SetPlaybackControl(string playBackControl)
        {
            return string.Format("{0}<name>SetPlaybackControl</name>" +
                                 "<p type=\"str\" name=\"playbackcontrol\" val=\"{1}\"/>", CPM, playBackControl);
        }

        /// <summary>
        /// Unlike the GlobalSearch builders, this request names no sources, type or timestamp. Only
        /// the escaped query and the paging window are sent.
        /// </summary>
        public static string SearchQuery(string query, int startIndex, int count)
        {
            return string.Format("{0}<name>SearchQuery</name>"  +
                                 "<p type=\"str\" name=\"query\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>", CPM, SecurityElement.Escape(query), startIndex, count);
        }

        /// <summary>
        /// Paging works as in the radio lists: the start index and count become startindex and
        /// listcount dec values.
        /// </summary>
        public static string GetPresetList(int startIndex, int count)
        {
            return string.Format("{0}<name>GetPresetList</name>" +
                                 "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        public static string SetSavePreset()
        {
            return string.Format("{0}<name>SetSavePreset</name>", CPM);
        }

        /// <summary>
        /// Index and type are both sent as dec values, in that order.
        /// </summary>
        public static string SetPlayPreset(int presetindex, int presettype)
        {
            return string.Format("{0}<name>SetPlayPreset</name>" +
                                 "<p type=\"dec\" name=\"presetindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"presettype\" val=\"{2}\"/>", CPM, presetindex, presettype);
        }

        /// <summary>
        /// Integer form: the index is sent as a dec value.
        /// </summary>
        public static string SetRemovePreset(int presetindex)
        {
            return string.Format("{0}<name>SetRemovePreset</name>" +
                                 "<p type=\"dec\" name=\"presetindex\" val=\"{1}\"/>", CPM, presetindex);
        }

        /// <summary>
        /// Uses the same presetindex name as the integer overload but types the value as str. The
        /// media id is inserted without escaping.
        /// </summary>
        public static string SetRemovePreset(string mediaId)
        {
            return string.Format("{0}<name>SetRemovePreset</name>" +
                "<p type=\"str\" name=\"presetindex\" val=\"{1}\"/>", CPM, mediaId);
        }

        /// <summary>
        /// The items are collected in a StringBuilder, and string.Format writes it out through
        /// ToString. For {0, 2}, the dec_arr body is
        /// &lt;item&gt;0&lt;/item&gt;&lt;item&gt;2&lt;/item&gt;. An empty array leaves the body
        /// empty.
        /// </summary>
        public static string SetRemovePresetList(int[] presetIndexes)
        {
            StringBuilder items = new StringBuilder();
            foreach (int index in presetIndexes)
            {
                items.Append(string.Format("<item>{0}</item>",index));
            }
            return string.Format("{0}<name>SetRemovePresetList</name>"+
                "<p type=\"dec_arr\" name=\"presetindexes\">{1}</p>", CPM, items);
        }

        /// <summary>
        /// Matches the integer version but declares str_arr. Each media id is placed between
        /// &lt;item&gt; tags as given, so it must already be valid element text.
        /// </summary>
        public static string SetRemovePresetList(string[] mediaIds)
        {
            StringBuilder items = new StringBuilder();
            foreach (string mediaItem in mediaIds)
            {
                items.Append(string.Format("<item>{0}</item>", mediaItem));
            }
            return string.Format("{0}<name>SetRemovePresetList</name>" +
                               "<p type=\"str_arr\" name=\"presetindexes\">{1}</p>", CPM, items);
        }

        /// <summary>
        /// The three values are written in the order from, to, direction, all as dec parameters.
        /// </summary>
        public static string SetMovePreset(int presetfromindex, int presettoindex, int movedirection)
        {
            return string.Format("{0}<name>SetMovePreset</name>" +
                                 "<p type=\"dec\" name=\"presetfromindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"presettoindex\" val=\"{2}\"/>" +
                                 "<p type=\"dec\" name=\"movedirection\" val=\"{3}\"/>", CPM, presetfromindex, presettoindex, movedirection);
            
        }

        /// <summary>
        /// Requests one page of the top-level browse list: startindex is where the page starts and
        /// listcount is its length.
        /// </summary>
        public static string BrowseMain(int startIndex, int count)
        {
            return string.Format("{0}<name>BrowseMain</name>" +
                                 "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        /// <summary>
        /// Takes the same selectitemid parameter as the single-item SetPlaySelect but issues
        /// GetStationData.
        /// </summary>
        public static string GetStationData(int selectitemid)
        {
            return string.Format("{0}<name>GetStationData</name>" +
                                 "<p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectitemid);
        }

        /// <summary>
        /// The locale text is inserted unchanged into the val attribute.
        /// </summary>
        public static string SetLocale(string locale)
        {
            return string.Format("{0}<name>SetLocale</name>" +
                                 "<p type=\"str\" name=\"locale\" val=\"{1}\"/>", CPM, locale);
        }
    }
}
