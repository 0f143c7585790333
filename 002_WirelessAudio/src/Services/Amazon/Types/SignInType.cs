/*
 * None is -1, so default(SignInType), which is 0, is Popup.
 */
namespace WirelessAudio.Services.Amazon.Types
{
    public enum SignInType
    {
        None = -1,
        Popup,
        Control,
    }
}
