/*
 * Keeps the observable list of client devices reported by the media server controller and decides
 * which of them may share content, with at most ten allowed. The controller's connection event
 * reuses a saved device or creates one, adds it on the UI dispatcher through AddDevice, and then
 * registers it with the controller; speaker name events rename matching devices. Each added
 * device's IsAllowed changes are watched: allowing one past the cap is reverted with a message,
 * and otherwise the change is pushed to the controller and saved. Collection changes raise a
 * "Devices" notification, which this model expands into notifications for its count properties.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Resources;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.DMS.ViewModels;
using MVVM.Base;

#endregion Using Directives

namespace WirelessAudio.DMS.Models
{
    public class DevicesModel : BaseModel, IDisposable
    {
        /// <summary>
        /// Cap on devices with IsAllowed set; AddDevice and DevicePropertyChanged both enforce it.
        /// </summary>
        private const int MAX_ALLOW_SHARING_DEVICES_COUNT = 10;

        private ObservableCollection<DeviceModel> _devices = new ObservableCollection<DeviceModel>();

        public ObservableCollection<DeviceModel> Devices { get { return _devices; } }

        public int Count
        {
            get
            {
                // Locks the same collection object that the add, remove and clear paths lock, so a
                // count isn't taken while another thread holding the lock is changing the list.
                lock (Devices)
                {
                    return Devices.Count;
                }
            }
        }

        public int AllowSharingDevicesCount
        {
            get
            {
                lock (Devices)
                {
                    return Devices.Count(x => x.IsAllowed);
                }
            }
        }

        public int DevicesConnectedCount
        {
            get
            {
                lock (Devices)
                {
                    return Devices.Count;
                }
            }
        } 

        public string DevicesConnectedCountString
        {
            get
            {
                lock (Devices)
                {
                    // The format takes the connected count first, then the allowed count. The
                    // inner properties take the same lock again, which is fine because a monitor
                    // lock is reentrant on the same thread.
                    return string.Format(DMSResource.HTS_SID_MIX_DEVICES_CONNECTED_SHARED, DevicesConnectedCount, AllowSharingDevicesCount);
                }
            }
            set
            { }
        }

        public DevicesModel()
        {
            // Controller events are only subscribed outside the designer, so the designer never
            // touches the controller singleton.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                DmsServerController.Instance.DeviceConnectionEvent += DeviceConnected;
                DmsServerController.Instance.SpeakerNameChangeEvent += OnSpeakerNameChangeEvent;
            }
            // Listening to its own PropertyChanged lets a "Devices" notification fan out to the
            // count properties.
            PropertyChanged += DevicesPropertyChanged;
            Devices.CollectionChanged += DevicesCollectionChanged;
        }

        public void Dispose()
        {
            // Without these unsubscriptions the controller singleton keeps a reference to this
            // model and keeps calling it.
            Devices.CollectionChanged -= DevicesCollectionChanged;
            PropertyChanged -= DevicesPropertyChanged;
            DmsServerController.Instance.DeviceConnectionEvent -= DeviceConnected;
            DmsServerController.Instance.SpeakerNameChangeEvent -= OnSpeakerNameChangeEvent;
        }

        #region COMMANDS

        public void RefreshContents()
        {
            DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
        }

        public void RefreshDeviceList()
        {
            DmsServerController.Instance.Refreshing_SendAliveMessages();
        }

        public void DeleteDevice(DeviceModel device)
        {
            if (device == null)
                return;
            // The controller is told on the caller's thread; the list change and saved-data
            // removal run on the dispatcher because the collection is bound to the UI.
            RemoveDeviceOnDms(device);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (Devices)
                    {
                        Devices.Remove(device);
                        MainModel.Instance.RemoveFromSaved(device);
                    }
                }));
            
        }

        public void DeleteAllDevices()
        {
            // Every device is removed from the controller first, then the list and the saved data
            // are cleared together in one dispatcher call.
            foreach (DeviceModel device in Devices)
            {
                RemoveDeviceOnDms(device);
            }
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        lock (Devices)
                        {
                            Devices.Clear();
                            MainModel.Instance.RemoveAllFromSaved();
                        }
                    }));
        }

        private void RemoveDeviceOnDms(DeviceModel device)
        {
            DmsServerController.Instance.RemoveDeviceAllowed(device.IP, device.Name);
        }

        public void BlockAllDevices()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    // For devices with the handler attached, a change of IsAllowed to false goes
                    // through DevicePropertyChanged's else branch, which updates the controller
                    // and saves the device.
                    foreach (DeviceModel device in Devices)
                    {
                        device.IsAllowed = false;
                    }
                }));
        }

        public void DeactivateAllDevices()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    foreach (DeviceModel device in Devices)
                    {
                        device.IsActive = false;
                    }
                }));

        }
        #endregion

        #region EVENTS

        #region Devices

        /// <summary>
        /// A device saved earlier is matched by ip, user agent and MAC and reused, so its allow
        /// setting carries over to the new connection; otherwise a new device is built and saved.
        /// </summary>
        private void DeviceConnected(int param1, int param2, string ip, string mac, string userAgent)
        {
            Logging.Logger.GetLogger.Debug("param1 = " + param1 + " param2 = " + param2 + " ip = " + ip + " userAgent = " + userAgent);
            DeviceModel device = MainModel.Instance.GetFromSaved(ip, userAgent, mac);
            if (device == null)
            {
                device = new DeviceModel(ip, mac, userAgent, true);
                MainModel.Instance.AddToSaved(device);
            }
            device.IsActive = true;
            // Invoke blocks until AddDevice has run, so the IsAllowed value sent to the controller
            // below already reflects any cap AddDevice applied to this object.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    AddDevice(device);
                }));
            DmsServerController.Instance.AddDeviceAllowed(device.IP, device.Name, device.IsAllowed);

        }

        /// <summary>
        /// With loadFromFile, devices are only de-duplicated by IP and added with no cap check.
        /// Otherwise the cap is enforced, and a device matching an entry by IP and IsSpeaker
        /// updates that entry instead of adding a second one.
        /// </summary>
        public void AddDevice(DeviceModel device, bool loadFromFile = false)
        {
            if (device == null)
                return;
            lock (Devices)
            {
                if (loadFromFile)
                {
                    if(!Devices.Any(x => x.IP == device.IP))
                    {
                        device.PropertyChanged += DevicePropertyChanged;
                        Devices.Add(device);
                    }
                }
                else
                {
                    // If more than ten are already allowed, the excess is blocked from the front
                    // of the list. For example, 12 allowed gives reformatCount 2, so the first two
                    // allowed devices are set to false.
                    if (AllowSharingDevicesCount > MAX_ALLOW_SHARING_DEVICES_COUNT)
                    {
                        int reformatCount = AllowSharingDevicesCount - MAX_ALLOW_SHARING_DEVICES_COUNT;
                        int deviceCount = 0;
                        while (reformatCount > 0)
                        {
                            if(Devices[deviceCount].IsAllowed == true)
                            {
                                Devices[deviceCount].IsAllowed = false;
                                reformatCount--;
                            }
                            deviceCount++;
                        }
                    }
                    var existingDevice = Devices.FirstOrDefault(x => x.IP == device.IP && x.IsSpeaker == device.IsSpeaker);
                    // A new allowed device is blocked when ten are already allowed; a device that
                    // matches an existing entry is left to the merge below.
                    if (device.IsAllowed && AllowSharingDevicesCount >= MAX_ALLOW_SHARING_DEVICES_COUNT && existingDevice == null)
                    {
                        device.IsAllowed = false;
                    }
                    if (existingDevice == null)
                    {
                        device.PropertyChanged += DevicePropertyChanged;
                        Devices.Add(device);
                    }
                    else
                    {
                        existingDevice.IsActive = device.IsActive;
                        if (existingDevice.Name != device.Name)
                            existingDevice.UpdateName(device.Name);
                        if (existingDevice.MAC != device.MAC)
                            existingDevice.MAC = device.MAC;
                        // Only a false IsAllowed is copied onto the existing entry, so through
                        // this path a reconnect can revoke sharing but never grant it.
                        if (device.IsAllowed == false)
                            existingDevice.IsAllowed = device.IsAllowed;
                    }
                }
            }
        }

        /// <summary>
        /// Any add, remove or clear is reported as a "Devices" change, which DevicesPropertyChanged
        /// expands into the count notifications.
        /// </summary>
        private void DevicesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("Devices");
        }

        private void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("IsAllowed".Equals(e.PropertyName))
            {
                DeviceModel device = (DeviceModel)sender;
                // The allowed count already includes this device, so the cap is exceeded only at
                // eleven. Setting IsAllowed back to false comes through this handler again, takes
                // the else branch, and reports false to the controller.
                if (device.IsAllowed && AllowSharingDevicesCount > MAX_ALLOW_SHARING_DEVICES_COUNT)
                {
                    device.IsAllowed = false;
                    // The main window is shown first, then the notice is shown modally, which
                    // holds this handler until the dialog is closed.
                    MainViewModel.Instance.MainWindow.Show();
                    MessageBoxWindow msg = new MessageBoxWindow(DMSResource.panel_1_peripherals_msg, DMSResource.notice);
                    msg.ShowDialog();
                }
                else
                {
                    // The controller update runs on a task so the caller does not wait for it; the
                    // list notification and the saved copy happen right away.
                    Task.Factory.StartNew(() =>
                        DmsServerController.Instance.UpdateDeviceAllowed(device.IP, device.Name, device.IsAllowed)
                    );
                    NotifyPropertyChanged("Devices");
                    MainModel.Instance.AddToSaved(device);
                }
            }
        }

        private void DevicesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("Devices".Equals(e.PropertyName))
            {
                NotifyPropertyChanged("DevicesConnectedCount");
                NotifyPropertyChanged("AllowSharingDevicesCount");
                NotifyPropertyChanged("DevicesConnectedCountString");
                
            }
        }

        #endregion Devices
        #region Speakers

        private void OnSpeakerNameChangeEvent(string ip, string mac, string name)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (Devices)
                    {
                        foreach (DeviceModel device in Devices)
                        {
                            // Every device with this IP is renamed when its display name differs
                            // from the reported one.
                            if (device.IP == ip && device.DisplayName != name)
                            {
                                device.UpdateName(DeviceNameChange(name, device));
                                // The controller gets the renamed device on a task, so the
                                // dispatcher call does not wait for it.
                                Task.Factory.StartNew(() =>
                                    DmsServerController.Instance.UpdateDeviceAllowed(device.IP, device.Name, device.IsAllowed)
                                );
                            }
                        }
                    }
                }));
        }
        #endregion
        /// <summary>
        /// Replaces each occurrence of the display name inside Name. For example, Name "Kitchen
        /// [Speaker]" with DisplayName "Kitchen" and new name "Hall" gives "Hall [Speaker]". If
        /// DisplayName does not occur in Name, Name comes back unchanged.
        /// </summary>
        private string DeviceNameChange(string newDisplayName, DeviceModel device)
        {
            return device.Name.Replace(device.DisplayName, newDisplayName);
        }

        #endregion
    }
}
