/*
 * Adds a LinkMate output-mode setting (variable or fixed) to the shared speaker view model, and
 * passes 30 to the base as the maximum volume. After the base's delayed requests run, it asks the
 * device for its LED state and output mode and subscribes to output-mode replies; Dispose removes
 * that subscription. A user toggle comes in through LinkMateOutputStatusCommand and goes to the
 * LinkMateOutputStatus setter, which shows a notice and sends the new mode. Device replies update
 * the same field directly and, for fixed output, set the shown volume to its maximum.
 */
using System;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Controllers;
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices
{
    public class LinkMateViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 30;

        /// <summary>
        /// True when the device reports variable output, as parsed in OnLinkMateOutputResponse;
        /// false means fixed.
        /// </summary>
        private bool _linkMateOutputStatus = false;
        /// <summary>
        /// This is just for invert the link output status checkbox state
        /// </summary>
        private bool _inevertedLinkMateOutputStatus = false;

        /// <summary>
        /// Holds the last fixed-output message; it is built only in the setter's false branch.
        /// </summary>
        private string sVolume = string.Empty;

        private ICommand _linkMateOutputStatusChangedCommand;

        public LinkMateViewModel(ISpeakerCommunicator communicator) : base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 0;
            _masterGroupIndex = 7;
        }

        public override void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.OnLinkMateOutputResponse -= OnLinkMateOutputResponse;

            base.Dispose();
        }

        protected override void DelayedRequests(XElement x)
        {
            base.DelayedRequests(x);

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetLed());
            // Subscribes before GetLinkMateOutput is queued, so the reply to that request reaches
            // OnLinkMateOutputResponse.
            _communicator.SpeakerResponseEventProvider.OnLinkMateOutputResponse += OnLinkMateOutputResponse;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetLinkMateOutput());
        }

        public bool InvertedLinkMateOutputStatus
        {
            get
            {
                return _inevertedLinkMateOutputStatus;
            }
            set
            {
                _inevertedLinkMateOutputStatus = value;
                OnPropertyChanged("InvertedLinkMateOutputStatus");
            }
        }

        public bool LinkMateOutputStatus
        {
            get { return _linkMateOutputStatus; }
            set
            {
                _linkMateOutputStatus = value;
                InvertedLinkMateOutputStatus = !_linkMateOutputStatus;

                // True means variable output. The fixed message puts the current
                // VolumeViewModel.Volume into the format string, read before any device reply
                // changes it.
                if (value)
                {
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, Resources.Common.LinkMateMessageVariable));
                }
                else
                {
                    sVolume = Resources.Common.LinkMateMessageFixed + "\n\n" + String.Format(Resources.Common.HTS_SID_MIX_VOLUME_IS_FIXED, VolumeViewModel.Volume);

                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, sVolume));
                }

                // Queued after the notice is created; the device's answer returns through
                // OnLinkMateOutputResponse.
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetLinkMateOutput(value));

                OnPropertyChanged("LinkMateOutputStatus");

            }
        }

        /// <summary>
        /// Writes the backing field directly instead of using the setter, so a device reply shows
        /// no notice and sends no SetLinkMateOutput back. Any value other than exactly "variable"
        /// counts as fixed.
        /// </summary>
        private void OnLinkMateOutputResponse(XElement parameter)
        {
            _linkMateOutputStatus = XmlServiceHelper.GetElementValue(parameter, "linkmateoutput") ==
                                   "variable";
            InvertedLinkMateOutputStatus = !_linkMateOutputStatus;

            // For fixed output the shown volume is set to the maximum locally rather than queried;
            // for variable output GetVolume re-reads the real level from the device.
            if (!_linkMateOutputStatus)
            {
                VolumeViewModel.Volume = VolumeViewModel.MaxVolumeLevel;
            }
            else
            {
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetVolume());
            }

            OnPropertyChanged("LinkMateOutputStatus");
        }

        public override ICommand ShowEqualizerCommand
        {
            get
            {
                // Each get builds a new command whose CanExecute is false, so any bound equalizer
                // control stays disabled.
                return new MVVM.Base.Command(p => { }, e => false);
            }
        }

        protected override void SetConnectionSource()
        {
            // Copies the current group state to the new source model and forwards its source
            // changes to OnSourceChangedEvent.
            _connectionSource = new SourceLinkMateViewModel(_communicator);
            _connectionSource.GroupStates = IsInGroup;
            _connectionSource.OnSourceChangedEvent += OnSourceChangedEvent;
        }

        public ICommand LinkMateOutputStatusCommand
        {
            get
            {
                if (_linkMateOutputStatusChangedCommand == null)
                {
                    _linkMateOutputStatusChangedCommand = new WirelessAudio.PrimitivesMVVM.RelayCommand(OnLinkMateOutputStatusChanged);
                }
                return _linkMateOutputStatusChangedCommand;
            }
            set
            {
                _linkMateOutputStatusChangedCommand = value;
            }
        }

        private void OnLinkMateOutputStatusChanged(object param)
        {
            // param must be a boxed bool; null or any other type throws InvalidCastException at
            // the cast.
            LinkMateOutputStatus = (bool)param; ;
        }
    }
}
