/*
 * Receives a navigation service through SetNavigationService and builds pages and list items from
 * models. The CreateListItem overloads resolve by the argument's static type.
 */
namespace WirelessAudio.Services.Devices
{
    public interface IViewModelDesigner
    {
        void SetNavigationService(IDeviceNavigationService navigationService);
        BasePageViewModel CreatePageFromModel(BaseDeviceModel model);
        BaseListItem CreateListItem(MusicModel model);
        BaseListItem CreateListItem(DeviceModel model);
    }
}
