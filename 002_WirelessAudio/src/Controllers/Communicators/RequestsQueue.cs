/*
 * Holds pending requests under a single lock: producers enqueue, and the consumer pops the
 * highest-priority entry, scanning in insertion order so ties go to the oldest. A request flagged
 * for filtering overwrites, in place, the first pending request whose action starts with the same
 * text up to "</name>". This way a burst of identical clicks collapses into one entry that keeps
 * the earlier slot.
 */
using System;
using System.Collections.Generic;

namespace WirelessAudio.Controllers.Communicators
{
    public class RequestsQueue : IRequestsQueue
    {
        private List<IRequest> _requests = new List<IRequest>();
        private object _requestsLock = new object();

        #region Request Provider

        public IRequest PopNextRequest()
        {
            lock (_requestsLock)
            {
                if (_requests.Count == 0)
                {
                    return null;
                }

                IRequest request = null;
                for (int i = 0; i < _requests.Count; ++i)
                {
                    var action = _requests[i];
                    // Strict > keeps the earliest request of equal priority, so [Normal A, High B,
                    // High C] yields B, and the scan stops at the first High it finds.
                    if (request == null || action.Priority > request.Priority)
                    {
                        request = action;
                        if (request.Priority == ActionPriority.High)
                        {
                            break;
                        }
                    }
                }

                _requests.Remove(request);
                return request;
            }
        }

        #endregion

        #region Request Enqueuer

        public void EnqueueRequest(IRequest call)
        {
            lock (_requestsLock)
            {
                if (call.FilterSameRequests)
                {
                    int temp_Int;
                    // Replacing at the found index keeps the old request's place in the queue but
                    // sends the newest action text.
                    if ((temp_Int = GetIndexOfCallLike(call)) != -1)
                    {
                        _requests[temp_Int] = call;
                        return;
                    }

                    //Duplicate calls only fill the queue, like 30 requests to change the volumen.
                    //When user stops clicking, there are 30 calls pending. We filter these:
                    //  1 changevolume
                    //  20 refreshstatus
                    //Just enqueue once
                }

                _requests.Add(call);
            }
        }

        public int GetIndexOfCallLike(IRequest call)
        {
            // Only the prefix before "</name>" is compared, so requests with the same name but
            // different parameters count as alike; an action without "</name>" makes IndexOf
            // return -1 and Substring throw.
            var checkName = call.Action.Substring(0, call.Action.IndexOf("</name>"));
            var result = _requests.FindIndex(x => x.Action.StartsWith(checkName));
            return result;
        }

        #endregion

        /// <summary>
        /// The snapshot is taken under the lock, so callers can enumerate it while the consumer
        /// keeps popping.
        /// </summary>
        public List<IRequest> GetRequestsListCopy()
        {
            lock (_requestsLock)
            {
                return new List<IRequest>(_requests);
            }
        }
    }
}
