/*
 * Kinds of rows in a global-search reply, numbered like the menuitem "type" of a CPM list reply
 * (0 folder, 1 track, 2 station, 3 artist, 4 album).
 */
namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public enum ListItemType
    {
        Default = 0,
        Song = 1,
        Station = 2,
        Artist = 3,
        Album = 4
    }
}
