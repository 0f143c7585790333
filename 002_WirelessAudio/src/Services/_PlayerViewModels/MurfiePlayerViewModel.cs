/*
 * A player view model that reuses RhapsodyPlayerViewModel unchanged, passing the volume view model
 * and service name straight to it.
 */
using WirelessAudio.ViewModels;

// ReSharper disable once CheckNamespace
namespace WirelessAudio.Services._PlayerViewModels
{
    public class MurfiePlayerViewModel : RhapsodyPlayerViewModel
    {
        public MurfiePlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
            : base(volumeViewModel, serviceName)
        {
        }
    }
}
