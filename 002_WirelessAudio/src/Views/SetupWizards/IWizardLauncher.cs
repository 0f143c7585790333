/*
 * Opens the setup wizard on a chosen slide and signals shutdown through OnWizardShutDown.
 */
using WirelessAudio.Views.SetupWizards.Interfaces;
using  System;
using System.Windows.Input;
using  WirelessAudio.Services;

namespace WirelessAudio.Views.SetupWizards
{
    public interface IWizardLauncher
    {
        /// <summary>
        /// When no slide is given, the wizard opens on Setup_AutoSearchSlide.
        /// </summary>
        void Show(SlideTypes firstSlide = SlideTypes.Setup_AutoSearchSlide);

        event EventHandler<WizardShutDownEvetArgs> OnWizardShutDown;


        ICommand CloseCommand { get; }
    }
}
