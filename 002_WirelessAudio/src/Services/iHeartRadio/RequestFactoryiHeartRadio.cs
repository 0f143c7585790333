/*
 * Builds the command strings used to control the iHeartRadio source. Each method returns the CPM
 * prefix followed by a <name> element with the command and zero or more <p> parameter elements,
 * each with a type (str, dec or dec_arr), a name and a value. All methods are static and only
 * format text; nothing here sends a request or keeps state.
 */
using System;
using System.Text;
using System.Security;

namespace WirelessAudio.Services.iHeartRadio
{
    class RequestFactoryiHeartRadio
    {
        /// <summary>
        /// Prefix of every command string; each method concatenates it at the start of its format
        /// string.
        /// </summary>
        private static readonly string CPM = "CPM?cmd=";

        //  1
        public static string SetSignIn(string username, string password)
        {
            // Placeholders start at {1} because argument {0} is CPM, which the text already holds
            // by concatenation. SecurityElement.Escape turns XML special characters into entities,
            // so a value such as a&b"c stays inside the val attribute as a&amp;b&quot;c.
            return string.Format(CPM + "<name>SetSignIn</name>" +
            "<p type=\"str\" name=\"username\" val=\"{1}\"/>" + "<p type=\"str\" name=\"password\" val=\"{2}\"/>", CPM, SecurityElement.Escape(username), SecurityElement.Escape(password));
        }

        //  2
        public static string SetSignOut()
        {
            // The text has no placeholders, so string.Format returns it unchanged.
            return string.Format(CPM + "<name>SetSignOut</name>");
        }

        //  3
        public static string GetCurrentRadioList(int startIndex, int count, int sortType, int sortOrder)
        {
            string s = string.Format(CPM + "<name>GetCurrentRadioList</name>" +
            "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);

            // A value of -1 leaves the parameter out; the two-argument overload passes -1 for
            // both, so GetCurrentRadioList(0, 20) carries only startindex 0 and listcount 20.
            if(sortType != -1)
                s += string.Format("<p type=\"dec\" name=\"sortType\" val=\"{0}\"/>", sortType);

            if(sortOrder != -1)
                s += string.Format("<p type=\"dec\" name=\"sortOrder\" val=\"{0}\"/>", sortOrder);

            return s;
        }

        public static string GetCurrentRadioList(int startIndex, int count)
        {
            return GetCurrentRadioList(startIndex, count, -1, -1);
        }

        //  4
        public static string GetSelectRadioList(int contentid, int startIndex, int count)
        {
            return string.Format(CPM + "<name>GetSelectRadioList</name>" +
            "<p type=\"dec\" name=\"contentid\" val=\"{1}\"/>" +
            "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>", CPM, contentid, startIndex, count);
        }

        //  5
        public static string GetUpperRadioList(int startIndex, int count)
        {
            return string.Format(CPM + "<name>GetUpperRadioList</name>" +
           "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        //  6
        public static string SetPlaySelect(int selectItemId)
        {
            return String.Format(CPM + "<name>SetPlaySelect</name>" + "<p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectItemId);
        }

        /// <summary>
        /// Sends several ids in one dec_arr parameter with val="1" and one &lt;item&gt; per id; for
        /// ids {3, 7} the body is &lt;item&gt;3&lt;/item&gt;&lt;item&gt;7&lt;/item&gt;, and an
        /// empty array gives an empty &lt;p&gt; element.
        /// </summary>
        public static string SetPlaySelect(int[] selectitemids)
        {
            string items = "";

            foreach (int id in selectitemids)
            {
                items += "<item>" + id + "</item>";
            }

            return String.Format(CPM + "<name>SetPlaySelect</name><p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{1}</p>", CPM,items);
        }


        //  7
        public static string SetPlaybackControl(string playBackControl)
        {
            // playBackControl is inserted without escaping, so it must already be valid inside an
            // XML attribute value.
            return String.Format(CPM + "<name>SetPlaybackControl</name><p type=\"str\" name=\"playbackcontrol\" val=\"{1}\"/>", CPM, playBackControl);
        }

        //  8
        public static string SetLikeStatus(int isLiked)
        {
            // isLiked goes out as a dec value exactly as given; no range is checked here.
            return String.Format(CPM + "<name>SetLikeStatus</name><p type=\"dec\" name=\"isLiked\" val=\"{1}\"/>", CPM, isLiked);
        }

        //  10
        public static string SetSkipCurrentTrack()
        {
            return String.Format(CPM + "<name>SetSkipCurrentTrack</name>");
        }

        //  11
        public static string SetCreateNewStation(int itemId)
        {
            return string.Format(CPM + "<name>SetCreateNewStation</name><p type=\"dec\" name=\"itemid\" val=\"{1}\"/>", CPM, itemId);
        }

        //  12
        public static string SetDeleteStation(int selectItemId)
        {
            return string.Format(CPM + "<name>SetDeleteStation</name><p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectItemId);
        }

        /// <summary>
        /// Uses the same SetDeleteStation command name as the single-id form, but with a dec_arr
        /// selectitemids parameter and no val attribute.
        /// </summary>
        public static string SetDeleteStations(int[] selectitemids)
        {
            // Here {0} sits in the template itself and is its only placeholder; String.Format
            // fills it with CPM, while the appended ids are plain text. The array argument is
            // never referenced by the template.
            string items = "{0}<name>SetDeleteStation</name>" + "<p type=\"dec_arr\" name=\"selectitemids\">";

            for (int i = 0; i < selectitemids.Length; i++ )
            {
                items = items + "<item>" + selectitemids[i] + "</item>";
            }

            items += "</p>";

            return String.Format(items, CPM, selectitemids);
        }

        //  13
        public static string SearchQuery(string query, int startIndex, int count)
        {
            // The output order is startindex, listcount, query, even though the escaped query is
            // argument {1}.
            return string.Format(CPM + "<name>SearchQuery</name>" +
                                       "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                       "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>" +
                                       "<p type=\"str\" name=\"query\" val=\"{1}\"/>", CPM, SecurityElement.Escape(query), startIndex, count);
        }

        //  15
        public static string GetGenreStations()
        {
            return string.Format(CPM + "<name>GetGenreStations</name>");
        }

        //  16
        public static string AddSongBookmark()
        {
            return string.Format(CPM + "<name>AddSongBookmark</name>");
        }

        //  17
        public static string BrowseMain(int startIndex, int count)
        {
            return string.Format(CPM + "<name>BrowseMain</name>" +
                                       "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                       "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        //  18
        public static string WhyThisTrack()
        {
            return string.Format(CPM + "<name>WhyThisTrack</name>");
        }

        //  19
        public static string RegisterDevice()
        {
            return string.Format(CPM + "<name>RegisterDevice</name>");
        }

        //  20
        public static string CheckRegistrationComplete()
        {
            return string.Format(CPM + "<name>CheckRegistrationComplete</name>");
        }

        //  21
        public static string GetPlayStatus()
        {
            return string.Format(CPM + "<name>GetPlayStatus</name>");
        }

        //  22
        public static string GetRadioInfo()
        {
            return string.Format(CPM + "<name>GetRadioInfo</name>");
        }

        //  25
        public static string GetCpSubmenu()
        {
            return string.Format(CPM + "<name>GetCpSubmenu</name>");
        }

        //  26
        public static string SetCpService(int cpServiceId)
        {
            return string.Format(CPM + "<name>SetCpService</name><p type=\"dec\" name=\"cpservice_id\" val=\"{1}\"/>", CPM, cpServiceId);
        }

        //  28
        public static string SetRemovePreset(string mediaId)
        {
            // The string argument goes into a str parameter named presetindex as it is.
            return string.Format(CPM + "<name>SetRemovePreset</name><p type=\"str\" name=\"presetindex\" val=\"{1}\"/>", CPM, mediaId);
        }

        //  29
        public static string SetRemovePresetList(int[] presetIndexes)
        {
            // One <item> per index; the StringBuilder is formatted through its ToString, so {1}
            // receives the whole joined list.
            StringBuilder sBuilder = new StringBuilder();

            foreach (int index in presetIndexes)
                sBuilder.Append(string.Format("<item>{0}</item>", index));

            return string.Format(CPM + "<name>SetRemovePresetList</name><p type=\"dec_arr\" name=\"presetindexes\">{1}</p>", CPM, sBuilder);
        }
    }
}
