/*
 * Menu item kinds; Default is -1, so Album is 0 and Playlists 6.
 */
namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public enum ItemType
    {
        Default = -1,
        Album,
        Artist,
        Tracks,
        Songs,
        Genre,
        Favorites,
        Playlists
    }
}
