/*
 * Queues Wi-Fi access-point requests to a speaker communicator at normal priority, and rebuilds
 * CurrentAPList when the communicator's AP-list response event fires. The busy state lasts from
 * construction, or from a refresh, until a list arrives; the response handler then clears it and
 * raises the busy event and both static update events. Dispose is what detaches the response
 * handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using MVVM.Base;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;

namespace WirelessAudio.Views.SetupWizards
{
    public class WizardSocketCommands : IWizardSocketCommands, IDisposable
    {
        #region Fields and Props

        private readonly ISpeakerCommunicator _communicator;
       
        public event EventHandler IsBusyChanged;
        /// <summary>
        /// Static events are shared by every instance, so a list response on any instance reaches
        /// all subscribers.
        /// </summary>
        public static event UpdateAPListDelegate UpdateAPListEvent;
        public static event UpdateSpeakerDelegate UpdateSpeakerName;
        
        /// <summary>
        /// Starts true: the instance counts as busy until the first AP-list response arrives.
        /// </summary>
        private bool _isBusy = true;

        #endregion

        #region Constructors
        public WizardSocketCommands(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            _communicator.SpeakerResponseEventProvider.OnApListResponse += SpeakerResponseEventProvider_OnApListResponse;
            CurrentAPList = new ObservableCollection<IAccessPointModel>();
        }

        #endregion

        private void SpeakerResponseEventProvider_OnApListResponse(object response)
        {
            // Responses that are not an XElement are ignored, which leaves the list and the busy
            // flag unchanged.
            var ws = response as XElement;
            if (ws == null)
            {
                return;
            }
            // Invoke runs the whole rebuild on the application's dispatcher thread and blocks the
            // calling thread until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
                                                  {
                                                      CurrentAPList.Clear();
                                                      // Each ap descendant, at any depth and in document
                                                      // order, becomes one entry through the explicit
                                                      // conversion to AccessPointModel; a response with no
                                                      // ap elements leaves the list empty.
                                                      foreach (var item in ws.Descendants("ap"))
                                                      {
                                                          var apElement = (AccessPointModel)item;
                                                          CurrentAPList.Add(apElement);
                                                      }
														// Busy is cleared only after the list is complete;
														// listeners are then told in this order: busy
														// change, list update, speaker-name update.
														_isBusy = false;
                                                      if(IsBusyChanged != null)IsBusyChanged(null, EventArgs.Empty);
                                                      if (UpdateAPListEvent != null) UpdateAPListEvent();
                                                      if (UpdateSpeakerName != null) UpdateSpeakerName();
                                                  });
        }

        #region Commands

        #region CommandRefresh

        public ICommand CommandRequestApList
        {
            get { return _commandRefresh ?? (_commandRefresh = new Command(OnExecuteCommandRefresh)); }
        }

        private void OnExecuteCommandRefresh(object obj)
        {
        	// The flag is set and announced before the request is queued, so the response's later
        	// clearing comes after it.
        	_isBusy = true;
			if(IsBusyChanged != null)IsBusyChanged(null, EventArgs.Empty);
			_communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetApList(), ActionPriority.Normal, false);
        }

        private ICommand _commandRefresh;

        #endregion

        #region CurrentAPList
        public ObservableCollection<IAccessPointModel> CurrentAPList { get; set; }
		public bool IsBusy
		{
			get { return _isBusy; }
		}

        #endregion

        #region CommandConnect

		public ICommand CommandConnect
		{
            get { return _commandConnect ?? (_commandConnect = new Command(OnExecuteCommandConnect, OnCanExecuteCommandConnect)); }
		}

		/// <summary>
		/// Enables the command only for an access-point model, so a null or any other selection
		/// disables it.
		/// </summary>
		private bool OnCanExecuteCommandConnect(object obj)
		{
			return obj is IAccessPointModel;
		}

		private void OnExecuteCommandConnect(object obj)
		{
			var ap = obj as IAccessPointModel;
			if (ap == null)
			{
				return;
			}
			// For a locked network the password from GetPassword is sent with the index; for an
			// open one only the index is sent.
			if (ap.IsLocked)
			{
				ConnectSecuredAP(ap.Index, ap.GetPassword());
			}
			else
			{
				ConnectUnSecuredAP(ap.Index);
			}
		}
		private ICommand _commandConnect;
        #endregion
        #endregion

        /// <summary>
        /// Queues the same request as the refresh command but leaves IsBusy and IsBusyChanged
        /// untouched.
        /// </summary>
        public void RequestApList()
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetApList(), ActionPriority.Normal, false);
        }

        public void ConnectSecuredAP(string apIndex, string password)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetSecuredAp(apIndex, password),
                                                              ActionPriority.Normal, false);
        }
        public void ConnectUnSecuredAP(string apIndex)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAp(apIndex), ActionPriority.Normal, false);
        }

        public void ConnectAPManualy(string apssid, string password, string security)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetApManual(apssid, password, security), ActionPriority.Normal, false);
        }

        /// <summary>
        /// Detaches the response handler, so a disposed instance no longer rebuilds the list or
        /// raises events.
        /// </summary>
        public void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.OnApListResponse -= SpeakerResponseEventProvider_OnApListResponse;
        }

        public ISpeakerCommunicator GetCommunicator()
        {
            return _communicator;
        }
    }
}
