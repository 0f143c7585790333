/*
 * Module contract that finds a speaker communicator from a MAC string and exposes a start command.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.ViewModels
{
    public interface IWirelessAudioModule
    {
        ISpeakerCommunicator FindeCommunicatorByMAC(string MAC);
        ICommand StartModuleCommand { get; }
    }
}
