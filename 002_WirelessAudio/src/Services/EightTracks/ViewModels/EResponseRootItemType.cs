/*
 * The menuitem "type" values of an 8tracks list reply: folder, song, mix, artist tag.
 */
namespace WirelessAudio.Services.EightTracks.ViewModels
{
    public enum EResponseRootItemType
    {
        Default = 0,
        Song = 1,
        Mix = 2,
        Artist = 3
    }
}
