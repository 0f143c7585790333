/*
 * Builds the view model for each setup-wizard slide from a table of factories keyed by slide type.
 * The socket service, wizard launcher, navigation service and shared model given to the
 * constructor are captured by those factories. Callers pass a slide type and an optional argument
 * to GetViewModelInstance. For a few slides, that argument is read as a SlideTypes value that is
 * handed to the view model, with a fixed default when it is null or of another type. Most
 * factories build a new view model on each request, but the connection-choice view model is built
 * once and then reused. Unknown slide types give null.
 */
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
        /// <summary>
        /// Cache for the connection-choice view model, filled on its first request. From then on
        /// the same instance is returned, and later arguments are ignored.
        /// </summary>
        private ConnectionChoiseViewModel _singleSpeaker_ConnectionChoice;
        private WiFiThirdSlideViewModel _WiFiThirdSlide;
        private WiFiNewSpeakerView _WiFiNewSpeaker;
        private WiFiNewSpeakerView _WiFiSetupCompleted;

        /// <summary>
        /// Maps each slide type to a factory that receives the argument passed to
        /// GetViewModelInstance. Entries are added with Dictionary.Add, which throws
        /// ArgumentException on a repeated key, so registering one slide type twice makes the
        /// constructor throw.
        /// </summary>
        private readonly Dictionary<SlideTypes, Func<object, ViewModelBase>> _pageMVs =
            new Dictionary<SlideTypes, Func<object, ViewModelBase>>();

        /// <summary>
        /// The four dependencies are captured by the lambdas below. Every view model built later
        /// therefore shares these same instances rather than copies made per page.
        /// </summary>
        public PageViewModelsResolver(ISocketService socketService, IWizardLauncher launcher, INavigationService navigation, ViewModelBase model)
        {
            // This search view model is handed two fixed slide types, SetupCompleted and
            // Setup_HubDetectionSlide, here rather than reading them from the request argument.
            _pageMVs.Add(SlideTypes.Setup_AutoSearchSlide,
                parameter => new BaseSearchViewModel(model, navigation, SlideTypes.SetupCompleted, SlideTypes.Setup_HubDetectionSlide));
            _pageMVs.Add(SlideTypes.Setup_AutoSearchSlideTypeA,
                parameter => new AutoSearchTypeAViewModel(model, navigation));

            _pageMVs.Add(SlideTypes.Setup_HubDetectionSlide,
                parameter => new HubDetectionViewModel(model, navigation));
                #region SetupGuide

            _pageMVs.Add(SlideTypes.Guide_SelectDeviceSlide, parameter => new SelectDeviceViewModel(model, navigation)); 
            _pageMVs.Add(SlideTypes.Guide_FirstSlide,parameter => new BaseSlideViewModel(model, navigation));
            #endregion
            #region Setup


            _pageMVs.Add(SlideTypes.SingleSpeaker_WPSInstructionsSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiFirstSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiredInstructionsSlide,
                parameter => new WiredInstructionsSliedView(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlide, parameter => new BaseSlideViewModel(model, navigation));
            #endregion

            #region SingleSpeaker
                // Goes through the caching helper, so every request for this slide returns the
                // first instance built, with the slide type chosen on that first request.
                _pageMVs.Add(SlideTypes.SingleSpeaker_ConnectionChoice, parameter => GetViewModelFor_SingleSpeaker_ConnectionChoice(model, navigation, parameter));
            #endregion
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage1, parameter => new BaseSlideViewModel(model, navigation));
            // The argument may carry a SlideTypes value that the helper passes on to the view
            // model. Otherwise SingleSpeaker_WiFiThirdSlide is used, and a new view model is built
            // on every request.
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiThirdSlide,
                            parameter => Get_WiFiThirdSlide(model, navigation, socketService,parameter));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide,
                 parameter => new WiFiThirdTypeBSlideViewModel(model, navigation, socketService));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiFourthSlide,
                parameter => new WiFiFourthViewModel(model, navigation,socketService));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiFourthTypeBSlide,
               parameter => new WiFiFourthTypeBViewModel(model, navigation, socketService));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiFifthSlide,
                parameter => new WiFiFifthViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiSecondSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideTwo,parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.Not_ConnectedWiFi, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideThree, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideFour, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideFive,
                parameter => new WiFiTutorialSlideFiveViewModel(model, navigation,socketService,launcher));
            _pageMVs.Add(SlideTypes.Guide_SecondSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiInitTutorial, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlideFive, parameter => new MenuWiFiTutorialSlideFiveViewModel(model, navigation, socketService, launcher));
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup, parameter => new WiFiAudioInitialSetupViewModel(model, navigation, launcher));
            _pageMVs.Add(SlideTypes.Guide_ThirdSlide, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WiFiSetupFailed, 
                parameter => new WifiSetupFailedViewModel(model, navigation, socketService, launcher));
            // Same argument handling as the third slide, with the same default of
            // SingleSpeaker_WiFiThirdSlide.
            _pageMVs.Add(SlideTypes.WiFiNewSpeaker,
                parameter => Get_WiFiNewSpeaker(model, navigation, socketService, parameter));
            // Here the argument selects the slide type handed to the completed view model, falling
            // back to Not_ConnectedWiFi.
            _pageMVs.Add(SlideTypes.WiFiSetupCompleted,
                parameter => Get_WiFiSetupCompleted(model, navigation, socketService, launcher, parameter));
            _pageMVs.Add(SlideTypes.RetryConnect, parameter => new RetryConnectViewModel(model, navigation, socketService, launcher));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage2,parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.WifiAudioSelectSetupPage3, parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            // Four slide types in this group map to the same view model class, but each request
            // still creates a separate instance.
            _pageMVs.Add(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup, parameter => new WifiAudioSelectSetupViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlideTwo, parameter => new BaseSlideViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.AddSpeaker, parameter => new AddSpeakerViewModel(model, navigation));
            #region Settings
            _pageMVs.Add(SlideTypes.AddSpeaker_SelectDeviceSlide, parameter => new AddSpeakerSelectDeviceViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.AddSpeaker_InstructionsSlide, parameter => new AddSpeakerInstructionsViewModel(model, navigation));
            _pageMVs.Add(SlideTypes.AddSpeaker_SearchSlide, parameter => new AddSpeakerSearchViewModel(model, navigation, launcher));
            // Unlike the other pages, this view model receives only the shared model and the
            // launcher, with no navigation service.
            _pageMVs.Add(SlideTypes.SetupCompleted, parameter => new SetupCompletedViewModel(model, launcher));
            #endregion
        }

        /// <summary>
        /// Starts from Guide_SelectDeviceSlide and replaces it only when the argument's runtime
        /// type is exactly SlideTypes, i.e. a boxed enum value; a boxed int does not match. The ??
        /// assignment builds the view model only when the cache is empty, so the first caller's
        /// slide type sticks. For example, a later call passing another slide type still receives
        /// the instance built with the first one.
        /// </summary>
        private ConnectionChoiseViewModel GetViewModelFor_SingleSpeaker_ConnectionChoice(ViewModelBase connectionModel, INavigationService navigation, object parameter)
        {
            SlideTypes how = SlideTypes.Guide_SelectDeviceSlide;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;

            return _singleSpeaker_ConnectionChoice ?? (_singleSpeaker_ConnectionChoice = new ConnectionChoiseViewModel(connectionModel, navigation, how));
        }


        /// <summary>
        /// Looks the slide type up in the factory table and runs the factory with args, which most
        /// factories ignore. Because the factory runs on every call, callers usually get a fresh
        /// view model. A slide type with no entry returns null instead of throwing, so callers must
        /// check for null.
        /// </summary>
        public ViewModelBase GetViewModelInstance(SlideTypes type, object args)
        {

            if (this._pageMVs.ContainsKey(type))
            {
                return this._pageMVs[type](args);
            }

            return null;
        }

        /// <summary>
        /// Uses the argument as the slide type for the new view model when it is a boxed
        /// SlideTypes; otherwise it defaults to SingleSpeaker_WiFiThirdSlide. A new instance is
        /// returned every time.
        /// </summary>
        private WiFiThirdSlideViewModel Get_WiFiThirdSlide(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, object parameter)
        {
                SlideTypes how = SlideTypes.SingleSpeaker_WiFiThirdSlide;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;
            return new WiFiThirdSlideViewModel(connectionModel, navigation, socketService, how);
        }

        /// <summary>
        /// Same exact-type check as the other helpers, defaulting to SingleSpeaker_WiFiThirdSlide.
        /// It returns a new WiFiNewSpeakerView on each call.
        /// </summary>
        private WiFiNewSpeakerView Get_WiFiNewSpeaker(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService, object parameter)
        {
            SlideTypes how = SlideTypes.SingleSpeaker_WiFiThirdSlide;
            if (parameter != null)
                if (parameter.GetType() == typeof(SlideTypes))
                    how = (SlideTypes)parameter;
            return new WiFiNewSpeakerView(connectionModel, navigation, socketService, how); 
        }
        /// <summary>
        /// Defaults the slide type to Not_ConnectedWiFi unless the argument is a boxed SlideTypes,
        /// then builds a new completed view model that also receives the launcher.
        /// </summary>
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
