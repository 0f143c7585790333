/*
 * Finds a speaker in the shared speaker list by network address and wraps its Communicator in
 * wizard socket commands. It also reports whether any speaker matches an address and exposes the
 * list itself.
 */
namespace WirelessAudio.Views.SetupWizards
{
    using IoC;
    using ViewModels;
    using System.Linq;
    using WirelessAudio.Devices;

    /// <summary>
    /// The socket service.
    /// </summary>
    public class SocketService : ISocketService
    {
        private SpeakerListViewModel _sleakerList;

        public SocketService(SpeakerListViewModel sleakerList)
        {
            _sleakerList = sleakerList;
        }

        /// <summary>
        /// The get wizard socket commands.
        /// </summary>
        /// <param name="IP">
        /// The ip.
        /// </param>
        /// <returns>
        /// The <see cref="IWizardSocketCommands"/>.
        /// </returns>
        public IWizardSocketCommands GetWizardSocketCommands(string IP) {
            var foundDevice = default(IDevice);
            lock (_sleakerList)
            {
                foundDevice = _sleakerList.Speakers.FirstOrDefault(
                    d => d.SpeakerIp == IP);
            }
            // Returns null when nothing matches; otherwise it returns a new WizardSocketCommands
            // on each call.
            return (foundDevice != null) ? new WizardSocketCommands(foundDevice.Communicator) : null;
        }

        public bool isDeviceFound(string IP)
        {
            return _sleakerList.Speakers.Any(device=>device.SpeakerIp == IP);
        }

        public SpeakerListViewModel GetSpeakerListViewModel()
        {
            return _sleakerList;
        }
    }
}
