/*
 * Lets service view models such as the TuneIn browser run against a real SpeakerCommunicator by
 * implementing IServiceBase over a SpeakerSession. SendRequest queues on the session's
 * RequestsQueueManager with the given priority and filter flag. RegisterCallBack prefixes the key
 * with ServiceName, so "RadioList" on a service named "TuneIn" becomes "TuneInRadioList". The
 * other members return fixed values or are plain settable properties.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Tests.Communication
{
    /// <summary>A service as its tabs and browsers use it: requests go to the speaker, replies come back under the service's name + key.</summary>
    internal sealed class ServiceOnSpeaker : IServiceBase
    {
        private readonly SpeakerSession _session;
        public ServiceOnSpeaker(SpeakerSession session, string name) { _session = session; ServiceName = name; }
        public void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false) => _session.Communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        public void RegisterCallBack(string key, ICommand command) => _session.Communicator.Register(ServiceName + key, command);
        /// <summary>
        /// Does nothing, so this adapter never removes a command it registered.
        /// </summary>
        public void UnRegisterCallBack(string key) { }
        public bool IsBusy { get; set; }
        public bool IsDefault => false;
        public bool IsSignIn { get; set; }
        public bool IsTemporaryActive => false;
        public string ServiceName { get; }
        public string ServiceTitle => ServiceName;
        public string ServiceIcon => string.Empty;
        public int Index { get; set; }
        public bool MypcNearByDev { get; set; }
        public bool HasQueueList => false;
        public BaseMenuItem CurrentServiceItem { get; set; }
        public ICommand ServiceSignInCommand => null;
        public ICommand ActivateCommand => null;
    }
}
