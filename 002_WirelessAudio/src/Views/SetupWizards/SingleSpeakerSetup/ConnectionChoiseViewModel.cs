using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// The model of data describing the represenation of ConnectionChoiceSlide.xaml
    /// </summary>
    public class ConnectionChoiseViewModel : BaseSlideViewModel
    {
        /// <summary>
        /// Creates the instance of ConnectionChoiseViewModel
        /// </summary>
        /// <param name="connectionModel">The object of ConnectionModel</param>
        /// <param name="navigation">The object of INavigationService</param>
        public ConnectionChoiseViewModel(ViewModelBase connectionModel, INavigationService navigation, SlideTypes sender)
            : base(connectionModel, navigation)
        {
            SlideForBackNavigtion = sender;
        }

        /// <summary>
        /// Gets or sets slide for back 
        /// </summary>
        public SlideTypes SlideForBackNavigtion { get; set; }

        private ICommand _commandResolveNavigate;
        /// <summary>
        /// Gets the command for resolve navigate
        /// </summary>
        public ICommand CommandResolveNavigate
        {
            get
            {
                return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate));
            }
        }

        private void OnExecuteCommandResolveNavigate(object obj)
        {
            switch (ConnectionModel.ConnectionType)
            {
                case Models.Enums.EConnectionType.Wired:
                    CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiredInstructionsSlide);
                    break;
                case Models.Enums.EConnectionType.WPS:
                    CommandNavigate.Execute(SlideTypes.SingleSpeaker_WPSInstructionsSlide);
                    break;
                case Models.Enums.EConnectionType.WiFi:
                    CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiFirstSlide);
                    break;
            }
        }
    }
}
