/*
 * Kinds of the lists a global-search reply holds, numbered like ListItemType.
 */
namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    public enum GblsearchDataType
    {
        GBLSEARCH_MENULIST = 0,
        GBLSEARCH_MUSICLIST = 1,
        GBLSEARCH_STATIONLIST = 2,
        GBLSEARCH_ARTISTLIST = 3,
        GBLSEARCH_ALBUMLIST = 4
    }
}
