/*
 * Owns a request queue and one background thread that drains it. Callers wrap an action string in
 * a Request and enqueue it; the loop pops the next request and passes its action to the sender. It
 * pauses 10 ms after each send and 500 ms when the queue is empty. Dispose sets the cancel flag
 * and aborts the thread if it is still alive.
 */
using System;
using System.Threading;

namespace WirelessAudio.Controllers.Communicators
{
    public class RequestsQueueManager : IRequestsQueueManager
    {
        private const int EMPTY_QUEUE_TIMEOUT = 500;
        private const int COMMAND_TIMEOUT = 10;

        private readonly Thread _thread;
        private readonly IRequestsQueue _requestsQueue;
        private readonly IRequestSender _requestSender;

        /// <summary>
        /// Volatile so the loop thread sees the flag that Dispose sets.
        /// </summary>
        private volatile bool _isCancelled;

        public RequestsQueueManager(IRequestSender requestSender)
        {
            _requestsQueue = new RequestsQueue();
            _requestSender = requestSender;

            _thread = new Thread(SendActionLoop) {IsBackground = true, Priority = ThreadPriority.Highest};
            _thread.Start();
        }

        public void Dispose()
        {
            _isCancelled = true;
            if (_thread.IsAlive)
            {
                _thread.Abort();
            }
        }

        public void EnqueueRequest(string action, ActionPriority priority = ActionPriority.Normal,
            bool filterSameRequests = false)
        {
            _requestsQueue.EnqueueRequest(new Request(action, priority, filterSameRequests));
        }

        private void SendActionLoop()
        {
            while (!_isCancelled)
            {
                var request = _requestsQueue.PopNextRequest();
                if (request == null)
                {
                    Thread.Sleep(EMPTY_QUEUE_TIMEOUT);
                    continue;
                }

                _requestSender.SendRequest(request.Action);
                Thread.Sleep(COMMAND_TIMEOUT);
            }
        }
    }
}
