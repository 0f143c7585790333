/*
 * Speaker view model that caps volume at 30 and sets the master surround and group indices to 2
 * and 5. When delayed requests run, it also queues an LED status query to the speaker.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;

namespace WirelessAudio.ViewModels
{
    public class R7ViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 30;

        //----------------------------> Constructors <----------------------------//
        public R7ViewModel(ISpeakerCommunicator communicator)
            :
            base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 2;
            _masterGroupIndex    = 5;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void DelayedRequests(XElement x)
        {
            base.DelayedRequests(x);
            // Enqueued after the base class's delayed requests, so the LED query comes last in
            // this batch.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetLed(), ActionPriority.Normal, false);
        }

        public void SetInitialLEDStatus()
        {
        }
    }
}
