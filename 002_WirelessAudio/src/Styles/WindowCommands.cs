/*
 * Supplies a shared, static command for closing windows. It first restores the main window and
 * resets state on the main view model, whatever the parameter. It then acts only when the
 * parameter is a Window: the sound-feedback settings window (titled Menu_Settings_SpeakerSettings_SoundFeedback)
 * first cancels sound feedback on every speaker its page saved a value for, and then the window closes.
 */
namespace WirelessAudio.Styles
{
    using WirelessAudio.DMS.ViewModels;
    using WirelessAudio.PrimitivesMVVM;
    using System.Windows;
    using System.Windows.Input;
    using WirelessAudio.Devices;
	using WirelessAudio.ViewModels;

    public class WindowCommands
    {
        /// <summary>
        /// Closes window
        /// </summary>
        public static ICommand CloseCommand = new STARelayCommand(new System.Action<object>(ExecuteCloseCommand));

        /// <summary>
        /// Executes the Close command
        /// </summary>
        /// <param name="parameter">The parameter to be passed.</param>
        private static void ExecuteCloseCommand(object parameter)
        {            
            // Runs before the parameter checks, so even a null or non-window parameter still makes
            // the main window visible and calls DisposeAddedSpeaker.
            if (MainViewModel.Instance != null && MainViewModel.Instance.MainAppInstance != null)
            {
                MainViewModel.Instance.MainAppInstance.Visibility = Visibility.Visible;
                MainViewModel.Instance.IsFirstTime = false;
                MainViewModel.Instance.DisposeAddedSpeaker();
            }

            if (parameter == null)
            {
                return;
            }

            var window = parameter as Window;

            if (window == null)
            {
                return;
            }

            if (window.Title == WirelessAudio.Resources.Common.Menu_Settings_SpeakerSettings_SoundFeedback)
            {
                // Only the speakers the page saved a value for (grouped ones too) are cancelled: one found
                // later and never shown has none, so its cancel would send the default off.
                foreach (IDevice device in ((SettingsViewModel)window.DataContext)._initialStatusSaved)
                {
                    if (device != null)
                    {
                        BaseSpeakerViewModel current = device as BaseSpeakerViewModel;
                        if (current != null && current.CancelSoundFeedBackStatusCommand.CanExecute(null))
                        {
                            current.CancelSoundFeedBackStatusCommand.Execute(null);
                        }
                    }
                }
            }

            // Closes only after any feedback cancellations have run.
            window.Close();
        }
    }
}
