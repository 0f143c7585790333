/*
 * Configures BaseSpeakerViewModel for this speaker type with a volume ceiling of 30 and its own
 * master surround and group indices. It also adds an LED state query to the base class's delayed
 * requests.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices
{
    public class SpeakerM5ViewModel : BaseSpeakerViewModel
    {
        /// <summary>
        /// Passed to the base constructor as this speaker's maximum volume.
        /// </summary>
        private const int MaxVolume = 30;

        public SpeakerM5ViewModel(ISpeakerCommunicator communicator)
            : base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 2;
            _masterGroupIndex = 5;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void DelayedRequests(XElement x)
        {
            base.DelayedRequests(x);

            // The LED query is queued after the base class's delayed requests, so it goes behind
            // them in the request queue.
            _communicator.RequestsQueueManager.EnqueueRequest(
                RequestsFactoryUic.GetLed(),
                ActionPriority.Normal, false);
        }


        public void SetInitialLEDStatus()
        {

        }
    }
}
