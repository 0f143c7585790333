/*
 * Item kinds valued 0 to 2, taken by IMyPcDataController.SearchQuery.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EMyPcItem
    {
        Songs,
        Albums,
        AlbumsSongs
    }
}
