/*
 * Types run from 0 (R1) to 13 (M1). Unknown is -1, so default(ESpeakerType) is R1, not Unknown.
 */
namespace WirelessAudio.Models.Enums
{
    public enum ESpeakerType
    {
        R1,
        R3,
        M3,
        M5,
        R5,
        R6,
        AMB_SOLO,
        M7,
        M9,
        AMB_MOVABLE,
        Linkmate,
        Soundbar,
        Tizen,
        M1,
        Unknown = -1
    }
}
