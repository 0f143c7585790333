/*
 * Speaker view model that caps volume at 30 and sets the master surround and group indices to 2
 * and 5. Dispose and DelayedRequests add nothing to the base class.
 */
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;

namespace WirelessAudio.ViewModels
{
    public class R5ViewModel : BaseSpeakerViewModel
    {
        /// <summary>
        /// Passed to the base class as the top of this model's volume range.
        /// </summary>
        private const int MaxVolume = 30;

        //----------------------------> Constructors <----------------------------//
        public R5ViewModel(ISpeakerCommunicator communicator)
            :
            base(communicator, MaxVolume)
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
        }
    }
}
