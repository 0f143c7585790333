/*
 * Two-state status. On is 0, so default(EServerStatus) is On.
 */
namespace WirelessAudio.DMS.Helpers.Enums
{
    public enum EServerStatus
    {
        On=0,
        Off=1,
    }
}
