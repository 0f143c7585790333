/*
 * Lowercase members, so ToString() returns "am" or "pm".
 */
namespace WirelessAudio.Models.Enums
{
    public enum EAmPmTime { am, pm }
}
