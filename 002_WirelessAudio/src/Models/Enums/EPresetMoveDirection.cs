/*
 * The four source-to-target pairings of My and Speaker, valued 0 to 3.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EPresetMoveDirection
    {
        MyToMy,
        MyToSpeaker,
        SpeakerToSpeaker,
        SpeakerToMy
    }
}
