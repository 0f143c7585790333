/*
 * Gives the framework element that shows a given slide type.
 */
using System.Windows;

namespace WirelessAudio.Views.SetupWizards.Interfaces
{
    public interface IViewResolver
    {
        FrameworkElement GetViewInstance(SlideTypes type);
    }
}
