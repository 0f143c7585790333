/*
 * Pairs a target device with an object id so both can travel as one command argument. Both values
 * are fixed in the constructor and exposed read-only.
 */
using WirelessAudio.Devices;

namespace WirelessAudio.Services.Devices
{
    public class SelectSpeakerMenuItemCommandArgs
    {
        private readonly IDevice _targetDevice;
        private readonly string _objectId;

        public SelectSpeakerMenuItemCommandArgs(IDevice targetDevice, string objectId)
        {
            _targetDevice = targetDevice;
            _objectId = objectId;
        }

        public IDevice TargetDevice
        {
            get
            {
                return _targetDevice;
            }
        }

        public string ObjectID
        {
            get
            {
                return _objectId;
            }
        }
    }
}
