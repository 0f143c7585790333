/*
 * Object type of an entry of the PC's media library (LMC_ObjectInfo.type): 1 container, 2 item.
 */
namespace WirelessAudio.Services.MyPC.ViewModels
{
    public enum MusicListItemType
    {
        Container = 1,
        Item = 2
    }
}
