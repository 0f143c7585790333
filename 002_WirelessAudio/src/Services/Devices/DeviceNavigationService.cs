/*
 * Holds one current device page, building it lazily from the default model, and replaces it when
 * the navigate or back command runs. Navigate disposes the old page, builds and refreshes a page
 * for the new model, then raises OnNavigated. Forward navigation stores the current page's model
 * as the new model's Parent, and the back command follows that link.
 */
using System;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models;

namespace WirelessAudio.Services.Devices
{
    public class DeviceNavigationService : ViewModelBase, IDeviceNavigationService
    {
        public event EventHandler OnNavigated;
        IViewModelDesigner _viewModelDesigner;
        DeviceModel _defualtModel;
        public DeviceNavigationService(IViewModelDesigner viewModelDesigner, DeviceModel model)
        {
			_defualtModel = model;
            _viewModelDesigner = viewModelDesigner;
            // The designer gets a reference to this service before any page is built.
            _viewModelDesigner.SetNavigationService(this);
		}
        BasePageViewModel _currentPage;
        public BasePageViewModel CurrentPage
        {
            // The first read creates the default page, so even the first Navigate call has a page
            // to dispose.
            get { return _currentPage ?? (_currentPage = _viewModelDesigner.CreatePageFromModel(_defualtModel)); }
            protected set
            {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        ICommand _navigateBackCommand;
        public ICommand NavigateBackCommand
        {
            get { return _navigateBackCommand ?? (_navigateBackCommand = new STARelayCommand(OnExecuteCommandNavigateBack)); }
        }

        void OnExecuteCommandNavigateBack(object obj)
        {
            // The back command goes to the Parent recorded by forward navigation, if there is one.
            if (CurrentPage.Model != null && CurrentPage.Model.Parent != null)
            {
                Navigate(CurrentPage.Model.Parent);
                return;
            }
            Navigate(null);
            
        }

        ICommand _navigateCommand;
        public ICommand NavigateCommand
        {
            get { return _navigateCommand ?? (_navigateCommand = new Command(OnExecuteCommandNavigate, OnCanExecuteCommandNavigate)); }
        }

        bool OnCanExecuteCommandNavigate(object obj)
        {
            return obj != null && obj as BaseDeviceModel != null;
        }

        void OnExecuteCommandNavigate(object obj)
        {
            Action d = () =>
            {
                var model = obj as BaseDeviceModel;
                if (model != null && CurrentPage.Model != null)
                {
                    // Setting Parent here is what lets the back command return. For example, going
                    // from the default page to device A sets A.Parent to the default model.
                    model.Parent = CurrentPage.Model;
                }
                Navigate(model);
            };
            d.STASyncInvoke();
        }

        public void Navigate(BaseDeviceModel model)
        {
            if (CurrentPage != null)
            {
                CurrentPage.Dispose();
            }

            if (model != null)
            {
                CurrentPage = _viewModelDesigner.CreatePageFromModel(model);
                CurrentPage.Refresh();
            }
            else
            {
                CurrentPage = _viewModelDesigner.CreatePageFromModel(_defualtModel);
                CurrentPage.Refresh();
            }


            // The sender is always null, so listeners cannot tell which service raised the event.
            OnNavigated?.Invoke(null, EventArgs.Empty);
        }
    }
}
