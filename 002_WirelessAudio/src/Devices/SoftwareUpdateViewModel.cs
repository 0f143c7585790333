/*
 * Adds the device's network standby mode, as a two-way bound flag, to BaseSpeakerViewModel with a
 * volume ceiling of 50. After the base class's delayed requests run, the handler is subscribed and
 * the current mode is queried. A response updates the flag without sending anything back. A change
 * through the property or the command queues a set request and updates the inverted flag that the
 * view binds to.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace WirelessAudio.Devices
{
    public class SoftwareUpdateViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 50;
        private bool _softwareUpdateStandbyStatus;
        bool _inevertedSoftwareUpdateStandbyStatus;

        public SoftwareUpdateViewModel(ISpeakerCommunicator communicator)
            : base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 4;
            _masterGroupIndex = 8;
        }

        public void Dispose()
        {
            // Removes the handler that DelayedRequests added, before the base class releases its
            // own resources.
            _communicator.SpeakerResponseEventProvider.OnSoundbarNetworkStandbyResponse -= OnSoftwareUpdateStandbyResponse;
            base.Dispose();
        }

        protected override void DelayedRequests(XElement x)
        {
            base.DelayedRequests(x);
            // The handler is subscribed before the query is queued, so the response cannot arrive
            // unhandled.
            _communicator.SpeakerResponseEventProvider.OnSoundbarNetworkStandbyResponse += OnSoftwareUpdateStandbyResponse;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetNetworkStandByMode());
        }

        public bool InvertedSoftwareUpdateStandbyStatus
        {
            get { return _inevertedSoftwareUpdateStandbyStatus; }

            set
            {
                _inevertedSoftwareUpdateStandbyStatus = value;
                OnPropertyChanged("InvertedSoftwareUpdateStandbyStatus");
            }
        }

        public bool SoftwareUpdateStandbyStatus
        {
            get { return _softwareUpdateStandbyStatus; }

            set
            {
                _softwareUpdateStandbyStatus = value;
                // The inverted flag is updated here only. Responses handled in
                // OnSoftwareUpdateStandbyResponse do not change it.
                InvertedSoftwareUpdateStandbyStatus = !_softwareUpdateStandbyStatus;
                _communicator.RequestsQueueManager.EnqueueRequest(
                    RequestsFactoryUic.SetNetworkStandByMode(value),
                    ActionPriority.Normal, false);
                OnPropertyChanged("SoftwareUpdateStandbyStatus");
            }
        }

        private void OnSoftwareUpdateStandbyResponse(XElement parameter)
        {
            XElement element = parameter;
            if (element == null)
            {
                return;
            }

            // The mode is read from the first response element. The flag is true only when
            // networkstandbymode is "on".
            XElement response = element.Descendants("response").FirstOrDefault();
            // The backing field is written rather than the property, so a value reported by the
            // device is not sent back to it as a set request.
            _softwareUpdateStandbyStatus = XmlServiceHelper.GetElementValue(response, "networkstandbymode") == "on";
            OnPropertyChanged("SoftwareUpdateStandbyStatus");
        }


        private ICommand _softwareUpdateOutputStatusChangedCommand;
        public ICommand SoftwareUpdateOutputStatusCommand
        {
            get
            {
                if (_softwareUpdateOutputStatusChangedCommand == null)
                {
                    _softwareUpdateOutputStatusChangedCommand = new RelayCommand(OnSoftwareUpdateOutputStatusChanged);
                }
                return _softwareUpdateOutputStatusChangedCommand;
            }

            set
            {
                _softwareUpdateOutputStatusChangedCommand = value;
            }
        }



        private void OnSoftwareUpdateOutputStatusChanged(object param)
        {
            // The command parameter must be a boxed bool. A null or non-bool parameter throws
            // here.
            SoftwareUpdateStandbyStatus = (bool)param;
        }

    }
}
