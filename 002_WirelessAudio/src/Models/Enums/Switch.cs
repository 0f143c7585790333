/*
 * on is 0, so default(Switch) is on.
 */
namespace WirelessAudio.Models.Enums
{
    public enum Switch
    {
        on,
        off
    }
}
