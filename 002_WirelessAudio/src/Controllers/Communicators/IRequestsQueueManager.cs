/*
 * Queues an action string at a priority (Normal unless given), with filterSameRequests false by
 * default; it is also disposable.
 */
using System;

namespace WirelessAudio.Controllers.Communicators
{
    public interface IRequestsQueueManager : IDisposable
    {
        void EnqueueRequest(string action, ActionPriority priority = ActionPriority.Normal,
            bool filterSameRequests = false);
    }
}
