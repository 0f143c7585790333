/*
 * Adds a network standby setting to the shared speaker view model for a soundbar, and passes 50 to
 * the base as the maximum volume. After the base's delayed requests, it subscribes to standby
 * replies, then queues requests for the standby mode and the LED state. Dispose removes that
 * subscription before calling the base. A user toggle comes in through SoundBarOutputStatusCommand
 * and goes to the SoundbarNetworkStandbyStatus setter, which may show a toast and sends the new
 * mode. Device replies update the same field without sending anything back.
 */
using System.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Controllers;
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Helpers;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Models;

namespace WirelessAudio.Devices
{
    public class SoundBarViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 50;

        /// <summary>
        /// True when the device reports "on" for networkstandbymode.
        /// </summary>
        private bool _soundbarNetworkStandbyStatus = false;

        /// <summary>
        /// This is just for invert the Soundbar Network Standby status 
        /// </summary>
        private bool _inevertedSoundbarNetworkStandbyStatus = false;

        private ICommand _soundbarOutputStatusChangedCommand;

        public SoundBarViewModel(ISpeakerCommunicator communicator) : base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 4;
            _masterGroupIndex = 8;
        }

        public void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.OnSoundbarNetworkStandbyResponse -= OnSoundbarNetworkStandbyResponse;
            base.Dispose();
        }

        protected override void DelayedRequests(XElement x)
        {
            base.DelayedRequests(x);
            _communicator.SpeakerResponseEventProvider.OnSoundbarNetworkStandbyResponse += OnSoundbarNetworkStandbyResponse;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetNetworkStandByMode());

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetLed());
        }

        public bool InvertedSoundbarNetworkStandbyStatus
        {
            get
            {
                return _inevertedSoundbarNetworkStandbyStatus;
            }
            set
            {
                _inevertedSoundbarNetworkStandbyStatus = value;
                OnPropertyChanged("InvertedSoundbarNetworkStandbyStatus");
            }
        }

        public bool SoundbarNetworkStandbyStatus
        {
            get
            {
                return _soundbarNetworkStandbyStatus;
            }
            set
            {
                _soundbarNetworkStandbyStatus = value;
                // Turning standby off shows a 5000 ms toast near the horizontal middle of the work
                // area. For a work area whose Right is 1920, x = 960 - 120 = 840, and y is fixed
                // at 260.
                if (!value)
                {
                    System.Windows.Rect workingArea = System.Windows.SystemParameters.WorkArea;
                    int x = (int)(workingArea.Right / 2) - 120;
                    PopUpFactory.ToastMessage(Resources.Common.HTS_SID_NETWROK_STANDBY_ALLOWS_APP_WIRELESS_SOUNDBAR, 5000, x, 260);


                }
                InvertedSoundbarNetworkStandbyStatus = !_soundbarNetworkStandbyStatus;
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetNetworkStandByMode(value));
                OnPropertyChanged("SoundbarNetworkStandbyStatus");
            }
        }

        /// <summary>
        /// Soundbar Network Standby mode response
        /// </summary>
        /// <param name="parameter"></param>
        private void OnSoundbarNetworkStandbyResponse(XElement parameter)
        {
            // Bypasses the setter, so a reply shows no toast and sends no SetNetworkStandByMode
            // back. A null reply is ignored.
            var xmlService = parameter;
            if (xmlService == null)
                return;

            // Takes the first <response> element below the reply; any value other than exactly
            // "on" is treated as off.
            XElement res = xmlService.Descendants("response").FirstOrDefault();

            _soundbarNetworkStandbyStatus = XmlServiceHelper.GetElementValue(res, "networkstandbymode") ==
                    "on";
            InvertedSoundbarNetworkStandbyStatus = !_soundbarNetworkStandbyStatus;

            OnPropertyChanged("SoundbarNetworkStandbyStatus");
        }

        public ICommand SoundBarOutputStatusCommand
        {
            get
            {
                if (_soundbarOutputStatusChangedCommand == null)
                {
                    _soundbarOutputStatusChangedCommand = new WirelessAudio.PrimitivesMVVM.RelayCommand(OnSoundBarOutputStatusChanged);
                }
                return _soundbarOutputStatusChangedCommand;
            }
            set
            {
                _soundbarOutputStatusChangedCommand = value;
            }
        }

        private void OnSoundBarOutputStatusChanged(object param)
        {
            // param must be a boxed bool; null or another type throws at the cast.
            SoundbarNetworkStandbyStatus = (bool)param; ;
        }
    }
}
