/*
 * The Bugs player under another type, inheriting its favourite, menu, equalizer and icon handling
 * unchanged.
 */
using System;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class JukePlayerViewModel : BugsPlayerViewModel
    {
        public JukePlayerViewModel(IVolumeViewModel volumeViewModel, String serviceName) : base(volumeViewModel, serviceName)
        {

        }
    }
}
