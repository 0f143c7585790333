/*
 * Backs a tutorial slide whose Done command asks the socket service for the current speaker list.
 * If any speaker is listed, the command closes the wizard through the launcher with SpeakerFound.
 * Otherwise it moves on to the single-speaker Wi-Fi initial setup slide. The constructor also gets
 * the wizard socket commands for the connection's IP.
 */
using WirelessAudio.PrimitivesMVVM;
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.ExtensionMethods;
using WirelessAudio.Helpers;
using WirelessAudio.DMS;
using System;
using WirelessAudio.Devices;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Views.SetupWizards.Setup;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiTutorialSlideFiveViewModel : BaseSlideViewModel , IDisposable
    {
        #region Ctor
        private IWizardSocketCommands wizardController;
        private readonly ISocketService _socketService;
        private readonly IWizardLauncher _launcher;
        public WiFiTutorialSlideFiveViewModel(ViewModelBase connectionModel, INavigationService navigationService, ISocketService socketService, IWizardLauncher launcher)
            : base(connectionModel, navigationService)
        {
            _socketService = socketService;
            _launcher = launcher;
            // The base constructor has already run at this point, so ConnectionModel is set when
            // its IP is read here.
            wizardController = socketService.GetWizardSocketCommands(ConnectionModel.IP);
        }
        #endregion Ctor

        #region Commands

        private ICommand _commandDone;

        public ICommand CommandDone
        {
            get
            {
                // The command is built on first access and then cached, so every binding gets the
                // same instance.
                return _commandDone ?? (_commandDone =
                  new MVVM.Base.Command(OnExecuteCommandConnect));
            }
        }
    
        void OnExecuteCommandConnect(object obj)
        {
            var slvm = _socketService.GetSpeakerListViewModel();
            // Any speaker counts as found. With an empty list the method goes on to the setup
            // slide.
            if (slvm.Speakers.Count > 0)
            {
                _launcher.CloseCommand.Execute(EWizardNavigateRequest.SpeakerFound);
                return;
            }
            CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup);
        }
        

        #endregion  Commands
        #region Dispose

        public void Dispose()
        {

        }

        #endregion Dispose
    } 
}
