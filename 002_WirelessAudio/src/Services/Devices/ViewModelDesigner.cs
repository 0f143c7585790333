/*
 * Factory that turns models into page view models and list items, passing each one the shared
 * communicator, search service and navigation service. The navigation service comes in after
 * construction through SetNavigationService. It must be set before CreateListItem is called,
 * because the list items read its NavigateCommand and CurrentPage. Pages created before then
 * receive a null navigation service.
 */
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.Services.Devices
{
    public class ViewModelDesigner : IViewModelDesigner
    {
        private readonly ISpeakerCommunicator _communicator;
        private readonly ISearchService _searchService;
        /// <summary>
        /// Not readonly because it is assigned after construction, in SetNavigationService.
        /// </summary>
        private IDeviceNavigationService _navigationService;

        public ViewModelDesigner(ISpeakerCommunicator communicator, ISearchService searchService)
        {
            this._communicator = communicator;
            this._searchService = searchService;
        }

        /// <summary>
        /// A null model gives the root page, and a server or music model gives an in-depth page for
        /// it. Any other model type gives null.
        /// </summary>
        public BasePageViewModel CreatePageFromModel(BaseDeviceModel model)
        {
            if (model == null)
            {
                return new RootViewModel(_communicator, _navigationService, this);
            }
            if (model is DeviceModel)
            {
                return new InDepthViewModel(model as DeviceModel, _communicator, _navigationService, _searchService, this);
            }
            if (model is MusicModel)
            {
                return new InDepthViewModel(model as MusicModel, _communicator, _navigationService, _searchService, this);
            }

            return null;
        }

        public void SetNavigationService(IDeviceNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public BaseListItem CreateListItem(MusicModel model)
        {
            if (model == null)
                return null;

            // Containers on a server whose DeviceType is "rspk" become category items with no
            // current page. Other containers become folder items, and all non-containers become
            // audio items.
            if (model.Type == "CONTAINER")
            {
                if (model.DMS.DeviceType == "rspk")
                    return new CategoryListViewItem(model, _navigationService.NavigateCommand, _searchService);
                else
                    return new FolderListViewItem(model, _navigationService.CurrentPage, _navigationService.NavigateCommand, _searchService);
            }
            else
                return new AudioListViewItem(model, _navigationService.CurrentPage, _searchService);
        }

        public BaseListItem CreateListItem(DeviceModel model)
        {
            // Device items need only the navigate command.
            return new DeviceListViewItem(model, _navigationService.NavigateCommand);
        }
    }
}
