using System.Collections.Generic;
using System.Linq;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers.Communicators;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using System.Windows;
using WirelessAudio.Helpers.DispatcherWrapper;
using System;

namespace WirelessAudio.Services.Devices
{
    public abstract class BasePageViewModel : ItemsContext, IDisposable
    {
        protected ISpeakerCommunicator _communicator;
        protected IDeviceNavigationService _navigationService;
        protected BaseDeviceModel _model;

        protected bool _isBusy;
        protected bool _supportsSearch;

        // implement the dispose pattern
        // safely unregister communicator event in cases the parent page don't handle that properly.
        public abstract void Refresh();
        public abstract void Dispose();

        public BasePageViewModel(BaseDeviceModel model, ISpeakerCommunicator communicator, IDeviceNavigationService navigationService)
        {
            _model = model;
            _communicator = communicator;
            _navigationService = navigationService;
        }


        #region properties
        public IDeviceNavigationService NavigationService
        {
            get { return _navigationService; }
        }

        public BaseDeviceModel Model
        {
            get { return _model; }
        }

        // shows the user working indicator
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        // supports search filter/query/event box
        public bool SupportsSearch
        {
            get { return _supportsSearch; }
            set
            {
                _supportsSearch = value;
                OnPropertyChanged("SupportsSearch");
            }
        }
        #endregion
    }

    /// <summary>
    /// represents the root devices dlist ( speaker + connected )
    /// </summary>
    public class RootViewModel : BasePageViewModel
    {
        public RootViewModel(ISpeakerCommunicator communicator, IDeviceNavigationService navigationService, IViewModelDesigner viewModelDesigner)
            : base(null, communicator, navigationService)
        {
            _devicesList = new List<DeviceModel>();
            SupportsSearch = false;
            _viewModelDesigner = viewModelDesigner;
        }

        // common logic used by all devices dlist
        private void OnDmsListResponse(object obj)
        {
            IsBusy = false;
            _communicator.SpeakerResponseEventProvider.OnDmsListResponse -= OnDmsListResponse;

            var xmlObj = (XElement)obj;

            Action makeModels = () =>
            {
                _devicesList.Clear();
                foreach (XElement dms in xmlObj.Descendants("dms"))
                {
                    var model = new DeviceModel(dms);
                    //the "local" dlist is not to be duplicated in list / tree view of root like any dlist
                    if (model.ID != DmsHelper.DmsUid)
                        _devicesList.Add(model);
                }

                OnPropertyChanged("VisualItemsList");
            };

            DispatcherWrapper.STASyncInvoke(makeModels);
        }

        //dlist objects
        private List<DeviceModel> _devicesList;

        // AsyncValue + Service + Factory Layers ( aka ScreenService aka ViewModelService aka ServiceLocator ) + Dependancy Injection
        // most of common Logic should be at the base PageViewModel
        private IViewModelDesigner _viewModelDesigner;


        public List<BaseListItem> VisualItemsList
        {
            get
            {
                return _devicesList.Select(model => (_viewModelDesigner.CreateListItem(model))).ToList();
            }
        }

        public override void Refresh()
        {
            IsBusy = true;
            _communicator.SpeakerResponseEventProvider.OnDmsListResponse += OnDmsListResponse;

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetDmsList(0, 100), 
                ActionPriority.Normal, false);
        }

        public override void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.OnDmsListResponse -= OnDmsListResponse;
        }
    }
}
