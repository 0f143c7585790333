using System;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// The model of data describing the key data holder for the fifth slide of the WiFi tutorial in Wizard
    /// </summary>
    public class MenuWiFiTutorialSlideFiveViewModel : BaseSlideViewModel, IDisposable
    {
        IWizardSocketCommands wizardController;
        private readonly ISocketService _socketService;
        private readonly IWizardLauncher _launcher;

        /// <summary>
        /// Creates the instance of MenuWiFiTutorialSlideFiveViewModel
        /// </summary>
        /// <param name="connectionModel">The object of ConnectionModel</param>
        /// <param name="navigationService">The object of NavigationService</param>
        public MenuWiFiTutorialSlideFiveViewModel(ViewModelBase connectionModel, INavigationService navigationService, ISocketService socketService, IWizardLauncher launcher)
            : base(connectionModel, navigationService)
        {
            _socketService = socketService;
            _launcher = launcher;
            wizardController =  socketService.GetWizardSocketCommands(ConnectionModel.IP);
        }

        private ICommand _commandDone;
        /// <summary>
        /// Gets the command for done the process
        /// </summary>
        public ICommand CommandDone
        {
            get
            {
                return _commandDone ?? (_commandDone = new Command(OnExecuteCommandConnect));
            }
        }

        private void OnExecuteCommandConnect(object obj)
        {
            _launcher.CloseCommand.Execute(EWizardNavigateRequest.SpeakerFound);
        }
                
        public void Dispose()
        {
        }
}
}
