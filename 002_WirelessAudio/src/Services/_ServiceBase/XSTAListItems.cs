/*
 * The menuitem "type" values of a CPM list reply (0 folder, 1 track, 2 station, 3 artist, 4 album,
 * 7 playlist).
 */
namespace WirelessAudio.Services._ServiceBase
{
    public class XSTAListItems
    {
        public enum eServiceListItemTypes
        {
            XSTA_MENUITEMTYPE_MENU = 0,
            XSTA_MENUITEMTYPE_TRACK = 1,
            XSTA_MENUITEMTYPE_RADIOSTATION = 2,
            XSTA_MENUITEMTYPE_ARTIST = 3,
            XSTA_MENUITEMTYPE_ALBUM = 4,
            XSTA_MENUITEMTYPE_PLAYLIST = 7
        }
    }
}
