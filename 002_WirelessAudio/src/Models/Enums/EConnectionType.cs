/*
 * Three connection kinds valued 0 to 2. The default is Wired.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EConnectionType
    {
        Wired,
        WPS,
        WiFi
    }
}
