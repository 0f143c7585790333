/*
 * Single member, TuneIn, valued 0, so it is also the default.
 */
namespace WirelessAudio.Models.Enums
{
    public enum CpName
    {
        TuneIn,
    }
}
