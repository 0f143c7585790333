/*
 * Builds command strings for a CPM interface: each static method returns the shared prefix
 * followed by an XML-like fragment that names one command and lists its parameters as p elements
 * with type, name and val attributes. No state is kept beyond that prefix, so the methods can be
 * called in any order and each result stands alone; nothing here sends it. String arguments pass
 * through SecurityElement.Escape, which turns quotes, ampersands and angle brackets into entities
 * so a value cannot close the val attribute early. Integers are inserted as their decimal text.
 */
using System.Security;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    public class RequestsFactoryPandora
    {
        /// <summary>
        /// Every result starts with this prefix, and the command fragment is appended directly
        /// after "cmd=" with no further encoding.
        /// </summary>
        private static readonly string CPM = "CPM?cmd=";

        public static string SetSignIn(string username, string password)
        {
            // Both credentials are escaped separately, so a password containing a double quote
            // becomes &quot; instead of ending the attribute.
            return CPM + "<name>SetSignIn</name>" + "<p type=\"str\" name=\"username\" val=\"" + SecurityElement.Escape(username) + "\"/>" + "<p type=\"str\" name=\"password\" val=\"" + SecurityElement.Escape(password) + "\"/>";
        }

        public static string SetSignOut()
        {
            return CPM + "<name>SetSignOut</name>";
        }

        public static string GetCurrentRadioList(int startIndex, int count, int sortType, int sortOrder)
        {
            // The paging pair is always sent, startindex first and then listcount; the two sort
            // parameters are optional and follow it.
            string command = CPM + "<name>GetCurrentRadioList</name>" + "<p type=\"dec\" name=\"startindex\" val=\"" + startIndex + "\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"" + count + "\"/>";

            // A value of -1 means "omit the parameter". For example, GetCurrentRadioList(0, 10,
            // -1, 2) emits startindex=0, listcount=10 and sortOrder=2, with no sortType element.
            if (sortType != -1)
            {
                command += "<p type=\"dec\" name=\"sortType\" val=\"" + sortType + "\"/>";
            }

            if (sortOrder != -1)
            {
                command += "<p type=\"dec\" name=\"sortOrder\" val=\"" + sortOrder + "\"/>";
            }

            return command;
        }

        //used if default list is desired
        public static string GetCurrentRadioList(int startIndex, int count)
        {
            // Passing -1 for both sort values makes the full overload emit only the paging pair.
            return GetCurrentRadioList(startIndex, count, -1, -1);
        }

        public static string GetSelectRadioList(int contentid, int startIndex, int count)
        {
            return CPM + "<name>GetSelectRadioList</name>" + "<p type=\"dec\" name=\"contentid\" val=\"" + contentid + "\"/>" + "<p type=\"dec\" name=\"startindex\" val=\"" + startIndex + "\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"" + count + "\"/>";
        }

        public static string GetUpperRadioList(int startIndex, int count)
        {
            return CPM + "<name>GetUpperRadioList</name>" + "<p type=\"dec\" name=\"startindex\" val=\"" + startIndex + "\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"" + count + "\"/>";
        }

        public static string SetPlaySelect(int selectItemId)
        {
            return CPM + "<name>SetPlaySelect</name>" + "<p type=\"dec\" name=\"selectitemid\" val=\"" + selectItemId + "\"/>";
        }

        /// <summary>
        /// An array overload of SetPlaySelect that sends the ids as a dec_arr parameter instead of
        /// a single dec value.
        /// </summary>
        public static string SetPlaySelect(int[] selectitemids)
        {
            string items = "";

            // Each id becomes its own item element in array order; for {3, 7} this yields
            // <item>3</item><item>7</item>, and an empty array leaves the p element with no items.
            foreach (int item in selectitemids)
            {
                items += "<item>" + item + "</item>";
            }

            // The array parameter is written as an open p element with val="1" that wraps the
            // items, not as a self-closing element.
            return CPM + "<name>SetPlaySelect</name>" + "<p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">" + items + "</p>";
        }

        public static string SetPlaybackControl(string playBackControl)
        {
            return CPM + "<name>SetPlaybackControl</name>" + "<p type=\"str\" name=\"playbackcontrol\" val=\"" + SecurityElement.Escape(playBackControl) + "\"/>";
        }

        /// <summary>
        /// The int is written unchanged, with no range check.
        /// </summary>
        public static string SetLikeStatus(int isLiked)
        {
            return CPM + "<name>SetLikeStatus</name>" + "<p type=\"dec\" name=\"isLiked\" val=\"" + isLiked + "\"/>";
        }

        public static string SetSkipCurrentTrack()
        {
            return CPM + "<name>SetSkipCurrentTrack</name>";
        }

        public static string SetCreateNewStation(int itemId)
        {
            return CPM + "<name>SetCreateNewStation</name>" + "<p type=\"dec\" name=\"itemid\" val=\"" + itemId + "\"/>";
        }

        /// <summary>
        /// Same command name as the overload above, but sent with no itemid parameter.
        /// </summary>
        public static string SetCreateNewStation()
        {
            return CPM + "<name>SetCreateNewStation</name>";
        }

        public static string SetDeleteStation(int selectItemId)
        {
            return CPM + "<name>SetDeleteStation</name>" + "<p type=\"dec\" name=\"selectitemid\" val=\"" + selectItemId + "\"/>";
        }

        public static string SetDeleteStations(int[] selectitemids)
        {
            // The body is built without the prefix, which is added only at the return. It uses the
            // command name SetDeleteStation, the same as the single-id method, but takes a dec_arr
            // parameter that has no val attribute.
            string arrayString = "<name>SetDeleteStation</name>" + "<p type=\"dec_arr\" name=\"selectitemids\">";

            // The ids are appended one per item element, keeping the order of the input array.
            for (int i = 0; i < selectitemids.Length; i++)
            {
                arrayString += "<item>" + selectitemids[i] + "</item>";
            }

            arrayString += "</p>";

            return CPM + arrayString;
        }

        public static string SearchQuery(string query, int startIndex, int count)
        {
            // The paging pair comes before the escaped query text.
            return CPM + "<name>SearchQuery</name>" + "<p type=\"dec\" name=\"startindex\" val=\"" + startIndex + "\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"" + count + "\"/>" + "<p type=\"str\" name=\"query\" val=\"" + SecurityElement.Escape(query) + "\"/>";
        }

        public static string GetGenreStations()
        {
            return CPM + "<name>GetGenreStations</name>";
        }

        public static string AddSongBookmark()
        {
            return CPM + "<name>AddSongBookmark</name>";
        }

        public static string BrowseMain(int startIndex, int count)
        {
            return CPM + "<name>BrowseMain</name>" + "<p type=\"dec\" name=\"startindex\" val=\"" + startIndex + "\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"" + count + "\"/>";
        }

        public static string WhyThisTrack()
        {
            return CPM + "<name>WhyThisTrack</name>";
        }

        public static string RegisterDevice()
        {
            return CPM + "<name>RegisterDevice</name>";
        }

        public static string CheckRegistrationComplete()
        {
            return CPM + "<name>CheckRegistrationComplete</name>";
        }

        public static string GetPlayStatus()
        {
            return CPM + "<name>GetPlayStatus</name>";
        }

        public static string GetRadioInfo()
        {
            return CPM + "<name>GetRadioInfo</name>";
        }
    }
}
