/*
 * Undefined is 0, Out is 1 and In is 2. The default is Undefined.
 */
namespace WirelessAudio.Models.Enums
{
    public enum ESignStatus { Undefined, Out, In }
}
