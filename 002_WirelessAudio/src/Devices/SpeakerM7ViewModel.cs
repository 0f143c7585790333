/*
 * Reuses all of SpeakerM5ViewModel's behaviour and only sets its own master surround and group
 * index values.
 */
using WirelessAudio.Controllers;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.Devices
{
    public class SpeakerM7ViewModel : SpeakerM5ViewModel
    {
        public SpeakerM7ViewModel(ISpeakerCommunicator communicator)
            : base(communicator)
        {
            _masterSurroundIndex = 3;
            _masterGroupIndex = 6;
        }
    }
}
