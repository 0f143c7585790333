/*
 * View model for the hub detection step, offering three lazily built commands whose availability
 * depends on ConnectionModel.IsHubAvailable. Guide and Retry are enabled only while a hub is
 * available and Next only while none is, so the two groups are never enabled together.
 */
namespace WirelessAudio.Views.SetupWizards.Setup {
    using System.Windows.Input;
    using MVVM.Base;
    using PrimitivesMVVM;

    public class HubDetectionViewModel: BaseSlideViewModel {
        public HubDetectionViewModel(ViewModelBase connectionModel, INavigationService navigation) : base(connectionModel, navigation) { }

        private ICommand _commandGuide;
        /// <summary>
        /// The ?? caching gives every binding the same Command instance, built on the first read.
        /// </summary>
        public ICommand CommandGuide => _commandGuide ?? (_commandGuide = new Command(OnExecuteCommandGuide, CanExecuteCommandGuide));
        private bool CanExecuteCommandGuide(object obj) {
            return ConnectionModel.IsHubAvailable;
        }

        private void OnExecuteCommandGuide(object obj) {
            CommandNavigate.Execute(SlideTypes.Guide_SelectDeviceSlide);
        }

        private ICommand _commandRetry;
        public ICommand CommandRetry => _commandRetry ?? (_commandRetry = new Command(OnExecuteCommandRetry, CanExecuteCommandRetry));
        private bool CanExecuteCommandRetry(object obj) {
            return ConnectionModel.IsHubAvailable;
        }

        private void OnExecuteCommandRetry(object obj) {
            CommandNavigate.Execute(SlideTypes.Setup_AutoSearchSlide);
        }

        private ICommand _commandNext;

        public ICommand CommandNext => _commandNext ?? (_commandNext = new Command(OnExecuteCommandNext, CanExecuteCommandNext));

        /// <summary>
        /// Next leads to the same device selection slide as Guide, but from the no-hub state.
        /// </summary>
        private void OnExecuteCommandNext(object obj) {
            CommandNavigate.Execute(SlideTypes.Guide_SelectDeviceSlide);
        }

        private bool CanExecuteCommandNext(object obj) {
            return !ConnectionModel.IsHubAvailable;
        }
    }
}
