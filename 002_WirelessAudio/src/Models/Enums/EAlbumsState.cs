/*
 * Undefined is 0, so an unassigned value reads as Undefined.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EAlbumsState
    {
        Undefined,
        Albums,
        Details
    }
}
