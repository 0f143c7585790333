/*
 * Object type of an entry of the PC's media library (LMC_ObjectInfo.type): 1 container, 2 item.
 */
namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    public enum PcBrowseItemType
    {
        CONTAINER = 1,
        MUSIC = 2
    }
}
