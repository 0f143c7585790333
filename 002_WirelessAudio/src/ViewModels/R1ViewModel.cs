/*
 * Speaker view model that caps volume at 30 and sets the master surround and group indices to 2
 * and 5. In addition to the base delayed requests, it asks the speaker for its LED state.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;

namespace WirelessAudio.ViewModels
{
    public class R1ViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 30;

        //----------------------------> Constructors <----------------------------//
        public R1ViewModel(ISpeakerCommunicator communicator)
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
            // Queued at normal priority, after the base class has queued its own delayed requests,
            // so the LED query is added last.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetLed(), ActionPriority.Normal, false);
        }
    }
}
