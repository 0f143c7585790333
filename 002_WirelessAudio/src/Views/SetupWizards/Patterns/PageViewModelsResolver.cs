using System;
using System.Collections.Generic;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.SetupWizards.AddSpeaker;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Views.SetupWizards.Setup;
using WirelessAudio.Views.SetupWizards.SetupGuide;
using WirelessAudio.Views.SetupWizards.SingleSpeakerSetup;

namespace WirelessAudio.Views.SetupWizards.Patterns
{
    public class PageViewModelsResolver : IViewModelsResolver
    {
        private ConnectionChoiseViewModel _singleSpeaker_ConnectionChoice;
        private WiFiThirdSlideViewModel _WiFiThirdSlide;
        private WiFiNewSpeakerView _WiFiNewSpeaker;
        private WiFiNewSpeakerView _WiFiSetupCompleted;

        private readonly Dictionary<SlideTypes, Func<object, ViewModelBase>> _pageMVs =
            new Dictionary<SlideTypes, Func<object, ViewModelBase>>();

        public PageViewModelsResolver(ISocketService socketService, IWizardLauncher launcher, INavigationService navigation, ViewModelBase model)
        {
            _pageMVs.Add(SlideTypes.HubSearchSlide,
                parameter => new BaseSearchViewModel(model, navigation, SlideTypes.SetupCompleted, SlideTypes.Setup_HubDetectionSlide));
            _pageMVs.Add(SlideTypes.Setup_SearchTypeASlide,
                parameter => new AutoSearchTypeAViewModel(model, navigation));

            _pageMVs.Add(SlideTypes.Setup_HubDetectionSlide,
                parameter => new HubDetectionViewModel(model, navigation));
                #region SetupGuide

            _pageMVs.Add(SlideTypes.Guide_SelectDeviceSlide, parameter => new SelectDeviceViewModel(model, navigation)); 
            _pageMVs.Add(SlideTypes.Guide_ConnectAsDevice,parameter => new BaseSlideViewModel(model, navigation));
            #endregion
            #region Setup


            _pageMVs.Add(SlideTypes.Setup_SelectDeviceSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Setup_WirelessInstructionsSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Setup_WiredInstructionsSlide,
                parameter => new WiredInstructionsSliedView(model, navigation));
            _pageMVs.Add(SlideTypes.Setup_CompleteStatusSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Setup_SetupCancelledSlide, parameter => new BaseSlideViewModel(model, navigation));
            #endregion

            #region SingleSpeaker
                _pageMVs.Add(SlideTypes.SS_ConnectionChoice, parameter => GetViewModelFor_SingleSpeaker_ConnectionChoice(model, navigation, parameter));
            #endregion
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage1, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage2,
                            parameter => Get_WiFiThirdSlide(model, navigation, socketService,parameter));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage2_TypeB,
                 parameter => new WiFiThirdTypeBSlideViewModel(model, navigation, socketService));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage3,
                parameter => new WiFiFourthViewModel(model, navigation,socketService));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage3_TypeB,
               parameter => new WiFiFourthTypeBViewModel(model, navigation, socketService));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage4,
                parameter => new WiFiFifthViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioConnectingSetupPage, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioCompletedSetupPage,parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WiFi_NotConnected, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WiFi_TutorialSlideThree, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WiFi_TutorialSlideFour, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WiFi_TutorialSlideFive,
                parameter => new WiFiTutorialSlideFiveViewModel(model, navigation,socketService,launcher));
            _pageMVs.Add(SlideTypes.HWPlus_ConnectedAsWireless, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.HWPlus_ConnectedWireless, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Menu_TutorialSlideFive, parameter => new MenuWiFiTutorialSlideFiveViewModel(model, navigation, socketService, launcher));
            _pageMVs.Add(SlideTypes.WifiAudioInitialSetupPage, parameter => new WiFiAudioInitialSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Guide_CompleteStatusHW_ConnectedWireless, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Failed_WifAudioSetup, 
                parameter => new WifiSetupFailedViewModel(model, navigation, socketService, launcher));
            _pageMVs.Add(SlideTypes.WifiAudioNewSpeaker,
                parameter => Get_WiFiNewSpeaker(model, navigation, socketService, parameter));
            _pageMVs.Add(SlideTypes.WifiAudioSetupCompleted,
                parameter => Get_WiFiSetupCompleted(model, navigation, socketService, launcher, parameter));
            _pageMVs.Add(SlideTypes.RetryConnectionSlide, parameter => new RetryConnectViewModel(model, navigation, socketService, launcher));
            _pageMVs.Add(SlideTypes.WifiCantJoinNetwork,parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioMenuSetupCompleted, parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage, parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiTestMode, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.CompleteSlide, parameter => new AddSpeakerViewModel(model, navigation));
            #region Settings
            _pageMVs.Add(SlideTypes.SelectDeviceSlide, parameter => new AddSpeakerSelectDeviceViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.InstructionsSlide, parameter => new AddSpeakerInstructionsViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.AddSpeakerSlide, parameter => new AddSpeakerSearchViewModel(model, navigation, launcher));
            _pageMVs.Add(SlideTypes.SetupCompleted, parameter => new SetupCompletedViewModel(model, launcher));
            #endregion
        }

        private ConnectionChoiseViewModel GetViewModelFor_SingleSpeaker_ConnectionChoice(ViewModelBase connectionModel, INavigationService navigation, object parameter)
        {
            SlideTypes how = SlideTypes.Guide_SelectDeviceSlide;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;

            return _singleSpeaker_ConnectionChoice ?? (_singleSpeaker_ConnectionChoice = new ConnectionChoiseViewModel(connectionModel, navigation, how));
        }


        public ViewModelBase GetViewModelInstance(SlideTypes type, object args)
        {

            if (this._pageMVs.ContainsKey(type))
            {
                return this._pageMVs[type](args);
            }

            return null;
        }

        private WiFiThirdSlideViewModel Get_WiFiThirdSlide(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, object parameter)
        {
                SlideTypes how = SlideTypes.WifiAudioSelectSetupPage2;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;
            return new WiFiThirdSlideViewModel(connectionModel, navigation, socketService, how);
        }

        private WiFiNewSpeakerView Get_WiFiNewSpeaker(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, object parameter)
        {
            SlideTypes how = SlideTypes.WifiAudioSelectSetupPage2;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;
            return new WiFiNewSpeakerView(connectionModel, navigation, socketService, how); 
        }
        private WifiSetupCompletedViewModel Get_WiFiSetupCompleted(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService,IWizardLauncher launcher, object parameter)
        {
            SlideTypes how = SlideTypes.Not_ConnectedWiFi;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;
            return new WifiSetupCompletedViewModel(connectionModel, navigation, socketService, launcher, how);
        }
    }
}
