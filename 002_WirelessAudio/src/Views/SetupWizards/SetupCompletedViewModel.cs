/*
 * View model for the setup-completed page that stores the shared model and the wizard launcher,
 * and exposes the launcher's close command for binding.
 */
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards
{
    public class SetupCompletedViewModel : ViewModelBase
    {
        private ViewModelBase _model;
        private IWizardLauncher _launcher;
        public SetupCompletedViewModel(ViewModelBase model, IWizardLauncher launcher)
        {
            _model = model;
            _launcher = launcher;
        }
        /// <summary>
        /// Reads the launcher's command on every get instead of copying it once.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _launcher.CloseCommand; }
        }
    }
}
