using System.Windows;
using System.Windows.Controls;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SplashScreen
{
    /// <summary>
    /// View model for the splash screen, with no state or behaviour of its own.
    /// </summary>
    public class SplashScreenViewModel : ViewModelBase
    {
        public SplashScreenViewModel()
        {
        }
    }
}
