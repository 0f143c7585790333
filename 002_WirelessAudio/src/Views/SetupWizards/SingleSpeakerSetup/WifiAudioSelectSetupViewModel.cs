/*
 * View model for the setup-method page, offering one command that picks the next wizard slide. The
 * choice rests on IsAutoFailed from BaseSlideViewModel. The command parameter is passed on to
 * whichever slide is chosen.
 */
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WifiAudioSelectSetupViewModel: BaseSlideViewModel
    {
        public WifiAudioSelectSetupViewModel(ViewModelBase connectionModel, INavigationService navigationService)
                                            : base(connectionModel, navigationService)
        {
        }

        private ICommand _commandResolveNavigate;
        public ICommand CommandResolveNavigate
        {
            get
            {
                return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate));
            }
        }

        /// <summary>
        /// If automatic setup has not failed, the wizard continues to the third slide. If it has
        /// failed, the wizard goes to the new-speaker slide instead. In both cases obj is forwarded
        /// unchanged.
        /// </summary>
        private void OnExecuteCommandResolveNavigate(object obj)
        {
            if (!IsAutoFailed)
            {
                Navigate(SlideTypes.SingleSpeaker_WiFiThirdSlide, obj);

            }
            else
            {
                Navigate(SlideTypes.WiFiNewSpeaker, obj);
            }
        }
    }
}
