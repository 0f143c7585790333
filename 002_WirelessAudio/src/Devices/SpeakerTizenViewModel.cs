/*
 * Speaker view model that hands its communicator and a maximum volume of 100 to the base class and
 * sets two inherited group index fields in the constructor. Dispose only defers to the base.
 */
using System.IO.Ports;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Logging;
using WirelessAudio.Properties;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Devices
{
    public class SpeakerTizenViewModel : BaseSpeakerViewModel
    {
        private const int MaxVolume = 100;

        public SpeakerTizenViewModel(ISpeakerCommunicator communicator)
            : base(communicator, MaxVolume)
        {
            _masterSurroundIndex = 9;
            _masterGroupIndex = 10;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
