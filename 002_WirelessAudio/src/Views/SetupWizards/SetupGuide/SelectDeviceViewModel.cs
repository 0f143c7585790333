/*
 * View model for the device-selection step. Its command is created lazily, picks the next slide
 * and passes it to the inherited CommandNavigate. A reachable hub takes precedence over the
 * command argument; otherwise the argument chooses between the Wi-Fi tutorial and the connection
 * choice.
 */
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SetupGuide
{
    public class SelectDeviceViewModel : BaseSlideViewModel
    {
        #region Fields

        private ICommand _commandResolveNavigate;

        #endregion //Fields

        #region Constructors

        public SelectDeviceViewModel(ViewModelBase connectionModel, INavigationService navigation) : base(connectionModel, navigation)
        {
        }

        #endregion //Constructors

        #region Infrastructure

        public ICommand CommandResolveNavigate
        {
            get { return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate)); }
        }

        /// <summary>
        /// The hub check comes first, so obj is cast only when no hub is available; in that branch
        /// a null or non-SlideTypes argument throws.
        /// </summary>
        private void OnExecuteCommandResolveNavigate(object obj)
        {
            if (ConnectionModel.IsHubAvailable)
            {
                CommandNavigate.Execute(SlideTypes.Guide_FirstSlide);
            }
            else if (SlideTypes.Not_ConnectedWiFi == (SlideTypes) obj)
            {
                CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiInitTutorial);
            }
            else
            {
                CommandNavigate.Execute(SlideTypes.SingleSpeaker_ConnectionChoice);
            }
        }
        #endregion //Infrastructure
    }
}
