namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// Slides of the setup wizard.
    /// </summary>
    public enum SlideTypes
    {
        /// <summary>Autosearch page.</summary>
        Setup_AutoSearchSlide,
        /// <summary>Autosearch page.</summary>
        Setup_AutoSearchSlideTypeA,
        /// <summary>Allow a user to select a speaker to configure from the list of speakers with no Configured value.</summary>
        Setup_HubDetectionSlide,


  

        /// <summary>Page to allow a user to select a new speaker to configure.</summary>
        Guide_SelectDeviceSlide,
        /// <summary>Guide Setup First Instructions Slide</summary>
        Guide_FirstSlide,
        /// <summary>Guide Setup Second Instructions Slide</summary>
        Guide_SecondSlide,
        /// <summary>Guide Setup Third Instructions Slide</summary>
        Guide_ThirdSlide,

       

        /// <summary>Allow a user to select type of connection they want to use for Independent speaker.</summary>
        SingleSpeaker_ConnectionChoice, 

        /// <summary>Allow a user to configure an Independent speaker by selecting LAN network.</summary>
        SingleSpeaker_WiredInstructionsSlide, 

        /// <summary>Allow a user to configure an Independent speaker by selecting WPS network.</summary>
        SingleSpeaker_WPSInstructionsSlide,

        SingleSpeaker_WiFiFirstSlide,

        SingleSpeaker_WiFiSecondSlide,

        SingleSpeaker_WiFiThirdSlide,

        SingleSpeaker_WiFiThirdTypeBSlide,

        SingleSpeaker_WiFiFourthSlide,

        SingleSpeaker_WiFiFourthTypeBSlide,

        SingleSpeaker_WiFiFifthSlide,

        SingleSpeaker_WiFiInitTutorial,

        SingleSpeaker_WiFiTutorialSlide,

        SingleSpeaker_WiFiTutorialSlideTwo,

        SingleSpeaker_WiFiTutorialSlideThree,

        SingleSpeaker_WiFiTutorialSlideFour,

        SingleSpeaker_WiFiTutorialSlideFive,

        MenuSingleSpeaker_WiFiTutorialSlide,

        MenuSingleSpeaker_WiFiTutorialSlideTwo,

        MenuSingleSpeaker_WiFiTutorialSlideFive,   

        SingleSpeaker_WiFiAudioInitialSetup,

        SingleSpeaker_WiFiAudioSelectSetup,

        WiFiSetupCompleted,

        WiFiSetupFailed,

        WiFiNewSpeaker,

        RetryConnect,

        WifiAudioSelectSetupPage1,

        WifiAudioSelectSetupPage2,

        WifiAudioSelectSetupPage3,

        Not_ConnectedWiFi,

        AddSpeaker,

        AddSpeaker_SelectDeviceSlide,

        AddSpeaker_InstructionsSlide,

        AddSpeaker_SearchSlide,

        SetupCompleted,

        Back
    }
}
