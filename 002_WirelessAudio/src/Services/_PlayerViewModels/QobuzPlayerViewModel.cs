/*
 * Gives the Qobuz service its own player type; it only forwards the volume view model and service
 * name to the Rhapsody base.
 */
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class QobuzPlayerViewModel : RhapsodyPlayerViewModel
    {
        public QobuzPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
            : base(volumeViewModel, serviceName)
        {

        }
    }
}
