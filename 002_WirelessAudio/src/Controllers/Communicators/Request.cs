/*
 * Immutable request for one speaker command, holding the action text, its priority and whether it
 * should replace a pending request with the same name.
 */
using System;

namespace WirelessAudio.Controllers.Communicators
{
    public class Request : IRequest
    {
        private readonly string _action;
        private readonly ActionPriority _priority;
        /// <summary>
        /// RequestsQueue.EnqueueRequest reads this flag to decide whether to overwrite a pending
        /// request or append a new one.
        /// </summary>
        private readonly bool _filterSameRequests;

        public Request(string action, ActionPriority priority = ActionPriority.Normal,
            bool filterSameRequests = false)
        {
            _action = action;
            _priority = priority;
            _filterSameRequests = filterSameRequests;
        }

        #region IRequest Implementation

        public ActionPriority Priority
        {
            get { return _priority; }
        }

        public string Action
        {
            get { return _action; }
        }

        public bool FilterSameRequests
        {
            get { return _filterSameRequests; }
        }

        #endregion
    }
}
