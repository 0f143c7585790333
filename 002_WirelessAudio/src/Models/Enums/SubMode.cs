/*
 * Undefined is 0 and is the default. Dlna is 1 and Cp is 2.
 */
namespace WirelessAudio.Models.Enums
{
    public enum SubMode
    {
        Undefined,
        Dlna,
        Cp
    }
}
