/*
 * Builds command strings for a speaker control protocol; nothing is sent or parsed here. Nearly
 * every method returns the "UIC?cmd=" prefix, then a <name> element naming the command, then zero
 * or more <p> elements whose type is str, dec or cdata. Some commands put a <pwron>on</pwron>
 * element before the name. The methods share no state apart from the constant prefix, so they can
 * be called in any order. A few of them read the clock or DmsHelper when called, and SetAlarmInfo
 * can change the model it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    /// <summary>
    /// All members are static, and each builder only concatenates strings. Values go into val
    /// attributes without escaping, except where a method calls SecurityElement.Escape or puts the
    /// value in a CDATA section, so callers must pass text that fits an XML attribute.
    /// </summary>
    public class RequestsFactoryUic
    {
        /// <summary>
        /// This prefix starts every request except GetStationData, which writes its own "CPM?cmd="
        /// prefix. The XML fragment after "cmd=" has no single root element.
        /// </summary>
        private static readonly string UIC = "UIC?cmd=";
        #region Speaker Basic Information API
        /// <summary>
        /// This and the other parameterless getters send only the command name, for example
        /// "UIC?cmd=&lt;name&gt;GetMainInfo&lt;/name&gt;".
        /// </summary>
        public static string GetMainInfo()
        {
            return $"{UIC}<name>GetMainInfo</name>";
        }

        public static string GetFeature()
        {
            return $"{UIC}<name>GetFeature</name>";
        }

        public static string GetSpkName()
        {
            return $"{UIC}<name>GetSpkName</name>";
        }

        /// <summary>
        /// The name goes in the CDATA body, not in the val attribute, which always holds the
        /// literal text empty for cdata parameters. This lets characters such as &lt; or &amp; in
        /// the speaker name reach the device unescaped.
        /// </summary>
        public static string SetSpkName(string name)
        {
            return $"{UIC}<name>SetSpkName</name><p type=\"cdata\" name=\"spkname\" val=\"empty\">" +
                $"<![CDATA[{name}]]></p>";
        }

        public static string GetGroupName()
        {
            return $"{UIC}<name>GetGroupName</name>";
        }

        /// <summary>
        /// This uses the same CDATA layout as SetSpkName, under the parameter name groupname.
        /// </summary>
        public static string SetGroupName(string name)
        {
            return $"{UIC}<name>SetGroupName</name><p type=\"cdata\" name=\"groupname\" val=\"empty\">" +
                $"<![CDATA[{name}]]></p>";
        }

        public static string GetFunc()
        {
            return $"{UIC}<name>GetFunc</name>";
        }

        public static string GetApList()
        {
            return $"{UIC}<name>GetApList</name>";
        }

        public static string GetApInfo()
        {
            return $"{UIC}<name>GetApInfo</name>";
        }

        public static string GetAlarmSoundList()
        {
            return $"{UIC}<name>GetAlarmSoundList</name>";
        }

        /// <summary>
        /// SecurityElement.Escape turns &lt;, &gt;, &amp;, " and ' into XML entities so the
        /// password can sit inside a double-quoted attribute. For example, a"b becomes
        /// a&amp;quot;b. The access point index is inserted as given, as a dec parameter.
        /// </summary>
        public static string SetSecuredAp(string apIndex, string password)
        {
            return $"{UIC}<name>SetAp</name><p type=\"dec\" name=\"apindex\" val=\"{apIndex}\"/>" +
                $"<p type=\"str\" name=\"password\" val=\"{SecurityElement.Escape(password)}\"/>";
        }

        /// <summary>
        /// This sends the same SetAp command as SetSecuredAp but leaves out the password parameter
        /// entirely, rather than sending it empty.
        /// </summary>
        public static string SetAp(string apIndex)
        {
            return $"{UIC}<name>SetAp</name><p type=\"dec\" name=\"apindex\" val=\"{apIndex}\"/>";
        }

        /// <summary>
        /// The SSID goes in CDATA, the password is entity-escaped, and the security value is
        /// inserted raw, so it must not contain quotes or angle brackets.
        /// </summary>
        public static string SetApManual(string apssid, string password, string security)
        {
            return $"{UIC}<name>SetApManual</name>" +
                $"<p type=\"cdata\" name=\"ssid\" val=\"empty\"><![CDATA[{apssid}]]></p>" +
                $"<p type=\"str\" name=\"password\" val=\"{SecurityElement.Escape(password)}\"/>" +
                $"<p type=\"str\" name=\"security\" val=\"{security}\"/>";
        }
        #endregion

        #region Queuelist API
        /// <summary>
        /// The window is fixed at start index 0 with 360 entries. Entries beyond that count are not
        /// asked for by this request.
        /// </summary>
        public static string GetCurrentQueuelist()
        {
            return $"{UIC}<name>GetCurrentQueuelist</name><p type=\"dec\" name=\"liststartindex\" val=\"0\"/>" +
                $"<p type=\"dec\" name=\"listcount\" val=\"360\"/>";
        }

        /// <summary>
        /// The window always starts at 0, and the caller decides how many entries to request.
        /// </summary>
        public static string GetCurrentMultiQueuelist(int totalCount)
        {
            return $"{UIC}<name>GetCurrentMultiQueuelist</name><p type=\"dec\" name=\"liststartindex\" val=\"0\"/>" +
                $"<p type=\"dec\" name=\"listcount\" val=\"{totalCount}\"/>";
        }
        #endregion

        #region Basic Playback Control API
        public static string SetIpInfo()
        {
            return $"{UIC}<name>SetIpInfo</name><p type=\"str\" name=\"uuid\" val=\"{DmsHelper.GetMyPcDmsUuid1()}\"/>" +
                $"<p type=\"str\" name=\"ip\" val=\"{DmsHelper.GetDeviceIP()}:49200\"/>";
        }

        public static string GetVolume()
        {
            return $"{UIC}<name>GetVolume</name>";
        }

        public static string GetPlayStatus()
        {
            return $"{UIC}<name>GetPlayStatus</name>";
        }

        public static string GetMusicInfo()
        {
            return $"{UIC}<name>GetMusicInfo</name>";
        }

        /// <summary>
        /// The &lt;pwron&gt;on&lt;/pwron&gt; element comes before &lt;name&gt; here. The other
        /// builders that emit it keep the same order.
        /// </summary>
        public static string SetPlaybackControl(string playbackcontrol)
        {
            return $"{UIC}<pwron>on</pwron><name>SetPlaybackControl</name>" +
                $"<p type=\"str\" name=\"playbackcontrol\" val=\"{playbackcontrol}\"/>";
        }

        /// <summary>
        /// The double is formatted by default interpolation, which uses the current culture. A
        /// whole value such as 15.0 renders as "15", while a fraction shows the culture's decimal
        /// separator.
        /// </summary>
        public static string SetVolume(double volume)
        {
            return $"{UIC}<name>SetVolume</name><p type=\"dec\" name=\"volume\" val=\"{volume}\"/>";
        }

        /// <summary>
        /// The mute value is sent as a raw str parameter, after the &lt;pwron&gt;on&lt;/pwron&gt;
        /// element.
        /// </summary>
        public static string SetMute(string mute)
        {
            return $"{UIC}<pwron>on</pwron><name>SetMute</name><p type=\"str\" name=\"mute\" val=\"{mute}\"/>";
        }

        public static string GetMute()
        {
            return $"{UIC}<name>GetMute</name>";
        }

        /// <summary>
        /// The repeat mode string is inserted unchanged, so its spelling must match what the device
        /// accepts.
        /// </summary>
        public static string SetRepeatMode(string repeatmode)
        {
            return $"{UIC}<name>SetRepeatMode</name><p type=\"str\" name=\"repeatmode\" val=\"{repeatmode}\"/>";
        }

        public static string GetRepeatMode()
        {
            return $"{UIC}<name>GetRepeatMode</name>";
        }

        public static string SetShuffleMode(string shufflemode)
        {
            return $"{UIC}<name>SetShuffleMode</name><p type=\"str\" name=\"shufflemode\" val=\"{shufflemode}\"/>";
        }

        public static string GetShuffleMode()
        {
            return $"{UIC}<name>GetShuffleMode</name>";
        }

        public static string SetTrickMode(string trickmode)
        {
            // This is one of the playback builders that puts <pwron>on</pwron> before the command
            // name.
            return $"{UIC}<pwron>on</pwron><name>SetTrickMode</name><p type=\"str\" name=\"trickmode\" val=\"{trickmode}\"/>";
        }

        /// <summary>
        /// playtime is an int, so only whole units can be requested. A value of 90 renders as
        /// val="90".
        /// </summary>
        public static string SetSearchTime(int playtime)
        {
            return $"{UIC}<pwron>on</pwron><name>SetSearchTime</name><p type=\"dec\" name=\"playtime\" val=\"{playtime}\"/>";
        }

        public static string GetCurrentPlayTime()
        {
            return $"{UIC}<name>GetCurrentPlayTime</name>";
        }

        /// <summary>
        /// The caller chooses the list window. For example, startIndex 20 and count 10 ask for
        /// entries 20 to 29.
        /// </summary>
        public static string GetCurrentPlaylist(int startIndex, int count)
        {
            return $"{UIC}<name>GetCurrentPlaylist</name>" +
                $"<p type=\"dec\" name=\"liststartindex\" val=\"{startIndex}\"/>" +
                $"<p type=\"dec\" name=\"listcount\" val=\"{count}\"/>";
        }

        /// <summary>
        /// The parameters are written in a fixed order: device_udn, playbackcontrol, playertype,
        /// sourcename, parentid, playindex, playtime, objectid. Only sourcename goes in CDATA; the
        /// other strings are placed raw in val attributes.
        /// </summary>
        public static string SetFolderPlaybackByArtistControl(string device_udn, string playbackcontrol, string playertype, string parentid,
            int playindex, int playtime, string objectid, string sourcename)
        {
            return $"{UIC}<name>SetFolderPlaybackByArtistControl</name>" +
                   $"<p type=\"str\" name=\"device_udn\" val=\"{device_udn}\"/>" +
                   $"<p type=\"str\" name=\"playbackcontrol\" val=\"{playbackcontrol}\"/>" +
                   $"<p type=\"str\" name=\"playertype\" val=\"{playertype}\"/>" +
                   $"<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[{sourcename}]]></p>" +
                   $"<p type=\"str\" name=\"parentid\" val=\"{parentid}\"/>" +
                   $"<p type=\"dec\" name=\"playindex\" val=\"{playindex}\"/>" +
                   $"<p type=\"dec\" name=\"playtime\" val=\"{playtime}\"/>" +
                   $"<p type=\"str\" name=\"objectid\" val=\"{objectid}\"/>";
        }

        public static string SetContinueListen()
        {
            return $"{UIC}<name>SetContinueListen</name>";
        }

        public static string SetMultiPlaybackControl(string device_udn, string playbackcontrol, string playertype,
            string parentid1, string parentid2, int playindex, int playtime, string objectid, string sourcename)
        {
            // This has the same layout as SetFolderPlaybackByArtistControl, but with two parent
            // ids in place of one and with the <pwron>on</pwron> prefix.
            return $"{UIC}<pwron>on</pwron><name>SetMultiPlaybackControl</name>" +
                   $"<p type=\"str\" name=\"device_udn\" val=\"{device_udn}\"/>" +
                   $"<p type=\"str\" name=\"playbackcontrol\" val=\"{playbackcontrol}\"/>" +
                   $"<p type=\"str\" name=\"playertype\" val=\"{playertype}\"/>" +
                   $"<p type=\"cdata\" name=\"sourcename\" val=\"empty\"><![CDATA[{sourcename}]]></p>" +
                   $"<p type=\"str\" name=\"parentid1\" val=\"{parentid1}\"/>" +
                   $"<p type=\"str\" name=\"parentid2\" val=\"{parentid2}\"/>" +
                   $"<p type=\"dec\" name=\"playindex\" val=\"{playindex}\"/>" +
                   $"<p type=\"dec\" name=\"playtime\" val=\"{playtime}\"/>" +
                   $"<p type=\"str\" name=\"objectid\" val=\"{objectid}\"/>";
        }
        #endregion

        #region Group Set-Up and Party Mode API
        public static string GetConnectionInfo(string function)
        {
            return $"{UIC}<name>GetConnectionInfo</name><p type=\"str\" name=\"function\" val=\"{function}\"/>";
        }

        public static string SetFunc(string function)
        {
            return $"{UIC}<name>SetFunc</name><p type=\"str\" name=\"function\" val=\"{function}\"/>";
        }

        /// <summary>
        /// The act value is caller-supplied. The parameterless overload further down fixes it to
        /// select.
        /// </summary>
        public static string SpkInGroup(string act)
        {
            return $"{UIC}<name>SpkInGroup</name><p type=\"str\" name=\"act\" val=\"{act}\"/>";
        }

        /// <summary>
        /// Here the group name goes raw into a val attribute, unlike the multispeaker builders,
        /// which wrap their group names in CDATA.
        /// </summary>
        public static string SetGroup(string name, int index, string type, int spknum)
        {
            return $"{UIC}<name>SetGroup</name><p type=\"str\" name=\"name\" val=\"{name}\"/>" +
                $"<p type=\"dec\" name=\"index\" val=\"{index}\"/><p type=\"str\" name=\"type\" val=\"{type}\"/>" +
                $"<p type=\"dec\" name=\"spknum\" val=\"{spknum}\"/>";
        }

        public static string SetUngroup()
        {
            return $"{UIC}<name>SetUngroup</name>";
        }

        public static string SetPartyMode(string party)
        {
            return $"{UIC}<name>SetPartyMode</name><p type=\"str\" name=\"party\" val=\"{party}\"/>";
        }
        #endregion

        #region 7-Band Equalizer and DRC API
        public static string GetEQMode()
        {
            return $"{UIC}<name>GetEQMode</name>";
        }

        public static string Get7BandEQList()
        {
            return $"{UIC}<name>Get7BandEQList</name>";
        }

        public static string GetCurrentEQMode()
        {
            return $"{UIC}<name>GetCurrentEQMode</name>";
        }

        /// <summary>
        /// presetname is inserted raw as a str attribute, so quotes or angle brackets in a custom
        /// preset name are not escaped.
        /// </summary>
        public static string AddCustomEQMode(int presetindex, string presetname)
        {
            return $"{UIC}<name>AddCustomEQMode</name>" +
                $"<p type=\"dec\" name=\"presetindex\" val=\"{presetindex}\"/>" +
                $"<p type=\"str\" name=\"presetname\" val=\"{presetname}\"/>";
        }

        public static string Set7bandEQMode(int presetindex)
        {
            return $"{UIC}<name>Set7bandEQMode</name><p type=\"dec\" name=\"presetindex\" val=\"{presetindex}\"/>";
        }

        public static string DelCustomEQMode(int presetindex)
        {
            return $"{UIC}<name>DelCustomEQMode</name><p type=\"dec\" name=\"presetindex\" val=\"{presetindex}\"/>";
        }

        /// <summary>
        /// presetindex comes first, then the seven band values as eqvalue1 to eqvalue7, in argument
        /// order. No range checks are applied.
        /// </summary>
        public static string Set7bandEQValue(int presetindex, int eqvalue1, int eqvalue2, int eqvalue3,
            int eqvalue4, int eqvalue5, int eqvalue6, int eqvalue7)
        {
            return $"{UIC}<name>Set7bandEQValue</name>" +
                $"<p type=\"dec\" name=\"presetindex\" val=\"{presetindex}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue1\" val=\"{eqvalue1}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue2\" val=\"{eqvalue2}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue3\" val=\"{eqvalue3}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue4\" val=\"{eqvalue4}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue5\" val=\"{eqvalue5}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue6\" val=\"{eqvalue6}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue7\" val=\"{eqvalue7}\"/>";
        }

        public static string Reset7bandEQValue(int presetindex, int eqvalue1, int eqvalue2, int eqvalue3,
            int eqvalue4, int eqvalue5, int eqvalue6, int eqvalue7)
        {
            // The layout is the same as Set7bandEQValue; only the command name differs.
            return $"{UIC}<name>Reset7bandEQValue</name>" +
                $"<p type=\"dec\" name=\"presetindex\" val=\"{presetindex}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue1\" val=\"{eqvalue1}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue2\" val=\"{eqvalue2}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue3\" val=\"{eqvalue3}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue4\" val=\"{eqvalue4}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue5\" val=\"{eqvalue5}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue6\" val=\"{eqvalue6}\"/>" +
                $"<p type=\"dec\" name=\"eqvalue7\" val=\"{eqvalue7}\"/>";
        }

        public static string SetEQDrc(string eqdrc, bool isReset = false)
        {
            // The optional flag becomes a dec parameter: false, the default, sends reset val="0"
            // and true sends val="1". The bass, treble and balance builders below use the same
            // mapping.
            var resetValue = isReset ? "1" : "0";
            return $"{UIC}<name>SetEQDrc</name><p type=\"str\" name=\"eqdrc\" val=\"{eqdrc}\"/><p type=\"dec\" name=\"reset\" val=\"{resetValue}\"/>";
        }

        public static string SetEQBass(int eqbass, bool isReset = false)
        {
            var resetValue = isReset ? "1" : "0";
            // eqbass is an int and is sent as a dec parameter followed by the reset flag. For
            // example, SetEQBass(3, true) yields eqbass val="3" and reset val="1".
            return $"{UIC}<name>SetEQBass</name><p type=\"dec\" name=\"eqbass\" val=\"{eqbass}\"/><p type=\"dec\" name=\"reset\" val=\"{resetValue}\"/>";
        }

        public static string SetEQTreble(int eqtreble, bool isReset = false)
        {
            var resetValue = isReset ? "1" : "0";
            return $"{UIC}<name>SetEQTreble</name><p type=\"dec\" name=\"eqtreble\" val=\"{eqtreble}\"/><p type=\"dec\" name=\"reset\" val=\"{resetValue}\"/>";
        }

        public static string SetEQBalance(int eqbalance, bool isReset = false)
        {
            var resetValue = isReset ? "1" : "0";
            return $"{UIC}<name>SetEQBalance</name><p type=\"dec\" name=\"eqbalance\" val=\"{eqbalance}\"/><p type=\"dec\" name=\"reset\" val=\"{resetValue}\"/>";
        }

        public static string SetStereo(string stereo, string channel, string selectspeaker)
        {
            // The three strings are inserted raw in the order stereo, channel, selectspeaker.
            return $"{UIC}<name>SetStereo</name><p type=\"str\" name=\"stereo\" val=\"{stereo}\"/>" +
                $"<p type=\"str\" name=\"channel\" val=\"{channel}\"/>" +
                $"<p type=\"str\" name=\"selectspeaker\" val=\"{selectspeaker}\"/>";
        }

        public static string GetStereo()
        {
            return $"{UIC}<name>GetStereo</name>";
        }
        #endregion

        #region Extra Controls API
        public static string SetRelativeVolume(int percentage, string updown)
        {
            // percentage is numeric and updown is free text. Both are passed through without
            // validation.
            return $"{UIC}<name>SetRelativeVolume</name>" +
                $"<p type=\"dec\" name=\"percentage\" val=\"{percentage}\"/>" +
                $"<p type=\"str\" name=\"updown\" val=\"{updown}\"/>";
        }

        public static string EditSpkName()
        {
            return $"{UIC}<name>EditSpkName</name>";
        }

        public static string SelectSpk()
        {
            return $"{UIC}<name>SelectSpk</name>";
        }

        public static string SetSleepTimer(string option, int sleeptime)
        {
            // The option string and the sleep time are sent as given. A zero sleep time is not
            // treated specially here.
            return $"{UIC}<name>SetSleepTimer</name><p type=\"str\" name=\"option\" val=\"{option}\"/>" +
                $"<p type=\"dec\" name=\"sleeptime\" val=\"{sleeptime}\"/>";
        }

        public static string GetSleepTimer()
        {
            return $"{UIC}<name>GetSleepTimer</name>";
        }

        public static string SetSpeakerTime(int year, int month, int day,
            int hour, int min, int sec)
        {
            // The six components are sent without validation or zero padding. For example, month 3
            // renders as val="3", not "03".
            string gsetValue = $"{UIC}<name>SetSpeakerTime</name>" +
                   $"<p type=\"dec\" name=\"year\" val=\"{year}\"/>" +
                   $"<p type=\"dec\" name=\"month\" val=\"{month}\"/>" +
                   $"<p type=\"dec\" name=\"day\" val=\"{day}\"/>" +
                   $"<p type=\"dec\" name=\"hour\" val=\"{hour}\"/>" +
                   $"<p type=\"dec\" name=\"min\" val=\"{min}\"/>" +
                   $"<p type=\"dec\" name=\"sec\" val=\"{sec}\"/>";
            return gsetValue;
        }

        public static string SetSpeakerTime()
        {
            // The clock is read once into dt so that all six fields come from one instant. Reading
            // DateTime.Now separately for each field could mix values from either side of a minute
            // or day boundary. The time is local, not UTC.
            DateTime dt = DateTime.Now;
            string gsetValue = $"{UIC}<name>SetSpeakerTime</name>";
            gsetValue += $"<p type=\"dec\" name=\"year\" val=\"{dt.Year}\"/>" +
                $"<p type=\"dec\" name=\"month\" val=\"{dt.Month}\"/>" +
                $"<p type=\"dec\" name=\"day\" val=\"{dt.Day}\"/>" +
                $"<p type=\"dec\" name=\"hour\" val=\"{dt.Hour}\"/>" +
                $"<p type=\"dec\" name=\"min\" val=\"{dt.Minute}\"/>" +
                $"<p type=\"dec\" name=\"sec\" val=\"{dt.Second}\"/>";
            return gsetValue;
        }

        public static string GetAlarmInfo()
        {
            return $"{UIC}<name>GetAlarmInfo</name>";
        }

        public static string SetAlarmOnOff(int index, bool isAlarmOn)
        {
            // Switch member names are turned into strings with ToString, so the device receives
            // the text on or off.
            var enable = isAlarmOn ? Switch.on.ToString() : Switch.off.ToString();
            return $"{UIC}<name>SetAlarmOnOff</name>" +
                $"<p type=\"dec\" name=\"index\" val=\"{index}\"/>" +
                $"<p type=\"str\" name=\"alarm\" val=\"{enable}\"/>";
        }

        /// <summary>
        /// This method edits the caller's model: a Title of exactly "Station" is replaced with
        /// "Active Morning" before being sent. Title must not be null, because Equals is called on
        /// it. Title, description, thumbnail and station URL go in CDATA, and the sound fields are
        /// fixed at soundenable off, sound -1 and duration 0.
        /// </summary>
        public static string SetAlarmInfo(AlarmModel alarm)
        {
            if (alarm.Title.Equals("Station"))
                alarm.Title = "Active Morning";
            return $"{UIC}<name>SetAlarmInfo</name>" +
                $"<p type=\"dec\" name=\"index\" val=\"{alarm.Id}\"/>" +
                $"<p type=\"dec\" name=\"hour\" val=\"{alarm.Hour}\"/>" +
                $"<p type=\"dec\" name=\"min\" val=\"{alarm.Min}\"/>" +
                $"<p type=\"str\" name=\"week\" val=\"{alarm.Week}\"/>" +
                $"<p type=\"dec\" name=\"volume\" val=\"{alarm.Volume}\"/>" +
                $"<p type=\"cdata\" name=\"title\" val=\"empty\"><![CDATA[{alarm.Title}]]></p>" +
                $"<p type=\"cdata\" name=\"description\" val=\"empty\"><![CDATA[{alarm.Description}]]></p>" +
                $"<p type=\"cdata\" name=\"thumbnail\" val=\"empty\"><![CDATA[{alarm.Thumbnail}]]></p>" +
                $"<p type=\"cdata\" name=\"stationurl\" val=\"empty\"><![CDATA[{alarm.StationUrl}]]></p>" +
                $"<p type=\"str\" name=\"soundenable\" val=\"off\"/>" +
                $"<p type=\"dec\" name=\"sound\" val=\"-1\"/>" +
                $"<p type=\"dec\" name=\"duration\" val=\"0\"/>;        ";
        }

        public static string SetAlarmInfoSound(AlarmModel alarm)
        {
            // This sends the same SetAlarmInfo command but with an empty title, and it leaves
            // alarm.Title unchanged. The sound fields are fixed at soundenable on, sound 1 and
            // duration 10.000000.
            return $"{UIC}<name>SetAlarmInfo</name>" +
                $"<p type=\"dec\" name=\"index\" val=\"{alarm.Id}\"/>" +
                $"<p type=\"dec\" name=\"hour\" val=\"{alarm.Hour}\"/>" +
                $"<p type=\"dec\" name=\"min\" val=\"{alarm.Min}\"/>" +
                $"<p type=\"str\" name=\"week\" val=\"{alarm.Week}\"/>" +
                $"<p type=\"dec\" name=\"volume\" val=\"{alarm.Volume}\"/>" +
                $"<p type=\"cdata\" name=\"title\" val=\"empty\"><![CDATA[{string.Empty}]]></p>" +
                $"<p type=\"cdata\" name=\"description\" val=\"empty\"><![CDATA[{alarm.Description}]]></p>" +
                $"<p type=\"cdata\" name=\"thumbnail\" val=\"empty\"><![CDATA[{alarm.Thumbnail}]]></p>" +
                $"<p type=\"cdata\" name=\"stationurl\" val=\"empty\"><![CDATA[{alarm.StationUrl}]]></p>" +
                $"<p type=\"str\" name=\"soundenable\" val=\"on\"/>" +
                $"<p type=\"dec\" name=\"sound\" val=\"1\"/>" +
                $"<p type=\"dec\" name=\"duration\" val=\"10.000000\"/>;        ";
        }

        public static string GetStationData(int index)
        {
            // This is the only builder that uses the CPM prefix instead of UIC, with the given
            // index as selectitemid.
            return $"CPM?cmd=<name>GetStationData</name><p type=\"dec\" name=\"selectitemid\" val=\"{index}\"/>";
        }

        public static string DelAlarm(int index)
        {
            // totaldelnum is always 1. It is followed by three index parameters: the caller's
            // index and two entries of -1. For example, DelAlarm(2) sends the indexes 2, -1, -1.
            return $"{UIC}<name>DelAlarm</name><p type=\"dec\" name=\"totaldelnum\" val=\"{1}\"/>" +
                $"<p type=\"dec\" name=\"index\" val=\"{index}\"/>" +
                $"<p type=\"dec\" name=\"index\" val=\"{-1}\"/>" +
                $"<p type=\"dec\" name=\"index\" val=\"{-1}\"/>";
        }

        public static string SetLed(bool isLedOn)
        {
            // true maps to on and false to off, sent as the option parameter.
            var enable = isLedOn ? Switch.on.ToString() : Switch.off.ToString();
            return $"{UIC}<name>SetLed</name><p type=\"str\" name=\"option\" val=\"{enable}\"/>";
        }

        public static string GetLed()
        {
            return $"{UIC}<name>GetLed</name>";
        }

        public static string GetValidAppVersion()
        {
            return $"{UIC}<name>GetValidAppVersion</name>";
        }

        public static string GetSoftwareVersion()
        {
            return $"{UIC}<name>GetSoftwareVersion</name>";
        }

        public static string GetSubSoftwareVersion()
        {
            return $"{UIC}<name>GetSubSoftwareVersion</name>";
        }

        public static string GetAutoUpdate()
        {
            return $"{UIC}<name>GetAutoUpdate</name>";
        }

        public static string SetAutoUpdate(bool isAutoupdateOn)
        {
            // This uses the same on/off mapping as SetLed, under the autoupdate parameter.
            var autoupdate = isAutoupdateOn ? Switch.on.ToString() : Switch.off.ToString();
            return $"{UIC}<name>SetAutoUpdate</name><p type=\"str\" name=\"autoupdate\" val=\"{autoupdate}\"/>";
        }

        public static string SetAudioUI(bool isSoundFeedbackOn)
        {
            // The local variable is called autoupdate, but its value goes into the audioui
            // parameter.
            var autoupdate = isSoundFeedbackOn ? Switch.on.ToString() : Switch.off.ToString();
            return $"{UIC}<name>SetAudioUI</name>" +
                $"<p type=\"str\" name=\"audioui\" val=\"{autoupdate}\"/>";
        }

        public static string GetAudioUI()
        {
            return $"{UIC}<name>GetAudioUI</name>";
        }

        public static string GetSpeakerWifiRegion()
        {
            return $"{UIC}<name>GetSpeakerWifiRegion</name>";
        }

        public static string GetSpeakerBuyer()
        {
            return $"{UIC}<name>GetSpeakerBuyer</name>";
        }

        /// <summary>
        /// The method name says SpeakerIcon, but the command sent is GetIcon.
        /// </summary>
        public static string GetSpeakerIcon()
        {
            return $"{UIC}<name>GetIcon</name>";
        }

        /// <summary>
        /// The icon index is sent as the dec parameter icon of the SetIcon command.
        /// </summary>
        public static string SetSpeakerIcon(int iconIndex)
        {
            return $"{UIC}<name>SetIcon</name><p type=\"dec\" name=\"icon\" val=\"{iconIndex}\"/>";
        }

        public static string GetLinkMateOutput()
        {
            return $"{UIC}<name>GetLinkMateOutput</name>";
        }

        public static string SetLinkMateOutput(bool isLinkMateOutputOn)
        {
            // true sends variable and false sends fixed. The @ prefix is needed because fixed is a
            // C# keyword, and ToString still returns the plain name fixed.
            var linkMateOutput = isLinkMateOutputOn ? LinkMateStatus.variable.ToString() : LinkMateStatus.@fixed.ToString();
            return $"{UIC}<name>SetLinkMateOutput</name>" +
                $"<p type=\"str\" name=\"linkmateoutput\" val=\"{linkMateOutput}\"/>";
        }

        public static string GetNetworkStandByMode()
        {
            return $"{UIC}<name>GetNetworkStandByMode</name>";
        }

        public static string SetNetworkStandByMode(bool isSetNetworkStandByModeOn)
        {
            // The flag maps to on/off and is sent as networkstandbymode.
            var networkStandByMode = isSetNetworkStandByModeOn ? Switch.on.ToString() : Switch.off.ToString();
            return $"{UIC}<name>SetNetworkStandByMode</name><p type=\"str\" name=\"networkstandbymode\" val=\"{networkStandByMode}\"/>";
        }
        #endregion

        #region Multispeaker Group API
        /// <summary>
        /// The group request for the main speaker. speakersCount is sent exactly as passed and is
        /// not derived from the list. subSpeakers must not be null, because it is enumerated
        /// directly.
        /// </summary>
        public static string SetMultispkGroup(int speakersCount, string speakerMac, string speakerName, List<Tuple<string, string, string>> subSpeakers, SourceInfo source)
        {
            StringBuilder xml1 = new StringBuilder();
            StringBuilder groupName = new StringBuilder();
            groupName.Append(speakerName);
            // Each tuple adds an ip/mac pair (Item1, Item2) and adds Item3 to the group name. For
            // example, a main speaker "Kitchen" with subs "Den" and "Hall" gives "Kitchen + Den +
            // Hall".
            foreach (var subSpeaker in subSpeakers)
            {
                xml1.Append($"<p type=\"str\" name=\"subspkip\" val=\"{subSpeaker.Item1}\"/>" +
                $"<p type=\"str\" name=\"subspkmacaddr\" val=\"{subSpeaker.Item2}\"/>");
                groupName.Append(" + " + subSpeaker.Item3);
            }
            // If there is no source, or its type is not one of the three cases below, the audio
            // source stays this speaker with the type speaker.
            string tmp = "speaker";
            if (source != null)
            {
                // For tv, bdhts and bdp, the audio source MAC, name and type are taken from
                // source. The group name was already built, so it still starts with the original
                // speaker name.
                switch (source.SourceType)
                {
                    case ConnectionType.tv:
                    case ConnectionType.bdhts:
                    case ConnectionType.bdp:
                        speakerMac = source.SourceMac;
                        speakerName = source.SourceName;
                        tmp = source.SourceType.ToString();
                        break;
                }
            }
            // The sub-speaker pairs are appended last, after audiosourcetype. index is fixed at 1
            // and type at main.
            return $"{UIC}<pwron>on</pwron><name>SetMultispkGroup</name>" +
            $"<p type=\"cdata\" name=\"name\" val=\"empty\"><![CDATA[{groupName}]]></p>" +
            $"<p type=\"dec\" name=\"index\" val=\"1\"/>" +
            $"<p type=\"str\" name=\"type\" val=\"main\"/>" +
            $"<p type=\"dec\" name=\"spknum\" val=\"{speakersCount}\"/>" +
            $"<p type=\"str\" name=\"audiosourcemacaddr\" val=\"{speakerMac}\"/>" +
            $"<p type=\"cdata\" name=\"audiosourcename\" val=\"empty\"><![CDATA[{speakerName}]]></p>" +
            $"<p type=\"str\" name=\"audiosourcetype\" val=\"{tmp}\"/>{xml1}";
        }

        public static string SetMultispkGroupSub(int speakersCount, string speakerIp, string speakerMac, string speakerName, string subSpeakerName, SourceInfo source)
        {
            // The group name joins exactly two names. For example, "Kitchen" and "Den" give
            // "Kitchen + Den".
            var groupName = speakerName + " + " + subSpeakerName;
            // This uses the same SetMultispkGroup command as the main request, but with type sub.
            // It identifies the main speaker by mainspkip and mainspkmacaddr instead of listing
            // sub speakers.
            return $"{UIC}<pwron>on</pwron><name>SetMultispkGroup</name>" +
            $"<p type=\"cdata\" name=\"name\" val=\"empty\"><![CDATA[{groupName}]]></p>" +
            $"<p type=\"dec\" name=\"index\" val=\"1\"/>" +
            $"<p type=\"str\" name=\"type\" val=\"sub\"/>" +
            $"<p type=\"dec\" name=\"spknum\" val=\"{speakersCount}\"/>" +
            $"<p type=\"str\" name=\"mainspkip\" val=\"{speakerIp}\"/>" +
            $"<p type=\"str\" name=\"mainspkmacaddr\" val=\"{speakerMac}\"/>";
        }

        /// <summary>
        /// This overload fixes act to select. The earlier overload takes the act value from the
        /// caller.
        /// </summary>
        public static string SpkInGroup()
        {
            return $"{UIC}<name>SpkInGroup</name><p type=\"str\" name=\"act\" val=\"select\"/>";
        }
        #endregion
        #region HTS Multispeaker Group API

        /// <summary>
        /// htsmacaddr is written first, and the group name is "speaker + HTS name". The request is
        /// marked type sub with the main speaker's IP and MAC.
        /// </summary>
        public static string SetHtsMultispkGroup(int speakersCount, string speakerIp, string speakerMac, string speakerName, string htsMac, string htsName)
        {
            var groupName = speakerName + " + " + htsName;
            return $"{UIC}<name>SetHtsMultispkGroup</name>" +
            $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsMac}\"/>" +
            $"<p type=\"cdata\" name=\"name\" val=\"empty\"><![CDATA[{groupName}]]></p>" +
            $"<p type=\"dec\" name=\"index\" val=\"1\"/>" +
            $"<p type=\"str\" name=\"type\" val=\"sub\"/>" +
            $"<p type=\"dec\" name=\"spknum\" val=\"{speakersCount}\"/>" +
            $"<p type=\"str\" name=\"mainspkip\" val=\"{speakerIp}\"/>" +
            $"<p type=\"str\" name=\"mainspkmacaddr\" val=\"{speakerMac}\"/>";
        }

        /// <summary>
        /// These HTS builders all identify the target by htsmacaddr, which is inserted raw.
        /// </summary>
        public static string GetHtsMainInfo(string htsmacaddr)
        {
            return $"{UIC}<name>GetHtsMainInfo</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>";
        }

        public static string SetHtsUngroup(string htsmacaddr)
        {
            return $"{UIC}<name>SetHtsUngroup</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>";
        }

        public static string GetHtsVolume(string htsmacaddr)
        {
            return $"{UIC}<name>GetHtsVolume</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>";
        }

        /// <summary>
        /// volumeLevel is a double and follows the same formatting as SetVolume: whole values lose
        /// their fraction, and the decimal separator follows the current culture.
        /// </summary>
        public static string SetHtsVolume(string htsmacaddr, double volumeLevel)
        {
            return $"{UIC}<name>SetHtsVolume</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>" +
                $"<p type=\"dec\" name=\"volume\" val=\"{volumeLevel}\"/>";
        }

        public static string GetHtsMute(string htsmacaddr)
        {
            return $"{UIC}<name>GetHtsMute</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>";
        }

        /// <summary>
        /// The mute string is sent under the parameter name mute.
        /// </summary>
        public static string SetHtsMute(string htsmacaddr, string muneStatus)
        {
            return $"{UIC}<name>SetHtsMute</name>" +
                $"<p type=\"str\" name=\"htsmacaddr\" val=\"{htsmacaddr}\"/>" +
                $"<p type=\"str\" name=\"mute\" val=\"{muneStatus}\"/>";
        }

        #endregion

        #region Multichannel Surround Group API
        /// <summary>
        /// The surround group request for the main speaker. channel and volume describe the main
        /// speaker, and each non-master entry in subSpeakers adds its own channel.
        /// </summary>
        public static string SetMultichGroup(int speakersCount, string speakerMac, string speakerName, string channel, int volume, List<ISurroundChannelInfo> subSpeakers, SourceInfo source)
        {
            StringBuilder xml1 = new StringBuilder();
            string groupName = speakerName;
            foreach (var subSpeaker in subSpeakers)
            {
                // Entries with IsMaster set are skipped. A list holding the master and two
                // surrounds therefore adds two ip/mac/channel triplets.
                if (!subSpeaker.IsMaster)
                {
                    xml1.Append($"<p type=\"str\" name=\"subspkip\" val=\"{subSpeaker.SpkIp}\"/>" +
                    $"<p type=\"str\" name=\"subspkmacaddr\" val=\"{subSpeaker.SpkMacAddr}\"/>" +
                    $"<p type=\"str\" name=\"subchanneltype\" val=\"{subSpeaker.Channel}\"/>");
                }
            }

            // This uses the same source override as SetMultispkGroup: tv, bdhts and bdp replace
            // the audio source MAC, name and type. groupName was copied earlier, so it keeps the
            // original speaker name.
            string tmp = "speaker";
            if (source != null)
            {
                switch (source.SourceType)
                {
                    case ConnectionType.tv:
                    case ConnectionType.bdhts:
                    case ConnectionType.bdp:
                        speakerMac = source.SourceMac;
                        speakerName = source.SourceName;
                        tmp = source.SourceType.ToString();
                        break;
                }
            }
            // channeltype and channelvolume follow the audio source fields, and the sub-speaker
            // triplets come last.
            return $"{UIC}<pwron>on</pwron><name>SetMultichGroup</name>" +
            $"<p type=\"cdata\" name=\"name\" val=\"empty\"><![CDATA[{groupName}]]></p>" +
            $"<p type=\"dec\" name=\"index\" val=\"1\"/>" +
            $"<p type=\"str\" name=\"type\" val=\"main\"/>" +
            $"<p type=\"dec\" name=\"spknum\" val=\"{speakersCount}\"/>" +
            $"<p type=\"str\" name=\"audiosourcemacaddr\" val=\"{speakerMac}\"/>" +
            $"<p type=\"cdata\" name=\"audiosourcename\" val=\"empty\"><![CDATA[{speakerName}]]></p>" +
            $"<p type=\"str\" name=\"audiosourcetype\" val=\"{tmp}\"/>" +
            $"<p type=\"str\" name=\"channeltype\" val=\"{channel}\"/>" +
            $"<p type=\"dec\" name=\"channelvolume\" val=\"{volume}\"/>{xml1}";
        }

        /// <summary>
        /// The group name is just speakerName, with no " + " joining. The main speaker's IP and MAC
        /// come before this speaker's channel and volume.
        /// </summary>
        public static string SetMultichGroupSub(int speakersCount, string speakerIp, string speakerMac, string speakerName, string channel, int volume)
        {
            var groupName = speakerName;
            return $"{UIC}<pwron>on</pwron><name>SetMultichGroup</name>" +
            $"<p type=\"cdata\" name=\"name\" val=\"empty\"><![CDATA[{groupName}]]></p>" +
            $"<p type=\"dec\" name=\"index\" val=\"1\"/>" +
            $"<p type=\"str\" name=\"type\" val=\"sub\"/>" +
            $"<p type=\"dec\" name=\"spknum\" val=\"{speakersCount}\"/>" +
            $"<p type=\"str\" name=\"mainspkip\" val=\"{speakerIp}\"/>" +
            $"<p type=\"str\" name=\"mainspkmacaddr\" val=\"{speakerMac}\"/>" +
            $"<p type=\"str\" name=\"channeltype\" val=\"{channel}\"/>" +
            $"<p type=\"dec\" name=\"channelvolume\" val=\"{volume}\"/>";
        }

        /// <summary>
        /// The volume goes into the chvol parameter.
        /// </summary>
        public static string SetChVolMultich(int volume)
        {
            return $"{UIC}<pwron>on</pwron><name>SetChVolMultich</name>" +
                $"<p type=\"dec\" name=\"chvol\" val=\"{volume}\"/>";
        }

        public static string GetChVolMultich()
        {
            return $"{UIC}<pwron>on</pwron><name>GetChVolMultich</name>";
        }

        /// <summary>
        /// This uses the same chvol parameter as SetChVolMultich, under a separate command name.
        /// </summary>
        public static string SetTesttoneChVolMultich(int volume)
        {
            return $"{UIC}<pwron>on</pwron><name>SetTesttoneChVolMultich</name>" +
                $"<p type=\"dec\" name=\"chvol\" val=\"{volume}\"/>";
        }

        /// <summary>
        /// When no argument is given, demosound is sent as "A".
        /// </summary>
        public static string StartTesttoneGroupInMultich(string demosound = "A")
        {
            return $"{UIC}<pwron>on</pwron><name>StartTesttoneGroupInMultich</name>" +
                $"<p type=\"str\" name=\"demosound\" val=\"{demosound}\"/>";
        }

        public static string StopTesttoneGroupInMultich()
        {
            // Unlike the start command, this one has no <pwron> element.
            return $"{UIC}<name>StopTesttoneGroupInMultich</name>";
        }

        /// <summary>
        /// The channel string is inserted raw as the channel parameter.
        /// </summary>
        public static string PositionedSpkInGroupMultiCh(string channel)
        {
            return $"{UIC}<pwron>on</pwron><name>PositionedSpkInGroupMultiCh</name>" +
                $"<p type=\"str\" name=\"channel\" val=\"{channel}\"/>";
        }

        public static string SetEqualizeVolMultich()
        {
            // groupspkvol is always the literal equalize. No values are passed.
            return $"{UIC}<pwron>on</pwron><name>SetEqualizeVolMultich</name>" +
                $"<p type=\"str\" name=\"groupspkvol\" val=\"equalize\"/>";
        }
        #endregion

        #region USB API

        /// <summary>
        /// The USB playback and trick mode builders add &lt;pwron&gt;on&lt;/pwron&gt;. The USB
        /// repeat builders do not.
        /// </summary>
        public static string SetUsbPlaybackControl(string playBack)
        {
            return $"{UIC}<pwron>on</pwron><name>SetUsbPlaybackControl</name>" +
               $"<p type=\"str\" name=\"playbackcontrol\" val=\"{playBack}\"/>";
        }

        public static string SetUsbTrickMode(string trickMode)
        {
            return $"{UIC}<pwron>on</pwron><name>SetUsbTrickMode</name>" +
                $"<p type=\"str\" name=\"trickmode\" val=\"{trickMode}\"/>";
        }

        public static string SetUsbRepeatMode(string repeateMode)
        {
            // The repeat mode string is sent unchanged as repeatmode.
            return $"{UIC}<name>SetUsbRepeatMode</name>" +
               $"<p type=\"str\" name=\"repeatmode\" val=\"{repeateMode}\"/>";
        }

        public static string GetUsbRepeatMode()
        {
            return $"{UIC}<name>GetUsbRepeatMode</name>";
        }
        #endregion

        #region AV Bridge API

        /// <summary>
        /// The method name ends in Al, but the command sent is GetAvSourceAll.
        /// </summary>
        public static string GetAvSourceAl()
        {
            return $"{UIC}<name>GetAvSourceAll</name>";
        }

        #endregion

        #region ACM API

        public static string GetAcmMode()
        {
            return $"{UIC}<name>GetAcmMode</name>";
        }

        /// <summary>
        /// acmmode is always avsync. All three caller values, including the speaker name, go raw
        /// into val attributes and not into CDATA.
        /// </summary>
        public static string SetAcmMode(string deviceMac, string speakerName, string sourceType)
        {
            return $"{UIC}<pwron>on</pwron><name>SetAcmMode</name>" +
                $"<p type=\"str\" name=\"acmmode\" val=\"avsync\"/>" +
                $"<p type=\"str\" name=\"audiosourcemacaddr\" val=\"{deviceMac}\"/>" +
                $"<p type=\"str\" name=\"audiosourcename\" val=\"{speakerName}\"/>" +
                $"<p type=\"str\" name=\"audiosourcetype\" val=\"{sourceType}\"/>";

        }
        #endregion

        /// <summary>
        /// Start and stop send the same SetManualSpeakerUpgrade command and differ only in the
        /// event value.
        /// </summary>
        public static string SetManualSpeakerUpgradeStart()
        {
            return $"{UIC}<name>SetManualSpeakerUpgrade</name><p type=\"str\" name=\"event\" val=\"start\"/>";
        }
        public static string SetManualSpeakerUpgradeStop()
        {
            return $"{UIC}<name>SetManualSpeakerUpgrade</name><p type=\"str\" name=\"event\" val=\"stop\"/>";
        }
    }
}
