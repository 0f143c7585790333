/*
 * Disposable wizard navigation: callers go to a SlideTypes slide directly or by command, and
 * listen on OnNavigated.
 */
using System;
using System.Windows;
using System.Windows.Input;

using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards
{  
    public interface INavigationService:IDisposable
    {
        event EventHandler<WizardNavigationEventArgs> OnNavigated;

        /// <summary>
        /// Arguments default to null when the target slide needs none.
        /// </summary>
        void Navigate(SlideTypes uri, object args = null);

     
        ICommand CommandNavigate { get; }
    }
}
