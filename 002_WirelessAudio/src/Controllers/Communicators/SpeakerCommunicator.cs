/*
 * Construction wraps the speaker's IP in a transport, a reply-event provider and a send queue.
 * Unless the device is a hub, it then subscribes to the transport's XML replies and queues
 * MainInfo, SpkName and Feature requests in that order. OnXmlResponse runs on the transport's
 * thread, refreshes the cached model, name, features and channel volume, and sets the two
 * ManualResetEventSlim handles that other code can wait on. The static HandleList gathers the
 * main-info handles of all instances under its own lock. Registered commands sit in a dictionary
 * guarded by a lock, so they can change while replies are dispatched.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using System.Xml.Linq;
using AppCoreSpace;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Logging;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Controllers.Communicators
{
    /// <summary>
    /// The communicator of one found speaker, built from HttpSocketImpl (transport), RequestsQueueManager
    /// (send queue) and SpeakerResponseEventProvider (reply events). Each reply is routed by its
    /// &lt;method&gt;: first to the speaker's own data (MainInfo, asked anew on each group change; SpkName, Feature, ChVolMultich), then to the event of
    /// that name, then to the commands registered under cpname + method and under method.
    /// Replies that name another speaker's IP are dropped.
    /// </summary>
    public class SpeakerCommunicator : ISpeakerCommunicator
    {
        /// <summary>
        /// Compared exactly against the discovered model name, so any other spelling is treated as
        /// a speaker.
        /// </summary>
        private const string HUB_MODEL_NAME = "WAM250-1";

        /// <summary>The main-info handles of the speakers found since the last group check.</summary>
        public static List<WaitHandle> HandleList { get; } = new List<WaitHandle>();

        /// <summary>
        /// Set by the first MainInfo reply and never reset here, so later MainInfo replies leave it
        /// signaled.
        /// </summary>
        public ManualResetEventSlim _mainInfoLoadedHandle = new ManualResetEventSlim(false);
        /// <summary>
        /// Set on every SpkName reply, whatever its result.
        /// </summary>
        public ManualResetEventSlim _spkNameLoadedHandle = new ManualResetEventSlim(false);

        private readonly DeviceInfo _deviceInfo;
        private readonly bool _isHub;
        private readonly HttpSocketImpl _httpSocket;
        private readonly IRequestsQueueManager _requestsQueueManager;
        private readonly ISpeakerResponseEventProvider _speakerResponseEventProvider;
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        /// <summary>
        /// A placeholder until a MainInfo reply replaces it; Mac falls back on DeviceInfo while its
        /// SpeakerMac is empty.
        /// </summary>
        private MainInfoModel _mainInfoModel = new MainInfoModel(null);
        /// <summary>
        /// Null until an ok Feature reply arrives, and a hub never receives one.
        /// </summary>
        private TizenSpeakerFeatureModel _tizenSpeakerFeatureModel;
        private string _speakerName = "";
        private int _channelVolume;

        public event Action<string> ServiceChanged;
        public event Action<int> ServiceShuffle;
        public event Action<int, string> SignOutStatus;

        public SpeakerCommunicator(DeviceInfo coreDevice)
        {
            _deviceInfo = coreDevice;
            // A hub is not spoken to on the speaker port: it gets the transport's dummy form.
            _isHub = coreDevice.ModelName == HUB_MODEL_NAME;
            _httpSocket = _isHub ? new HttpSocketImpl(coreDevice.IP, true) : new HttpSocketImpl(coreDevice.IP);
            _speakerResponseEventProvider = new SpeakerResponseEventProvider(_httpSocket);
            _requestsQueueManager = new RequestsQueueManager(_httpSocket);
            // A hub stops here: it has no reply handler, no HandleList entry and no start-up
            // requests, so its models keep their initial values.
            if (_isHub)
                return;

            _httpSocket.XMLResponse += OnXmlResponse;
            // HandleList is shared by every instance, so each add takes its lock.
            lock (HandleList)
                HandleList.Add(_mainInfoLoadedHandle.WaitHandle);
            _requestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetMainInfo());
            _requestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSpkName());
            _requestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetFeature());
        }

        public IRequestsQueueManager RequestsQueueManager
        {
            get { return _requestsQueueManager; }
        }

        public ISpeakerResponseEventProvider SpeakerResponseEventProvider
        {
            get { return _speakerResponseEventProvider; }
        }

        public string Key
        {
            get { return _deviceInfo.MAC; }
        }

        public string Ip
        {
            // Replies are checked against this value, so it decides which replies are accepted.
            get { return _httpSocket.Ip ?? _deviceInfo.IP; }
        }

        public string Mac
        {
            // Prefers the MAC reported by MainInfo and uses the discovered one only while that is
            // empty; Key always stays the discovered MAC.
            get { return string.IsNullOrEmpty(_mainInfoModel.SpeakerMac) ? _deviceInfo.MAC : _mainInfoModel.SpeakerMac; }
        }

        public string ModelName
        {
            // Prefers the discovered model name, unlike Mac, and uses MainInfo's only when
            // discovery gave none.
            get { return string.IsNullOrEmpty(_deviceInfo.ModelName) ? _mainInfoModel.SpkModelName : _deviceInfo.ModelName; }
        }

        public string SpeakerName
        {
            get { return _speakerName; }
        }

        public DeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
        }

        public MainInfoModel MainInfoModel
        {
            get { return _mainInfoModel; }
        }

        public TizenSpeakerFeatureModel TizenSpeakerFeatureModel
        {
            get { return _tizenSpeakerFeatureModel; }
        }

        /// <summary>The surround channel level: MainInfo's, then that of each ChVolMultich reply.</summary>
        public int ChannelVolume
        {
            get { return _channelVolume; }
        }

        public void Register(string key, ICommand command)
        {
            // Indexer assignment replaces an earlier command under the same key instead of
            // throwing.
            lock (_commands)
                _commands[key] = command;
        }

        public void UnRegister(string key)
        {
            // Removing a key that was never registered does nothing.
            lock (_commands)
                _commands.Remove(key);
        }

        public void Dispose()
        {
            // Only a non-hub subscribed to XMLResponse, so only it unsubscribes here.
            if (!_isHub)
            {
                _httpSocket.XMLResponse -= OnXmlResponse;
                _httpSocket.Dispose();
            }
            _speakerResponseEventProvider.Dispose();
            _requestsQueueManager.Dispose();
        }

        /// <summary>Runs on the transport's reading thread; HttpSocketImpl logs what throws here.</summary>
        private void OnXmlResponse(string body)
        {
            XElement root = XElement.Parse(body);
            string method = root.GetElementValue("method");
            // A reply for another IP returns here, before any cached state, event or command is
            // touched.
            if (root.GetElementValue("speakerip") != Ip)
            {
                Logger.GetLogger.Warn("SpeakerCommunicator: reply for " + root.GetElementValue("speakerip") + " dropped on " + Ip);
                return;
            }

            string cpName = root.GetElementValue("cpname");
            // True only when the response element's result attribute is exactly "ok".
            bool isOk = root.GetElementAttrValue("response", "result") == "ok";
            switch (method)
            {
                case "MainInfo":
                    _mainInfoModel = new MainInfoModel(root);
                    // If the text is not an integer, TryParse leaves _channelVolume at 0.
                    int.TryParse(_mainInfoModel.ChannelVolume, out _channelVolume);
                    _mainInfoLoadedHandle.Set();
                    break;
                case "ChVolMultich":
                    // A failed ChVolMultich reply keeps the previous level.
                    if (isOk)
                        _channelVolume = root.GetIntValue("channelvolume");
                    break;
                case "SpkName":
                    _speakerName = root.GetElementValue("spkname");
                    _spkNameLoadedHandle.Set();
                    break;
                case "Feature":
                    if (isOk)
                        _tizenSpeakerFeatureModel = new TizenSpeakerFeatureModel(root);
                    break;
                case "SelectCpService":
                case "AmazonCpSelected":
                case "RadioInfo":
                    // A service change is announced only on an ok reply, and the reply's cpname is
                    // passed on as the service name.
                    if (isOk && ServiceChanged != null)
                        ServiceChanged(cpName);
                    break;
                case "MultispkGroup":
                case "MultichGroup":
                case "Ungroup":
                    // a group change: the group mode (a rename goes by it) is read anew
                    _requestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetMainInfo());
                    break;
                case "SignOutStatus":
                    if (SignOutStatus != null)
                        SignOutStatus(root.GetIntValue("signoutstatus"), cpName);
                    break;
            }

            // Every accepted reply reaches the provider after the switch, whether or not a case
            // matched.
            _speakerResponseEventProvider.TryInvokeAction(method, root);

            // For example, cpname "Milk" and method "GetRadioInfo" run the commands under
            // "MilkGetRadioInfo" and then "GetRadioInfo". With an empty cpname both keys are the
            // same, so the second call is skipped and the command runs once.
            ExecuteRegistered(cpName + method, root);
            if (cpName != "")
                ExecuteRegistered(method, root);
        }

        private void ExecuteRegistered(string key, XElement root)
        {
            ICommand command;
            // Only the lookup holds the lock; Execute runs outside it, so other threads are not
            // blocked on registrations while a command runs.
            lock (_commands)
                _commands.TryGetValue(key, out command);
            if (command == null)
                return;
            try
            {
                command.Execute(root);
            }
            catch (Exception ex)
            {
                // Logs the inner exception when there is one; a failing command does not stop the
                // second key's command or later replies.
                Logger.GetLogger.Error(ex.InnerException ?? ex);
            }
        }
    }
}
