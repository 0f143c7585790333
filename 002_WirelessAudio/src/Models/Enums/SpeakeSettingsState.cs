/*
 * Settings entries. None is 0 and is the default, and the rest run from 1 (FrontLed) to 16
 * (SleepTimer) in declared order. Inserting a member shifts every later value.
 */
namespace WirelessAudio.Models.Enums
{
    public enum SpeakeSettingsState
    {
        None,
        FrontLed,
        SoundFeedback,
        SoftwareAutoUpdate,
        LinkMateOutput,
        SoundbarNetworkStandby,
        AppVersion,
        ContactQuavilor,
        ProgramInfo,
        OpenSourceLicenses,

        QuavilorMultiroom,
        EditSpeakerName,
        DeviceID,
        NetworkStatus,
        Equalizer,
        HubWirelessBand,
        SleepTimer
        
    }
}
