/*
 * Maps each wizard slide identifier to a factory that builds the matching WPF page, so navigation
 * code can ask for a slide by its SlideTypes value without knowing the page classes. The table is
 * filled once in the constructor and only read afterwards. WizardNavigationService creates one of
 * these, calls GetViewInstance for each navigation, attaches a view model to the returned page and
 * hands it to the WPF NavigationService.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Views.SetupWizards.SingleSpeakerSetup;

namespace WirelessAudio.Views.SetupWizards.Patterns
{
    public class PagesResolver : IViewResolver
    {
        /// <summary>
        /// Stores factories rather than page objects, so each lookup builds a fresh page and no
        /// page instance is reused between navigations.
        /// </summary>
        private readonly Dictionary<SlideTypes, Func<Page>> _pageResolvers = new Dictionary<SlideTypes, Func<Page>>();
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so registering the same
        /// SlideTypes value twice makes construction fail; each value may appear only once.
        /// </summary>
        public PagesResolver()
        {
            // Type names prefixed with Setup., SetupGuide., SingleSpeakerSetup. or AddSpeaker. are
            // resolved by C# relative to the enclosing namespaces, while unprefixed page types
            // come from the using directives or those enclosing namespaces.
            _pageResolvers.Add(SlideTypes.Setup_AutoSearchSlide, () => {return new Setup.AutoSearchSlide();});
            // Each tutorial slide key maps to its own page class, and the Menu-prefixed keys that
            // follow map to separate Menu page classes, so changing a tutorial page does not
            // change its Menu counterpart.
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiInitTutorial, () => {return new WiFiConnected_InitTutorial();});
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlide, () => { return new WiFiTutorialSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideTwo, () => { return new WiFiTutorialSlideTwo(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideThree, () => { return new WiFiTutorialSlideThree(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideFour, () => { return new WiFiTutorialSlideFour(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiTutorialSlideFive, () => { return new WiFiTutorialSlideFive(); });
            _pageResolvers.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlide, () => { return new MenuWiFiTutorialSlide(); });
            _pageResolvers.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlideTwo, () => { return new MenuWiFiTutorialSlideTwo(); });
            _pageResolvers.Add(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlideFive, () => { return new MenuWiFiTutorialSlideFive(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup, () => { return new WiFiAudioInitialSetup(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup, () => { return new WifiAudioSelectSetup(); });
            _pageResolvers.Add(SlideTypes.WiFiSetupCompleted, () => { return new WiFiSetupComplete(); });
            _pageResolvers.Add(SlideTypes.WiFiSetupFailed, () => { return new WiFiSetupFailed(); });
            _pageResolvers.Add(SlideTypes.WiFiNewSpeaker, () => { return new WiFiNewSpeaker(); });
            _pageResolvers.Add(SlideTypes.RetryConnect, () => { return new RetryConnect(); });
            // These three WifiAudioSelectSetup page keys are distinct from
            // SingleSpeaker_WiFiAudioSelectSetup; WizardNavigationService shows a notice popup
            // when Page1 or Page3 is navigated to.
            _pageResolvers.Add(SlideTypes.WifiAudioSelectSetupPage1, () => { return new WifiAudioSelectSetupPage1(); });
            _pageResolvers.Add(SlideTypes.WifiAudioSelectSetupPage2, () => { return new WifiAudioSelectSetupPage2(); });
            _pageResolvers.Add(SlideTypes.WifiAudioSelectSetupPage3, () => { return new WifiAudioSelectSetupPage3(); });
            _pageResolvers.Add(SlideTypes.Setup_AutoSearchSlideTypeA, () => { return new Setup.AutoSearchTypeASlide(); });
            _pageResolvers.Add(SlideTypes.Setup_HubDetectionSlide, () => { return new Setup.HubDetectionSlide(); });
            _pageResolvers.Add(SlideTypes.Guide_SelectDeviceSlide, () => { return new SetupGuide.SelectDeviceSlide(); });
            _pageResolvers.Add(SlideTypes.Guide_FirstSlide, () => { return new SetupGuide.SetupGuideFirstSlide(); });
            _pageResolvers.Add(SlideTypes.Guide_SecondSlide, () => { return new SetupGuide.SetupGuideSecondSlide(); });
            _pageResolvers.Add(SlideTypes.Guide_ThirdSlide, () => { return new SetupGuide.SetupGuideThirdSlide(); });

            // Covers the connection-choice, wired, WPS and Wi-Fi step slides of single-speaker
            // setup, including the TypeB variants of the third and fourth Wi-Fi steps, which have
            // keys of their own.
            _pageResolvers.Add(SlideTypes.SingleSpeaker_ConnectionChoice, () => { return new SingleSpeakerSetup.ConnectionChoiceSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiredInstructionsSlide, () => { return new SingleSpeakerSetup.WiredInstructionsSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WPSInstructionsSlide, () => { return new SingleSpeakerSetup.WPSInstructionsSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiFirstSlide,() => { return new SingleSpeakerSetup.WiFiFirstSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiSecondSlide, () => { return new SingleSpeakerSetup.WiFiSecondSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiThirdSlide, () => { return new SingleSpeakerSetup.WiFiThirdSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide, () => { return new SingleSpeakerSetup.WiFiThirdTypeBSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiFourthSlide, () => { return new SingleSpeakerSetup.WiFiFourthSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiFourthTypeBSlide, () => { return new SingleSpeakerSetup.WiFiFourthTypeBSlide(); });
            _pageResolvers.Add(SlideTypes.SingleSpeaker_WiFiFifthSlide, () => { return new SingleSpeakerSetup.WiFiFifthSlide(); });

            _pageResolvers.Add(SlideTypes.AddSpeaker, () => { return new AddSpeakerSlide(); });
            _pageResolvers.Add(SlideTypes.AddSpeaker_SelectDeviceSlide, () => { return new AddSpeaker.AddSpeakerSelectDeviceSlide(); });
            _pageResolvers.Add(SlideTypes.AddSpeaker_InstructionsSlide, () => { return new AddSpeaker.AddSpeakerInstructionsSlide(); });
            _pageResolvers.Add(SlideTypes.AddSpeaker_SearchSlide, () => { return new AddSpeaker.AddSpeakerSearchSlide(); });
            _pageResolvers.Add(SlideTypes.SetupCompleted, () => { return new SetupCompletedSlide(); });

            _pageResolvers.Add(SlideTypes.Not_ConnectedWiFi, () => { return new Not_ConnectedWiFiSlide(); });

        }
        /// <summary>
        /// Returns a newly built page for a registered key, typed as FrameworkElement so callers
        /// can set its DataContext. For a key with no entry it returns null instead of throwing,
        /// and WizardNavigationService.Navigate then returns without navigating.
        /// </summary>
        public System.Windows.FrameworkElement GetViewInstance(SlideTypes alias)
        {
            if (_pageResolvers.ContainsKey(alias))
            {
                return _pageResolvers[alias]();
            }
            return null;
        }
    }
}
