/*
 * @fixed escapes the C# keyword, and ToString() returns "fixed".
 */
namespace WirelessAudio.Models.Enums
{
    public enum LinkMateStatus
    {
        variable,
        @fixed,
    }
}
