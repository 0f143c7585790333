/*
 * Adds a menu-visibility flag and an equalizer command to the Rhapsody player view model. ShowMenu
 * raises its own change notification. The equalizer command first closes the menu and then queues
 * the equalizer request through the inherited SendRequest.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class NapsterPlayerViewModel : RhapsodyPlayerViewModel
    {
        private bool _showMenu;
        private ICommand _napEqualizerCommand;

        public NapsterPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName) : base(volumeViewModel, serviceName)
        {
        }

        public bool ShowMenu
        {
            get { return _showMenu; }
            set
            {
                _showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }

        public ICommand NapEqualizerCommand
        {
            get
            {
                return _napEqualizerCommand ??
                       (_napEqualizerCommand = new RelayCommand(e =>
                       {
                           // The menu is hidden before the request is queued, so it closes whether
                           // or not the device answers.
                           ShowMenu = false;
                           SendRequest(CPMRequestFactory.AddEqualizer());
                       }));
            }
        }
    }
}
