/*
 * None is -1, so default(PageType), which is 0, is Primary.
 */
namespace WirelessAudio.Services.Amazon.Types
{
    public enum PageType
    {
        None = -1,
        Primary,
        Secondary,
    }
}
