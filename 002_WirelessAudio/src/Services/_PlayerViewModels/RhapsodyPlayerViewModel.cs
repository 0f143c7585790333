/*
 * Base player view model whose only addition is choosing the service icon from the service name;
 * subclasses such as the Anghami player can set a different icon afterwards.
 */
using System;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class RhapsodyPlayerViewModel : Services._ServiceBase.Player.BasePlayerViewModel
    {
        public RhapsodyPlayerViewModel(IVolumeViewModel volumeViewModel, String serviceName) : base(volumeViewModel, serviceName)
        {
            setServiceIcon(serviceName);
        }

        private void setServiceIcon(String svcName)
        {
            // Five names map to fixed files, and any other name is lower-cased into the path; for
            // example, "Rhapsody" gives /Resources/Images/icon_source_rhapsody_01.png. A null name
            // falls to default, where ToLower throws.
            switch (svcName)
            {
                case "iHeartRadio":
                    _serviceIcon = "/Resources/Images/icon_source_iheart_01.png";
                    break;
                case "BugsMusic":
                    _serviceIcon = "/Resources/Images/icon_source_bugs_01.png";
                    break;
                case "JB HI-FI Now":
                    _serviceIcon = "/Resources/Images/icon_source_jb_music_01.png";
                    break;
                case "MTV Music":
                    _serviceIcon = "/Resources/Images/icon_source_mtv_01.png";
                    break;
                case "Beats Music":
                    _serviceIcon = "/Resources/Images/icon_source_beats_music_01.png";
                    break;
                default:
                    _serviceIcon = "/Resources/Images/icon_source_" + svcName.ToLower() + "_01.png";
                    break;
                
            }
        }
    }
}
