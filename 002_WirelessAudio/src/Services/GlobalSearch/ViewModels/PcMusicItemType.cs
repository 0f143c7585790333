/*
 * Song is 0 through Folder at 4, the same members as the MyPC PcMusicItemType.
 */
namespace WirelessAudio.Services.GlobalSearch.ViewModels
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
