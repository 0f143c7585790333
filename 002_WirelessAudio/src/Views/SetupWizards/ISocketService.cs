/*
 * Hands out wizard socket commands per IP, checks whether a device was found, and supplies the
 * speaker list.
 */
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.SetupWizards
{
    public interface ISocketService
    {
        IWizardSocketCommands GetWizardSocketCommands(string IP);
        bool isDeviceFound(string IP);

        SpeakerListViewModel GetSpeakerListViewModel();
    }
}
