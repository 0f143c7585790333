using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    public class RequestsFactoryDms
    {

        static readonly string UIC = "UIC?cmd=";

        /// <summary>
        /// Requests the device list.
        /// </summary>
        /// <returns>The dms list.</returns>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string GetDmsList(int startIndex, int count)
        {
            return string.Format("{0}" + "<name>GetDmsList</name>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", UIC, startIndex, count);
        }

        /// <summary>
        /// Sets the dms.
        /// </summary>
        /// <returns>The dms.</returns>
        /// <param name="uuid">Uuid.</param>
        public static string SetDMS(string uuid)
        {
            return string.Format("{0}" + "<name>SetDms</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>", UIC, uuid);
        }

        /// <summary>
        /// Gets the music list by songs.
        /// </summary>
        /// <returns>The music list by songs.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="parentid">Parentid.</param>
        /// <param name="sorting">Sorting.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string GetMusicListBySongs(string device_udn, string filter, string parentid, string sorting, int startIndex, int count)
        {
            return string.Format("{0}" + "<name>PCGetMusicListBySongs</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"filter\" val=\"{2}\"/>" + "<p type=\"str\" name=\"parentid\" val=\"{3}\"/>" + "<p type=\"str\" name=\"sorting\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{5}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{6}\"/>", UIC, device_udn, filter, parentid, sorting, startIndex, count);
        }

        /// <summary>
        /// Searchs the query.
        /// </summary>
        /// <returns>The query.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="category">Category.</param>
        /// <param name="query">Query.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string SearchQuery(string device_udn, string filter, string category, string query, int startIndex, int count)
        {
            return string.Format("{0}" + "<name>PCSearchQuery</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"filter\" val=\"{2}\"/>" + "<p type=\"str\" name=\"category\" val=\"{3}\"/>" + "<p type=\"str\" name=\"query\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{5}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{6}\"/>", UIC, device_udn, filter, category, System.Security.SecurityElement.Escape(query), startIndex, count);
        }

        /// <summary>
        /// Gets the music list by identifier.
        /// </summary>
        /// <returns>The music list by identifier.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="parentid">Parentid.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string GetMusicListByID(string device_udn, string filter, string parentid, int startIndex, int count)
        {
            return string.Format("{0}" + "<name>PCGetMusicListByID</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"filter\" val=\"{2}\"/>" + "<p type=\"str\" name=\"parentid\" val=\"{3}\"/>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{5}\"/>", UIC, device_udn, filter, parentid, startIndex, count);
        }

        /// <summary>
        /// Gets the music list by multi identifier.
        /// </summary>
        /// <returns>The music list by multi identifier.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="parentid1">Parentid1.</param>
        /// <param name="parentid2">Parentid2.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string GetMusicListByMultiID(string device_udn, string filter, string parentid1, string parentid2, int startIndex, int count)
        {
            return string.Format("{0}" + "<name>PCGetMusicListByMultiID</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"filter\" val=\"{2}\"/>" + "<p type=\"str\" name=\"parentid1\" val=\"{3}\"/>" + "<p type=\"str\" name=\"parentid2\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{5}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{6}\"/>", UIC, device_udn, filter, parentid1, parentid2, startIndex, count);
        }

        /// <summary>
        /// Gets the music list by category.
        /// </summary>
        /// <returns>The music list by category.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="filter">Filter.</param>
        /// <param name="categoryid">Categoryid.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        public static string GetMusicListByCategory(string device_udn, string filter, string categoryid, int startIndex, int count)
        {
            return string.Format("{0}" + "<name>PCGetMusicListByCategory</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"filter\" val=\"{2}\"/>" + "<p type=\"str\" name=\"categoryid\" val=\"{3}\"/>" + "<p type=\"dec\" name=\"liststartindex\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"listcount\" val=\"{5}\"/>", UIC, device_udn, filter, categoryid, startIndex, count);
        }

        /// <summary>
        /// Gets the current DMS.
        /// </summary>
        /// <returns>The current DMS.</returns>
        public static string GetCurrentDMS()
        {
            return string.Format("{0}" + "<name>GetCurrentDMS</name>", UIC);
        }

        /// <summary>
        /// Sets the folder playback control.
        /// </summary>
        /// <returns>The folder playback control.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="parentid">Parentid.</param>
        /// <param name="objectid">Objectid.</param>
        public static string SetFolderPlaybackControl(string device_udn, string parentid, string objectid)
        {
            return SetFolderPlaybackControl(device_udn, parentid, objectid, 0);
        }

        /// <summary>
        /// Sets the folder playback control.
        /// </summary>
        /// <returns>The folder playback control.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="parentid">Parentid.</param>
        /// <param name="objectid">Objectid.</param>
        /// <param name="playindex">Playindex.</param>
        public static string SetFolderPlaybackControl(string device_udn, string parentid, string objectid,
                                                      int playindex)
        {
            return SetFolderPlaybackControl(device_udn, parentid, objectid, playindex, "myphone", "");
        }

        /// <summary>
        /// Sets the folder playback control.
        /// </summary>
        /// <returns>The folder playback control.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="parentid">Parentid.</param>
        /// <param name="objectid">Objectid.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="sourcename">Sourcename.</param>
        /// <param name="playertype">Playertype.</param>
        public static string SetFolderPlaybackControl(string device_udn, string parentid, string objectid, int playindex,
                                                      string playertype, string sourcename = "")
        {
            if (string.IsNullOrEmpty(sourcename))
            {
                sourcename = WirelessAudio.Helpers.DmsHelper.DMSDeviceName();
            }
            return string.Format("{0}" + "<name>SetNewFolderPlaybackControl</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"playbackcontrol\" val=\"play\"/>" + "<p type=\"str\" name=\"playertype\" val=\"{5}\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + sourcename + "]]></p>" + "<p type=\"str\" name=\"parentid\" val=\"{2}\"/>" + "<p type=\"dec\" name=\"playindex\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"0\"/>" + "<p type=\"str\" name=\"objectid\" val=\"{3}\"/>", UIC, device_udn, parentid, objectid, playindex, playertype);
        }

        /// <summary>
        /// Sets the folder playback by artist control.
        /// </summary>
        /// <returns>The folder playback by artist control.</returns>
        /// <param name="objectid">Objectid.</param>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="sourcename">Sourcename.</param>
        public static string SetFolderPlaybackByArtistControl(string objectid, string device_udn, int playindex = 1, string sourcename = "")
        {
            if (string.IsNullOrEmpty(sourcename))
            {
                sourcename = WirelessAudio.Helpers.DmsHelper.DMSDeviceName();
            }
            return string.Format("{0}" + "<name>SetFolderPlaybackByArtistControl</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"playbackcontol\" val=\"play\"/>" + "<p type=\"str\" name=\"playertype\" val=\"mypc\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + sourcename + "]]></p>" + "<p type=\"str\" name=\"parentid\" val=\"songs\"/>" + "<p type=\"dec\" name=\"playindex\" val=\"{2}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"0\"/>" + "<p type=\"str\" name=\"objectid\" val=\"{3}\"/>", UIC, device_udn, playindex, objectid);
        }

        /// <summary>
        /// Sets the multi playback control.
        /// </summary>
        /// <returns>The multi playback control.</returns>
        /// <param name="objectid">Objectid.</param>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="parentid1">Parentid1.</param>
        /// <param name="parentid2">Parentid2.</param>
        /// <param name="sourcename">Sourcename.</param>
        public static string SetMultiPlaybackControl(string objectid, String device_udn, int playindex, String parentid1, String parentid2, string sourcename = "")
        {
            if (string.IsNullOrEmpty(sourcename))
            {
                sourcename = WirelessAudio.Helpers.DmsHelper.DMSDeviceName();
            }
            return string.Format("{0}" + "<name>SetMultiPlaybackControl</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"playbackcontol\" val=\"play\"/>" + "<p type=\"str\" name=\"playertype\" val=\"mypc\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + sourcename + "]]></p>" + "<p type=\"str\" name=\"parentid1\" val=\"{4}\"/>" + "<p type=\"str\" name=\"parentid2\" val=\"{5}\"/>" + "<p type=\"dec\" name=\"playindex\" val=\"{2}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"0\"/>" + "<p type=\"str\" name=\"objectid\" val=\"{3}\"/>", UIC, device_udn, playindex, objectid, parentid1, parentid2);
        }

        /// <summary>
        /// Sets the share playback control.
        /// </summary>
        /// <returns>The share playback control.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="objectid">Objectid.</param>
        public static string SetSharePlaybackControl(string device_udn, string objectid)
        {
            return SetSharePlaybackControl("myphone", device_udn, objectid);
        }

        /// <summary>
        /// Sets the share playback control.
        /// </summary>
        /// <returns>The share playback control.</returns>
        /// <param name="device_udn">Device_udn.</param>
        /// <param name="objectid">Objectid.</param>
        /// <param name="dmsName">Dms name.</param>
        public static string SetSharePlaybackControl(string playertype, string device_udn, string objectid, String dmsName = "")
        {
            if (string.IsNullOrEmpty(dmsName))
            {
                dmsName = WirelessAudio.Helpers.DmsHelper.DMSDeviceName();
            }
            return string.Format("{0}" + "<name>SetSharePlaybackControl</name>" + "<p type=\"str\" name=\"playbackcontrol\" val=\"play\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + dmsName + "]]></p>" + "<p type=\"str\" name=\"playertype\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"0\"/>" + "<p type=\"str\" name=\"device_udn\" val=\"{2}\"/>" + "<p type=\"str\" name=\"objectid\" val=\"{3}\"/>", UIC, playertype, device_udn, objectid);
        }

        /// <summary>
        /// Sets the playlist playback control.
        /// </summary>
        /// <returns>The playlist playback control.</returns>
        /// <param name="playbackcontrol">Playbackcontrol.</param>
        /// <param name="playertype">Playertype.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="playtime">Playtime.</param>
        /// <param name="totalobjectcount">Totalobjectcount.</param>
        /// <param name="deviceUdn">Device udn.</param>
        /// <param name="songObjects">Song objects.</param>
        /// <param name="sourcename">Sourcename.</param>
        public static string SetPlaylistPlaybackControl(string playbackcontrol, string playertype, int playindex, int playtime, int totalobjectcount, string deviceUdn, List<object> songObjects, string sourcename)
        {
            //get post playlist string
            string requestBody = string.Format("{0}" + "<name>SetPlaylistPlaybackControl</name>" + "<p type=\"str\" name=\"playbackcontrol\" val=\"{1}\"/>" + "<p type=\"str\" name=\"playertype\" val=\"{2}\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + sourcename + "]]></p>" + "<p type=\"dec\" name=\"playindex\" val=\"{3}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"totalobjectcount\" val=\"{5}\"/>", UIC, playbackcontrol, playertype, playindex, playtime, totalobjectcount);

            foreach (dynamic obj in songObjects)
            {
                requestBody += "<p type=\"str\" name=\"device_udn\" val=\"" + deviceUdn + "\"/>" +
                    "<p type=\"str\" name=\"objectid\" val=\"" + obj.ObjectID + "\"/>" +
                    "<p type=\"cdata\" name=\"songtitle\" val=\"empty\">" + "<![CDATA[" + obj.Title + "]]></p>" +
                    "<p type=\"cdata\" name=\"thumbnail\" val=\"empty\">" + "<![CDATA[" + obj.Thumbnail + "]]></p>" +
                    "<p type=\"cdata\" name=\"artist\" val=\"empty\">" + "<![CDATA[" + obj.Artist + "]]></p>";
            }

            return requestBody;
        }

        /// <summary>
        /// Sets the new playlist playback control.
        /// </summary>
        /// <returns>The new playlist playback control.</returns>
        /// <param name="playbackcontrol">Playbackcontrol.</param>
        /// <param name="playertype">Playertype.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="playtime">Playtime.</param>
        /// <param name="totalobjectcount">Totalobjectcount.</param>
        /// <param name="deviceUdn">Device udn.</param>
        /// <param name="songObjects">Song objects.</param>
        /// <param name="sourcename">Sourcename.</param>
        public static string SetNewPlaylistPlaybackControl(string playbackcontrol, string playertype, int playindex, int playtime, int totalobjectcount, string deviceUdn, ref List<object> songObjects, string sourcename)
        {
            //get post playlist string
            string requestBody = string.Format("{0}" + "<name>SetNewPlaylistPlaybackControl</name>" + "<p type=\"dec\" name=\"selcount\" val=\"{5}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"{4}\"/>" + "<p type=\"str\" name=\"type\" val=\"last\"/>", UIC, playbackcontrol, playertype, playindex, playtime, totalobjectcount);

            foreach (dynamic obj in songObjects.Skip(playindex))
            {
                requestBody += "<p type=\"str\" name=\"device_udn\" val=\"" + deviceUdn + "\"/>" +
                    "<p type=\"str\" name=\"objectid\" val=\"" + obj.ObjectID + "\"/>" +
                    "<p type=\"cdata\" name=\"songtitle\" val=\"empty\">" + "<![CDATA[" + obj.Title + "]]></p>" +
                    "<p type=\"cdata\" name=\"thumbnail\" val=\"empty\">" + "<![CDATA[" + obj.Thumbnail + "]]></p>" +
                    "<p type=\"cdata\" name=\"artist\" val=\"empty\">" + "<![CDATA[" + obj.Artist + "]]></p>";
                songObjects.Remove(obj);
                break;
            }

            return requestBody;
        }

        /// <summary>
        /// Removes the song from multi queue.
        /// </summary>
        /// <returns>The song from multi queue.</returns>
        /// <param name="QueueListCount">Queue list count.</param>
        /// <param name="DeleteCount">Delete count.</param>
        /// <param name="Indexarr">Indexarr.</param>
        public static string RemoveSongFromMultiQueue(int QueueListCount, int DeleteCount, List<int> Indexarr)
        {

            string requestBody = string.Format("{0}" + "<name>DelSongsFromMultiQueue</name>" + "<p type=\"dec\" name=\"seqcount\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"count\" val=\"{2}\"/>", UIC, QueueListCount, DeleteCount);

            foreach (var Deleteindex in Indexarr)
            {
                requestBody += "<p type=\"dec\" name=\"index\" val=\"" + Deleteindex + "\"/>";
            }

            return requestBody;
        }

        /// <summary>
        /// Sets the playlist playback control.
        /// </summary>
        /// <returns>The playlist playback control.</returns>
        /// <param name="playbackcontrol">Playbackcontrol.</param>
        /// <param name="playertype">Playertype.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="playtime">Playtime.</param>
        /// <param name="totalobjectcount">Totalobjectcount.</param>
        /// <param name="deviceUdn">Device udn.</param>
        /// <param name="objectId">ObjectId.</param>
        /// <param name="sourcename">Sourcename.</param>
        /// <param name="songtitle">Songtitle.</param>
        /// <param name="thumbnail">Thumbnail.</param>
        /// <param name="artist">Artist.</param>
        public static string SetPlaylistPlaybackControl(string playbackcontrol, string playertype, int playindex, int playtime, int totalobjectcount, string deviceUdn, string objectId, string sourcename, string songtitle, string thumbnail, string artist)
        {
            //get post playlist string
            string requestBody = string.Format("{0}" + "<name>SetPlaylistPlaybackControl</name>" + "<p type=\"str\" name=\"playbackcontrol\" val=\"{1}\"/>" + "<p type=\"str\" name=\"playertype\" val=\"{2}\"/>" + "<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[" + sourcename + "]]></p>" + "<p type=\"dec\" name=\"playindex\" val=\"{3}\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"{4}\"/>" + "<p type=\"dec\" name=\"totalobjectcount\" val=\"{5}\"/>", UIC, playbackcontrol, playertype, playindex, playtime, totalobjectcount);
            requestBody += "<p type=\"str\" name=\"device_udn\" val=\"" + deviceUdn + "\"/>" + "<p type=\"str\" name=\"objectid\" val=\"" + objectId + "\"/>" + "<p type=\"cdata\" name=\"songtitle\" val=\"empty\"><![CDATA[" + songtitle + "]]></p>" + "<p type=\"cdata\" name=\"thumbnail\" val=\"empty\"><![CDATA[" + thumbnail + "]]></p>" + "<p type=\"cdata\" name=\"artist\" val=\"empty\"><![CDATA[" + artist + "]]></p>";
            return requestBody;

        }
        /// <summary>
        /// Sets the move songs in multi Q.
        /// </summary>
        /// <returns>The move songs in multi Q.</returns>
        /// <param name="startIndex">index</param>
        /// <param name="desIndex">desIndex</param>
        /// <param name="seqCount">seqCount</param>
        public static string SetMoveSongsInMultiQ(int startIndex, int desIndex, int seqCount)
        {
            string requestBody = string.Format("{0}" + "<name>MoveSongFromMultiQueue</name>" + "<p type=\"dec\" name=\"seqcount\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"srcindex\" val=\"{2}\"/>" + "<p type=\"dec\" name=\"desindex\" val=\"{3}\"/>", UIC, seqCount, startIndex, desIndex);
            return requestBody;
        }

        /// <summary>
        /// Sets the new playlist playback control.
        /// </summary>
        /// <returns>The new playlist playback control.</returns>
        /// <param name="playbackcontrol">Playbackcontrol.</param>
        /// <param name="playertype">Playertype.</param>
        /// <param name="playindex">Playindex.</param>
        /// <param name="playtime">Playtime.</param>
        /// <param name="totalobjectcount">Totalobjectcount.</param>
        /// <param name="deviceUdn">Device udn.</param>
        /// <param name="objectId">Object identifier.</param>
        /// <param name="sourcename">Sourcename.</param>
        /// <param name="songtitle">Songtitle.</param>
        /// <param name="thumbnail">Thumbnail.</param>
        /// <param name="artist">Artist.</param>
        public static string SetNewPlaylistPlaybackControl(string playbackcontrol, string playertype, int playindex, int playtime, int totalobjectcount, string deviceUdn, string objectId, string sourcename, string songtitle, string thumbnail, string artist)
        {
            string requestBody = string.Format("{0}" + "<name>SetNewPlaylistPlaybackControl</name>" + "<p type=\"dec\" name=\"selcount\" val=\"1\"/>" + "<p type=\"dec\" name=\"playtime\" val=\"0\"/>" + "<p type=\"str\" name=\"type\" val=\"new\"/>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"str\" name=\"objectid\" val=\"{2}\"/>", UIC, deviceUdn, objectId);
            requestBody += "<p type=\"cdata\" name=\"songtitle\" val=\"empty\"><![CDATA[" + songtitle + "]]></p>" + "<p type=\"cdata\" name=\"thumbnail\" val=\"empty\"><![CDATA[" + thumbnail + "]]></p>" + "<p type=\"cdata\" name=\"artist\" val=\"empty\"><![CDATA[" + artist + "]]></p>";
            return requestBody;

        }


        /// <summary>
        /// Sets the queuelist.
        /// </summary>
        /// <returns>The queuelist.</returns>
        /// <param name="deviceUdn">Device udn.</param>
        /// <param name="songObjects">Song objects.</param>
        public static string SetQueuelist(string deviceUdn, List<object> songObjects)
        {
            //get post playlist string

            var count = songObjects.Count;
            var totalCount = songObjects.Count;

            var requestBody = string.Empty;
            foreach (dynamic obj in songObjects)
            {
                requestBody += "<p type=\"str\" name=\"objectid\" val=\"" + obj.ObjectID + "\"/>" +
                    "<p type=\"cdata\" name=\"songtitle\" val=\"empty\">" + "<![CDATA[" + obj.Title + "]]></p>" +
                    "<p type=\"cdata\" name=\"thumbnail\" val=\"empty\">" + "<![CDATA[" + obj.Thumbnail + "]]></p>" +
                    "<p type=\"cdata\" name=\"artist\" val=\"empty\">" + "<![CDATA[" + obj.Artist + "]]></p>";
            }

            var result = string.Format("{0}" + "<name>AddSongsToMultiQueue</name>" + "<p type=\"dec\" name=\"count\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"totalcount\" val=\"{2}\"/>" + "<p type=\"str\" name=\"position\" val=\"last\"/>" + "<p type=\"str\" name=\"device_udn\" val=\"{3}\"/>", UIC, count, totalCount, deviceUdn);

            return result + requestBody;

        }

        /// <summary>
        /// Scrolls the play.
        /// </summary>
        /// <returns>The play.</returns>
        /// <param name="playindex">Playindex.</param>
        /// <param name="deviceUdn">Device udn.</param>
        public static string ScrollPlay(int playindex, string deviceUdn)
        {
            var result = string.Format("{0}" + "<name>ScrollPlay</name>" + "<p type=\"str\" name=\"device_udn\" val=\"{1}\"/>" + "<p type=\"dec\" name=\"playIndex\" val=\"{2}\"/>", UIC, deviceUdn, playindex);
            return result;
        }
    }
}
