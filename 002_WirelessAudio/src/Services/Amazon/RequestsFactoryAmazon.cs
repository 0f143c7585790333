/*
 * Builds the command strings the controller sends to a speaker for one streaming service. Every
 * method returns the CPM?cmd= prefix, then a <name> element naming the command, then zero or more
 * <p> parameter elements with type, name and val attributes. The methods share no state beyond
 * that prefix and can be called in any order; they only build text and never send it. Paged lists
 * take a start index and a count, so a caller walks a list by repeating the call with startIndex
 * advanced by the page size.
 */
using System.Security;
using System.Windows;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.Services.Amazon {
  /// <summary>
  /// Фабрика запросов
  /// </summary>
  public class RequestsFactoryAmazon {
    #region command_const
    /// <summary>
    /// Query prefix that starts every request; the command XML follows it directly, with no URL
    /// encoding applied here.
    /// </summary>
    private static readonly string CPM = "CPM?cmd=";
    #endregion

    public static string SetSelectAmazonCp() {
      return string.Format("{0}<name>SetSelectAmazonCp</name>", CPM);
    }

    public static string RegisterDevice() {
      return string.Format("{0}<name>RegisterDevice</name>", CPM);
    }

    public static string UnregisterDevice() {
      return string.Format("{0}<name>UnregisterDevice</name>", CPM);
    }

    public static string CancelDeviceRegistration() {
      return string.Format("{0}<name>CancelDeviceRegistration</name>", CPM);
    }

    #region RadioList
    /// <summary>
    /// Both sort values are optional: -1 leaves out that &lt;p&gt; element. For example (0, 15, 2,
    /// -1) writes startindex 0, listcount 15 and sortType 2, with no sortOrder element.
    /// </summary>
    public static string GetCurrentRadioList(int startIndex, int count, int sortType, int sortOrder) {
      var result = string.Format("{0}<name>GetCurrentRadioList</name>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
      if (sortType != -1) {
        result += string.Format("<p type=\"dec\" name=\"sortType\" val=\"{0}\"/>", sortType);
      }

      if (sortOrder != -1) {
        result += string.Format("<p type=\"dec\" name=\"sortOrder\" val=\"{0}\"/>", sortOrder);
      }

      return result;
    }

    /// <summary>
    /// Unsorted page: passes -1 for both sort values, so neither sort element is written.
    /// </summary>
    public static string GetCurrentRadioList(int startIndex, int count) {
      return GetCurrentRadioList(startIndex, count, -1, -1);
    }

    public static string GetSelectRadioList(int contentid, int startIndex, int count) {
      return string.Format("{0}<name>GetSelectRadioList</name>" +
                                "<p type=\"dec\" name=\"contentid\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>", CPM, contentid, startIndex, count);
    }

    public static string GetUpperRadioList(int startIndex, int count) {
      return string.Format("{0}<name>GetUpperRadioList</name>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
    }
    #endregion
    #region PlayingControl
    public static string SetPlaySelect(int selectItemId) {
      return string.Format("{0}<name>SetPlaySelect</name>" +
                                "<p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectItemId);
    }

    /// <summary>
    /// Sends several ids in one array parameter, one &lt;item&gt; per id, so {3, 7} gives
    /// &lt;item&gt;3&lt;/item&gt;&lt;item&gt;7&lt;/item&gt;. An empty array gives a &lt;p&gt;
    /// element with no items.
    /// </summary>
    public static string SetPlaySelect(int[] selectitemids) {
      var items = "";
      foreach (var elem in selectitemids) {
        items += string.Format("<item>{0}</item>", elem);
      }

      return string.Format("{0}<name>SetPlaySelect</name>" +
                                "<p type=\"dec_arr\" name=\"selectitemids\" val=\"1\">{1}</p>", CPM, items);

    }

    /// <summary>
    /// The control word is written into the attribute unescaped, so it must not contain quotes or
    /// angle brackets.
    /// </summary>
    public static string SetPlaybackControl(string playBackControl) {
      return string.Format("{0}<name>SetPlaybackControl</name>" +
                                "<p type=\"str\" name=\"playbackcontrol\" val=\"{1}\"/>", CPM, playBackControl);
    }

    public static string SetSkipCurrentTrack() {
      return string.Format("{0}<name>SetSkipCurrentTrack</name>", CPM);
    }

    public static string SetPreviousTrack() {
      return string.Format("{0}<name>SetPreviousTrack</name>", CPM);
    }

    #endregion

    #region SearchTrack

    /// <summary>
    /// Only the query goes through SecurityElement.Escape, which turns &amp;, &lt;, &gt; and quotes
    /// into XML entities so typed text stays inside the val attribute. The category is inserted as
    /// given.
    /// </summary>
    public static string SearchQuery(int startIndex, int count, string query, string category) {
      return string.Format("{0}<name>SearchQuery</name>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>" +
                                "<p type=\"str\" name=\"query\" val=\"{3}\"/>" +
                                "<p type=\"str\" name=\"cat\" val=\"{4}\"/>", CPM, startIndex, count, SecurityElement.Escape(query), category);
    }

    #endregion

    #region RadioTrack
    public static string GetCpSubmenu() {
      return string.Format("{0}<name>GetCpSubmenu</name>", CPM);
    }
    #endregion

    #region SubMenu
    /// <summary>
    /// The id arrives as a string and is written unchanged into a parameter typed dec, so it must
    /// already hold a decimal number.
    /// </summary>
    public static string SetSelectCpSubmenu(string id, int startIndex, int listcount) {
      return string.Format("{0}<name>SetSelectCpSubmenu</name>" +
                                "<p type=\"dec\" name=\"contentid\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{2}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{3}\"/>", CPM, id, startIndex, listcount);
    }
    #endregion

    #region PlayControl
    public static string GetPlayStatus() {
      return string.Format("{0}<name>GetPlayStatus</name>", CPM);
    }

    public static string GetRadioInfo() {
      return string.Format("{0}<name>GetRadioInfo</name>", CPM);
    }

    /// <summary>
    /// The mode value is passed straight through; nothing here checks its range.
    /// </summary>
    public static string SetToggleShuffle(int mode) {
      return string.Format("{0}<name>SetToggleShuffle</name>" +
                                "<p type=\"dec\" name=\"mode\" val=\"{1}\"/>", CPM, mode);
    }

    public static string SetRepeatMode(int mode) {
      return string.Format("{0}<name>SetRepeatMode</name>" +
                                "<p type=\"dec\" name=\"mode\" val=\"{1}\"/>", CPM, mode);
    }
    #endregion

    #region CurrentPlaylist
    public static string GetCpPlayerPlaylist(int startIndex, int count) {
      return string.Format("{0}<name>GetCpPlayerPlaylist</name>" +
                                "<p type=\"dec\" name=\"startindex\" val=\"{1}\"/>" +
                                "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
    }

    public static string SetPlayCpPlaylistTrack(int selectitemid) {
      return string.Format("{0}<name>SetPlayCpPlaylistTrack</name>" +
                                "<p type=\"dec\" name=\"selectitemid\" val=\"{1}\"/>", CPM, selectitemid);
    }

    /// <summary>
    /// Each id is appended as its own &lt;item&gt; inside the selectitemids parameter, so {2, 5}
    /// removes two entries in one request. The closing &lt;/p&gt; is added only after the loop has
    /// written every item.
    /// </summary>
    public static string DeleteTracksFromCpPlaylist(int[] selectitemids) {
      var xmlRequest = "{0}<name>DeleteTracksFromCpPlaylist</name>" +
                       "<p type=\"dec_array\" name=\"selectitemids\">";
      for (int i = 0; i < selectitemids.Length; i++) {
        xmlRequest += "<item>" + selectitemids[i] + "</item>";
      }

      xmlRequest += "</p>";

      return string.Format(xmlRequest, CPM, selectitemids);
    }
    #endregion
  }
}
