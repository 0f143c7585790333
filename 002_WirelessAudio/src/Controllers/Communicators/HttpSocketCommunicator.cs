/*
 * Wraps an HTTP socket connection to a speaker device and provides two models that parse the
 * device's XML replies. HttpSocketImpl connects in its one-argument constructor and sends request
 * strings. It passes the body of each status-200 response to subscribers of XMLResponse, so
 * subscribers must attach before they can see replies. MainInfoModel copies named element values
 * of a given XML root into read-only string properties. TizenSpeakerFeatureModel walks the
 * children of the first inputmode element and turns the digit flags in their notav and av values
 * into source label lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HttpSocketLibrary;
using WirelessAudio.Logging;
using System.Windows;

namespace WirelessAudio.Controllers.Communicators
{
    /// <summary>
    /// Connection object for one device IP, exposed through four interfaces. It owns the socket it
    /// creates, so Dispose must be called to release it.
    /// </summary>
    public class HttpSocketImpl : IXmlResponseProvider, IRequestSender, IDisposable, IIpProvider
    {
        #region Constructors

        /// <summary>
        /// Created and connected in the one-argument constructor and released in Dispose.
        /// </summary>
        private readonly IHttpSocket _socket;
        private readonly string _ip;
        /// <summary>
        /// Port used for every device connection the one-argument constructor opens.
        /// </summary>
        private static readonly int _PORT = 55001;
        static readonly int HUBPORT = 60000;
        /// <summary>
        /// 일반 Device Conect 할 때만 사용 하는 env.
        /// </summary>
        /// <param name="ip">Ip for HttpSocket.</param>
        public HttpSocketImpl(string ip)
        {
            _ip = ip;
            _socket = new HttpSocket(ip, _PORT);
            _socket.ContentEncoding = System.Text.Encoding.UTF8;
            // A fresh GUID per instance, so each connection presents a different mobile identity;
            // Uid returns this same value.
            _socket.MobileUUID = Guid.NewGuid().ToString();
            _socket.MobileName = "Wireless Audio";
            _socket.MobileVersion = "1.0";
            // Subscribed before Connect so that no response arriving after the connection opens is
            // missed.
            _socket.OnHttpResponse += OnHttpResponse;

            try
            {
                _socket.Connect();
            }
            catch (System.Net.Sockets.SocketException e)
            {
                // On a socket failure the handler is detached and the socket disposed before
                // rethrowing. The caller then gets the exception and no object, and nothing holds
                // the half-built socket.
                Logger.GetLogger.Warn("Can't create HttpSocketImpl object: " + e.Message);
                _socket.OnHttpResponse -= OnHttpResponse;
                _socket.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Dummy Code
        /// 공유기 붙어 있을 때 사용하는 Env.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="IsHub"></param>
        public HttpSocketImpl(string ip, bool IsHub)
        {

        }
        /// <summary>
        /// Forwards only responses that have a header and HTTP status 200; other statuses and
        /// headerless responses are dropped without logging. Any exception thrown by a subscriber
        /// is caught and logged as bad parsing, so a malformed body cannot escape into the socket
        /// library's callback.
        /// </summary>
        private void OnHttpResponse(HttpResponse response)
        {
            if (response.Header != null && response.Header.HttpStatus == 200)
            {
                Logger.GetLogger.Debug("[response] [" + _ip + "] " + response.Body);

                try
                {
                    // With no subscribers the event is null, and the body is only logged.
                    if (XMLResponse != null)
                        XMLResponse(response.Body);
                }
                catch
                {
                    Logger.GetLogger.Warn("HttpSocketImpl, OnHttpResponse() - Bad parsing; " + response.Body);
                }
            }
        }
        private void OnHubHttpResponse(HttpResponse response)
        {
            if (response.Header != null && response.Header.HttpStatus == 200)
            {
                Logger.GetLogger.Debug("[response] [" + _ip + "] " + response.Body);

                try
                {
                    if (XMLResponse != null)
                        XMLResponse(response.Body);
                }
                catch
                {
                    Logger.GetLogger.Warn("HttpSocketImpl, OnHttpResponse() - Bad parsing; " + response.Body);
                }
            }
        }
        #endregion Constructors
        /// <summary>
        /// Receives the raw body string of each successful response, with no parsing done here.
        /// </summary>
        public event Action<string> XMLResponse;

        public void SendHubRequest(byte[] request)
        {
            Logger.GetLogger.Debug("[request] [" + _ip + "] " + request);
        }
        /// <summary>
        /// Logs, then sends through SendAction. A SocketException is swallowed, so the caller gets
        /// no signal that a send failed; other exception types still propagate.
        /// </summary>
        public void SendRequest(string request)
        {
            Logger.GetLogger.Debug("[request] [" + _ip + "] " + request);

            try
            {
                _socket.SendAction(request);
            }
            catch (System.Net.Sockets.SocketException)
            { }
        }
        public void Dispose()
        {
            _socket.Dispose();
        }

        public string Ip
        {
            get
            {
                return this._ip;
            }
        }
        /// <summary>
        /// The GUID assigned to MobileUUID in the constructor; it stays the same for the life of
        /// the instance.
        /// </summary>
        public string Uid
        {
            get
            {
                return this._socket.MobileUUID;
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of device main info. Values are copied once in the constructor, and a
    /// null root leaves every field as the empty string.
    /// </summary>
    public class MainInfoModel
    {
        public MainInfoModel(System.Xml.Linq.XElement root) {
            if (root == null) return;
            party = Services._Helpers.XmlServiceHelper.ElementValue(root, "party");
            partymain = Services._Helpers.XmlServiceHelper.ElementValue(root, "partymain");
            grouptype = Services._Helpers.XmlServiceHelper.ElementValue(root, "grouptype");
            groupmainip = Services._Helpers.XmlServiceHelper.ElementValue(root, "groupmainip");
            groupmainmacaddr = Services._Helpers.XmlServiceHelper.ElementValue(root, "groupmainmacaddr");
            spkmodelname = Services._Helpers.XmlServiceHelper.ElementValue(root, "spkmodelname");
            groupmode = Services._Helpers.XmlServiceHelper.ElementValue(root, "groupmode");
            channeltype = Services._Helpers.XmlServiceHelper.ElementValue(root, "channeltype");
            channelvolume = Services._Helpers.XmlServiceHelper.ElementValue(root, "channelvolume");
            multichinfo = Services._Helpers.XmlServiceHelper.ElementValue(root, "multichinfo");
            groupspknum = Services._Helpers.XmlServiceHelper.ElementValue(root, "groupspknum");
            // The XML element is spkmacaddr, while the field is speakerMac.
            speakerMac = Services._Helpers.XmlServiceHelper.ElementValue(root, "spkmacaddr");
            platform = Services._Helpers.XmlServiceHelper.ElementValue(root, "platform");
        }
        /// <summary>
        /// Empty-string defaults hold when the constructor returns early on a null root.
        /// </summary>
        string party = "";
        string partymain = "";
        string grouptype = "";
        string groupmainip = "";
        string groupmainmacaddr = "";
        string spkmodelname = "";
        string groupmode = "";
        string channeltype = "";
        string channelvolume = "";
        string multichinfo = "";
        string groupspknum = "";

        string speakerMac = "";
        string platform = "";

        public string Party { get { return party; } }
        public string PartyMain { get { return partymain; } }
        public string GroupType { get { return grouptype; } }
        public string GroupMainIp { get { return groupmainip; } }
        public string GroupMainMacAddr { get { return groupmainmacaddr; } }
        public string SpkModelName { get { return spkmodelname; } }
        public string GroupMode { get { return groupmode; } }
        public string ChannelType { get { return channeltype; } }
        public string ChannelVolume { get { return channelvolume; } }
        public string MultichInfo { get { return multichinfo; } }
        public string GroupSpkNum { get { return groupspknum; } }

        public string SpeakerMac
        {
            get { return speakerMac; }
        }

        public string Platform
        {
            get { return platform; }
        }
    }

    /// <summary>
    /// Builds six source lists: AV and not-AV, each for standalone, group and surround use. Unlike
    /// MainInfoModel, a null root leaves all six lists null rather than empty.
    /// </summary>
    public class TizenSpeakerFeatureModel
    {
        List<string> avsources;
        List<string> avgroupsources;
        List<string> avsurroundsources;

        List<string> notavsources;
        List<string> notavgroupsources;
        List<string> notavsurroundsources;
        public TizenSpeakerFeatureModel(System.Xml.Linq.XElement root)
        {
            if (root == null) return;
            notavsources = new List<string>();
            notavgroupsources = new List<string>();
            notavsurroundsources = new List<string>();

            avsources = new List<string>();
            avgroupsources = new List<string>();
            avsurroundsources = new List<string>();
            // Takes the first inputmode element at any depth under root. If there is none,
            // inputMode is null and the Elements call below throws NullReferenceException.
            var inputMode = root.Descendants("inputmode").FirstOrDefault();
            var elements = inputMode.Elements();
            // Each child is handled in document order, with its func attribute choosing the label.
            // Its notav value is processed before its av value, so each list's order follows the
            // child order.
            foreach (var child in elements)
            {
                // func
                // not av
                // av
                string func = Services._Helpers.XmlServiceHelper.GetElementAttrValue(child, "func");
                string notav = Services._Helpers.XmlServiceHelper.GetElementValue(child, "notav");
                this.AddNotAVSources(func, notav);
                string av = Services._Helpers.XmlServiceHelper.GetElementValue(child, "av");
                this.AddAVSources(func, av);
            }
        }
        /// <summary>
        /// Fills the not-AV lists from a digit string. Each character becomes an int through c -
        /// '0'; for example "101" gives [1,0,1] and adds the label to notavsources and
        /// notavsurroundsources but not notavgroupsources. Only a digit of exactly 1 adds a label.
        /// </summary>
        void AddNotAVSources(string func, string setting)
        {
            // The conversion runs before func is checked, so a null setting throws even for an
            // avsource or unrecognised func.
            int[] i = setting.Select(c => c - '0').ToArray();

            // For avsource and any func not listed below, nothing is added.
            if (func == "avsource")
            {
                return;
            }
            else if (func == "wifidlna")
            {
                // For a recognised func the setting needs at least three characters, or indexing
                // throws IndexOutOfRangeException.
                if (i[0] == 1)
                {
                    notavsources.Add("WIFI");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("WIFI");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("WIFI");
                }
            }
            else if (func == "bt")
            {
                if (i[0] == 1)
                {
                    notavsources.Add("BT");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("BT");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("BT");
                }
            }
            else if (func == "aux")
            {
                if (i[0] == 1)
                {
                    notavsources.Add("AUX");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("AUX");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("AUX");
                }
            }
            else if (func == "hdmi")
            {
                if (i[0] == 1)
                {
                    notavsources.Add("HDMI");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("HDMI");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("HDMI");
                }
            }
            else if (func == "optical")
            {
                // The optical input is listed under the label DIN.
                if (i[0] == 1)
                {
                    notavsources.Add("DIN");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("DIN");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("DIN");
                }
            }
            else if (func == "coaxial")
            {
                if (i[0] == 1)
                {
                    // The label here is lowercase coaxial, while AddAVSources uses Coaxial, so
                    // comparisons across the two list groups must allow for the casing.
                    notavsources.Add("coaxial");
                }
                if (i[1] == 1)
                {
                    notavgroupsources.Add("coaxial");
                }
                if (i[2] == 1)
                {
                    notavsurroundsources.Add("coaxial");
                }
            }
        }
        /// <summary>
        /// Mirrors AddNotAVSources for the av value and fills the three AV lists with the same
        /// position meaning: index 0 standalone, 1 group, 2 surround. The same rules apply: an
        /// avsource or unknown func adds nothing, a null setting throws, and a recognised func
        /// needs three characters.
        /// </summary>
        void AddAVSources(string func, string setting)
        {
            int[] i = setting.Select(c => c - '0').ToArray();

            if (func == "avsource")
            {
                return;
            }
            else if (func == "wifidlna")
            {
                if (i[0] == 1)
                {
                    avsources.Add("WIFI");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("WIFI");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("WIFI");
                }
            }
            else if (func == "bt")
            {
                if (i[0] == 1)
                {
                    avsources.Add("BT");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("BT");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("BT");
                }
            }
            else if (func == "aux")
            {
                if (i[0] == 1)
                {
                    avsources.Add("AUX");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("AUX");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("AUX");
                }
            }
            else if (func == "hdmi")
            {
                if (i[0] == 1)
                {
                    avsources.Add("HDMI");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("HDMI");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("HDMI");
                }
            }
            else if (func == "optical")
            {
                if (i[0] == 1)
                {
                    avsources.Add("DIN");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("DIN");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("DIN");
                }
            }
            else if (func == "coaxial")
            {
                if (i[0] == 1)
                {
                    // Capitalised Coaxial, unlike the not-AV lists.
                    avsources.Add("Coaxial");
                }
                if (i[1] == 1)
                {
                    avgroupsources.Add("Coaxial");
                }
                if (i[2] == 1)
                {
                    avsurroundsources.Add("Coaxial");
                }
            }
        }

        /// <summary>
        /// Returns the model's own list rather than a copy, so changes made by a caller show up in
        /// the model; it is null if the model was built from a null root.
        /// </summary>
        public List<string> AVSources
        {
            get
            {
                return avsources;
            }
        }

        public List<string> AVGroupSources
        {
            get
            {
                return avgroupsources;
            }
        }
        public List<string> AVSurroundSources
        {
            get
            {
                return avsurroundsources;
            }
        }


        /// <summary>
        /// Same ownership rule as AVSources: the returned list is the model's own, and it is null
        /// for a null root.
        /// </summary>
        public List<string> NotAVSources
        {
            get
            {
                return notavsources;
            }
        }

        public List<string> NotAVGroupSources
        {
            get
            {
                return notavgroupsources;
            }
        }
        public List<string> NotAVSurroundSources
        {
            get
            {
                return notavsurroundsources;
            }
        }
    }
}
