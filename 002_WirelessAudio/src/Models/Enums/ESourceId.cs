/*
 * Unknown is 0 and is the default. MyPc through Devices run from 1 to 7.
 */
namespace WirelessAudio.Models.Enums
{
    public enum ESourceId
    {
        Unknown,
        MyPc,
        TuneIn,
        Amazon,
        Pandora,
        Rhapsody,
        Heart,
        Devices
    }
}
