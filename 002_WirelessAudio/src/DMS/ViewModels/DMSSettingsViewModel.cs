/*
 * View model of the media-server settings page: the server on/off toggle, start with Windows,
 * the content type, and the list of devices that reached the server (allow, block, delete,
 * refresh). It holds no state of its own: everything goes to MainModel, its DevicesModel and
 * DmsServerController. SkipVisibility shows the skip button of the first run; the main window
 * hides it (and shows the other one) when it opens this window from its menu.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Server.Enums;

namespace WirelessAudio.DMS.ViewModels
{
    public class DMSSettingsViewModel : BaseModel
    {
        private Visibility _skipVisibility = Visibility.Visible;
        private Visibility _invertSkipVisibility = Visibility.Collapsed;

        public static DMSSettingsViewModel Instance { get; set; }

        public DMSSettingsViewModel()
        {
            AllowDeviceCommand = new Command(o => SetAllowed(o as DeviceModel, true));
            BlockDeviceCommand = new Command(o => SetAllowed(o as DeviceModel, false));
            DeleteDeviceCommand = new Command(o => DevicesModel.DeleteDevice(o as DeviceModel));
            RefreshDevicesCommand = new Command(o => DevicesModel.RefreshDeviceList());
            SharedFoldersCommand = new Command(o => MainViewModel.Instance.NavigateToSharedFolder());
            // MainViewModel builds this page in its constructor, so its Instance is read only on use.
            CloseCommand = new Command(o => MainViewModel.Instance.OnClosedCommand.Execute(o));
            Model.PropertyChanged += ModelOnPropertyChanged;
        }

        public MainModel Model
        {
            get { return MainModel.Instance; }
        }

        public DevicesModel DevicesModel
        {
            get { return Model.DevicesModel; }
        }

        public bool IsServerOn
        {
            get { return Model.DMSRunning; }
            set
            {
                if (value)
                {
                    DmsServerController.Instance.StartAsync(Model.PathsList, Model.ContentType);
                }
                else
                {
                    DmsServerController.Instance.StopAsync();
                }
            }
        }

        public bool AutoStart
        {
            get { return Model.AutoStart; }
            set { Model.AutoStart = value; }
        }

        public RegisterContentsType ContentType
        {
            get { return Model.ContentType; }
            set { Model.ContentType = value; }
        }

        public RegisterContentsType[] ContentTypes
        {
            get { return new[] { RegisterContentsType.InFolder, RegisterContentsType.InItunesDB, RegisterContentsType.All }; }
        }

        public Visibility SkipVisibility
        {
            get { return _skipVisibility; }
            set
            {
                _skipVisibility = value;
                NotifyPropertyChanged("SkipVisibility");
            }
        }

        public Visibility InvertSkipVisibility
        {
            get { return _invertSkipVisibility; }
            set
            {
                _invertSkipVisibility = value;
                NotifyPropertyChanged("InvertSkipVisibility");
            }
        }

        public ICommand AllowDeviceCommand { get; private set; }

        public ICommand BlockDeviceCommand { get; private set; }

        public ICommand DeleteDeviceCommand { get; private set; }

        public ICommand RefreshDevicesCommand { get; private set; }

        public ICommand SharedFoldersCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        // DevicesModel sends the change to the server and saves it (and caps the allowed devices).
        private void SetAllowed(DeviceModel device, bool allowed)
        {
            if (device != null)
            {
                device.IsAllowed = allowed;
            }
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "DMSRunning")
            {
                NotifyPropertyChanged("IsServerOn");
            }
            else if (args.PropertyName == "AutoStart" || args.PropertyName == "ContentType")
            {
                NotifyPropertyChanged(args.PropertyName);
            }
        }
    }
}
