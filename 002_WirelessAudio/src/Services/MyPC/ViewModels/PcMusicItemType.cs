/*
 * Song is 0 through Folder at 4, matching the GlobalSearch PcMusicItemType value for value.
 */
namespace WirelessAudio.Services.MyPC.ViewModels
{
    public enum PcMusicItemType
    {
        Song,
        Album,
        Artist,
        Genre,
        Folder
    }
}
