/*
 * Browses local media on one device. It builds a designer from the communicator and the search
 * view model, then hands the designer and the device model to a navigation service that tracks the
 * current page. Each navigation raises a change for CurrentPageViewModel and clears the search.
 * The refresh command, which also serves as ActivateCommand, reloads the current page and clears
 * the search. Dispose only detaches the navigation handler.
 */
using MVVM.Base;
using System;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services.Devices;
using WirelessAudio.Services.Devices.Controls;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services._ChiefViewModels
{
    /// <summary>
    /// Provides a ViewModel for Audio Sources
    /// </summary>    
    public class DevicesSourceViewModel : ServiceBaseViewModel
    {
        private IViewModelDesigner _viewModelDesigner;
        private DeviceNavigationService _navigationService;


        private DeviceModel _model;

        private DevicesSearchControlViewModel _searchViewModel;
        private ICommand _refreshCommand;
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesSourceViewModel"/> class.
        /// </summary>
        public DevicesSourceViewModel(ISpeakerCommunicator communicator, bool isDefault, string _name, DeviceModel model)
            : base(communicator, 0, isDefault)
        {
            _serviceName = _name;

            // An empty name falls back to the localized default title. A null name throws here.
            if (_name.Length > 0)
                _serviceTitle = _name;
            else
                _serviceTitle = Common.Title_Devices;

            _model = model;

            this._defaultServiceIcon = "/Resources/Images/icon_source_pc.png";
            // A null, empty or whitespace icon falls back to the PC icon; model must not be null.
            if (string.IsNullOrWhiteSpace(model.ServiceIcon))  
            {
                _serviceIcon = this._defaultServiceIcon;
            }
            else
            {
                _serviceIcon = model.ServiceIcon;
            }

            // The SearchViewModel getter creates the search view model on first use, so the
            // designer and this class share one instance.
            _viewModelDesigner = new ViewModelDesigner(communicator, SearchViewModel);
            _navigationService = new DeviceNavigationService(_viewModelDesigner,model);
            _navigationService.OnNavigated += OnNavigated;
        }

        private void OnNavigated(object sender, EventArgs e)
        {
            // Raising this change is how the view learns that the navigation service now holds a
            // new page.
            OnPropertyChanged("CurrentPageViewModel");
            // Clears the search so that a query typed on the old page does not carry over to the
            // new one.
            SearchViewModel.SilentClear();
        }

        /// <summary>
        /// Gets the current page view model.
        /// </summary>
        public BasePageViewModel CurrentPageViewModel
        {
            get
            {
                return _navigationService.CurrentPage;
            }
        }

        /// <summary>
        /// Gets the current SearchViewModel
        /// </summary>
        public DevicesSearchControlViewModel SearchViewModel
        {
            get
            {
                return _searchViewModel ?? (_searchViewModel = new DevicesSearchControlViewModel());
            }
        }

        /// <summary>
        /// Gets the refresh command which refreshes the current page
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Created once and cached.
                return _refreshCommand ?? (_refreshCommand = new Command(OnRefreshExecute));
            }
        }

        private void OnRefreshExecute(object obj)
        {
            // The first-use notice, until its "don't show again" is ticked.
            var notice = new DevicesNoticeWindow { Owner = Application.Current.MainWindow };
            if (notice.CanShow()) { notice.ShowDialog(); }
            // Does nothing before any page exists.
            if (CurrentPageViewModel == null) { return; }
            CurrentPageViewModel.Refresh();
            SearchViewModel.SilentClear();
        }

        /// <summary>
        /// Gets the navigation service's back command, which returns to the current page's parent.
        /// </summary>
        public ICommand NavigateBackCommand
        {
            get
            {
                return _navigationService.NavigateBackCommand;
            }
        }

        public DeviceModel Model
        {
            get
            {
                return _model;
            }
        }
        public override ICommand ActivateCommand
        {
            get
            {
                // Activating the source reloads the current page rather than navigating.
                return RefreshCommand;
            }
        }

        public void Dispose()
        {
            // Detaching the handler stops the navigation service from raising property changes on
            // a disposed source.
            _navigationService.OnNavigated -= OnNavigated;
        }
    }
}
