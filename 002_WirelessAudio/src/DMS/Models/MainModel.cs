/*
 * Keeps the app's runtime settings in step with the persisted ApplicationInfo and with the media
 * server controller. It exposes state that the UI can bind to through NotifyPropertyChanged. The
 * single instance is built lazily and loads saved folders, content type, auto-start and devices
 * inside a SuppressSave/ResumeSave bracket. Only after that does it subscribe to folder and
 * server-status events and, if the saved status is On, start the server. Later folder edits,
 * status changes and device edits write back into ApplicationInfo, which saves itself to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MVVM.Base;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Helpers;
using WirelessAudio.DMS.Helpers.Enums;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Logging;

namespace WirelessAudio.DMS.Models
{
    public class MainModel : BaseModel, IDisposable
    {
        /// <summary>
        /// The setter copies the value into appInfo, which saves the file unless saving is
        /// suppressed; unlike the other setters it raises no change notification.
        /// </summary>
        public EServerStatus ServerStatus
        {
            get { return serverStatus; }
            set
            {
                serverStatus = value;
                appInfo.ServerStatus = serverStatus;
            }
        }

        /// <summary>
        /// Every assignment, even of an unchanged value, passes the value to RegistryHelper, stores
        /// it in appInfo and raises a notification.
        /// </summary>
        public bool AutoStart
        {
            get { return autoStart; }
            set
            {
                autoStart = value;
                RegistryHelper.SetAutoStart(autoStart);
                appInfo.AutoStart = autoStart;
                NotifyPropertyChanged("AutoStart");
            }
        }

        public RegisterContentsType ContentType
        {
            get { return contentType; }
            set
            {
                // An unchanged value raises no notification and causes no save; in the
                // constructor, a saved type equal to the field's default value therefore notifies
                // nothing.
                if (contentType == value)
                    return;

                contentType = value;
                NotifyPropertyChanged("ContentType");
                appInfo.ContentType = contentType;
                // The content type is one of the two inputs to the restart check, so that check is
                // re-announced as well.
                NotifyPropertyChanged("ServerNeedsRestartToApplyChanges");

                Logger.GetLogger.Debug("ContentType changed to " + contentType);
            }
        }

        public List<string> PathsList => FoldersModel.GetPathsList();

        /// <summary>
        /// Compares without regard to order: the counts must match and no item of list1 may be
        /// missing from list2. For example, {"C:\A","D:\B"} against {"D:\B","C:\A"} gives counts 2
        /// and 2 and an empty Except, so the result is true.
        /// </summary>
        public static bool AreEquivalent(List<string> list1, List<string> list2)
        {
            return list1.Count == list2.Count &&
                !list1.Except(list2).Any();
        }


        /// <summary>
        /// This is true only while the server is Starting or Running and its start-time content
        /// type or folder list differs from the current one. For example, the server started with
        /// two folders and the user adds a third: the counts are 3 and 2, so the result is true.
        /// </summary>
        public bool ServerNeedsRestartToApplyChanges
        {
            get
            {
                return
                    (
                        DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Running
                        || DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Starting
                    )
                    &&
                    (
                        DmsServerController.Instance.ContentTypeOnStart != ContentType ||
                        !AreEquivalent(FoldersModel.GetPathsList(),DmsServerController.Instance.MediaPathOnStart)
                    )
                ;
            }
        }

        /// <summary>
        /// The first access runs the private constructor, which loads the settings and may start
        /// the server.
        /// </summary>
        public static MainModel Instance => _instance == null ? (_instance = new MainModel()) : _instance;


        /// <summary>
        /// Guards every access to appInfo.SavedDevices in the Saved Devices methods. Monitor locks
        /// are reentrant, so AddToSaved and RemoveFromSaved can call GetIndexFromSaved while
        /// already holding the lock.
        /// </summary>
        readonly object _lockSavedDevices = new object();

        #region Construction and Initialization

        private static MainModel _instance;
        EServerStatus serverStatus;
        ApplicationInfo appInfo;
        bool autoStart;
        RegisterContentsType contentType;

        MainModel()
        {
            appInfo = ApplicationInfo.Instance;
            // The ContentType and AutoStart assignments below write back into appInfo, and each
            // write would otherwise rewrite the XML file with the values just read from it.
            appInfo.SuppressSave();
        
            foreach(FolderInfo _folderInfo in appInfo.SavedFolders)
            {
                // The explicit FolderInfo operator returns null when the FolderModel constructor
                // throws.
                FolderModel _folder = (FolderModel)_folderInfo;
                FoldersModel.AddFolder(_folder);
            }

            // These go through the setters so that the registry is synced and the bindings are
            // notified.
            ContentType = appInfo.ContentType;
            AutoStart = appInfo.AutoStart;

            appInfo.ResumeSave();

            // Subscribing after the folders are loaded keeps the loading loop from triggering
            // FoldersChangedHandler and its file writes.
            FoldersModel.Folders.CollectionChanged += FoldersChangedHandler;
            DmsServerController.Instance.OnServerStatusChanged += OnServerStatusChanged;
            LoadAllDevicesFromSaved();

            // ApplicationInfo sets ServerStatus to On both for defaults and after reading the
            // file.
            if (appInfo.ServerStatus == EServerStatus.On)
            {
                DmsServerController.Instance.StartAsync(PathsList, ContentType);
            }
            NotifyPropertyChanged("ServerNeedsRestartToApplyChanges");
        }

        /// <summary>
        /// Running maps to On, and Stopped or Stopping map to Off. Starting and Refreshing leave
        /// the stored status unchanged. Each assignment makes ApplicationInfo save.
        /// </summary>
        private void OnServerStatusChanged(DMSServerStatus oldStatus, DMSServerStatus newStatus)
        {
            if (newStatus == DMSServerStatus.Running)
            {
                appInfo.ServerStatus = EServerStatus.On;
            }
            else if (newStatus == DMSServerStatus.Stopped)
            {
                appInfo.ServerStatus = EServerStatus.Off;
            }
            else if (newStatus == DMSServerStatus.Stopping)
            {
                appInfo.ServerStatus = EServerStatus.Off;
            }

            // Raises notifications for every property derived from the controller's status.
            NotifyPropertyChanged("DMSRunning");
            NotifyPropertyChanged("DMSStartStopEnabled");
            NotifyPropertyChanged("IsContentRefreshing");
            NotifyPropertyChanged("ServerNeedsRestartToApplyChanges");
        }

        void FoldersChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
			saveAppInfoFolders();
            NotifyPropertyChanged("ServerNeedsRestartToApplyChanges");
        }

        void saveAppInfoFolders()
        {
            // Each Clear and Add would otherwise fire SavedFolders.CollectionChanged and rewrite
            // the file; Save afterwards writes once.
            appInfo.SuppressSave();
            appInfo.SavedFolders.Clear();
            foreach (FolderModel _folder in Instance.FoldersModel.Folders)
            {
                appInfo.SavedFolders.Add((FolderInfo)_folder);
            }
            appInfo.ResumeSave();
            appInfo.Save();
        }

        #endregion

        #region Clean-Up

        /// <summary>
        /// The handlers are detached before Stop so that status events raised by stopping no longer
        /// reach OnServerStatusChanged and trigger saves.
        /// </summary>
        public void Dispose()
        {
            Logger.GetLogger.Debug("Dispose is called");
            FoldersModel.Folders.CollectionChanged -= FoldersChangedHandler;
            DmsServerController.Instance.OnServerStatusChanged -= OnServerStatusChanged;
            DmsServerController.Instance.Stop();
            FoldersModel.Dispose();
            DevicesModel.Dispose();
            // SaveSuppressed is static in ApplicationInfo, so from here on no property change
            // writes the file anywhere in the process.
            appInfo.SuppressSave();
            Logger.GetLogger.Debug("Dispose completed");
        }

        #endregion

        #region Properties

        /// <summary>
        /// True in Starting and Refreshing as well as Running.
        /// </summary>
        public bool DMSRunning
        {
            get
            {
                return
                    DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Starting ||
                    DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Running ||
                    DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Refreshing;
            }
        }

        /// <summary>
        /// Returns true for every status except Refreshing.
        /// </summary>
        public bool IsContentRefreshing
        {
            get
            {
                return DmsServerController.Instance.ServerStatus != Server.Enums.DMSServerStatus.Refreshing;
            }
        }

        /// <summary>
        /// Enabled only in the two settled states, Stopped and Running; all transitional states
        /// disable it.
        /// </summary>
        public bool DMSStartStopEnabled
        {
            get
            {
                return DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Stopped || DmsServerController.Instance.ServerStatus == Server.Enums.DMSServerStatus.Running;
            }
        }

        DevicesModel _devicesModel = new DevicesModel();
        public DevicesModel DevicesModel { get { return _devicesModel; } }

        FoldersModel _foldersModel = new FoldersModel();
        public FoldersModel FoldersModel { get { return _foldersModel; } }

        #endregion

        #region Saved Devices

        /// <summary>
        /// IP, name and MAC must all match. When no entry matches, the operator turns null into
        /// null; an exception is logged and also gives null.
        /// </summary>
        public DeviceModel GetFromSaved(string _ip, string _name, string _mac)
        {
           lock (_lockSavedDevices)
            {
                try
                {
                    DeviceInfo info = appInfo.SavedDevices.FirstOrDefault(x => x.IP == _ip && x.Name == _name && x.MAC == _mac);
                    return (DeviceModel)info;

                }catch(Exception e)
                {
                    Logger.GetLogger.Error(e);
                    return null;
                }
            }
        }
        /// <summary>
        /// Matches by IP only. When nothing matches, info is null and IndexOf returns -1.
        /// </summary>
        public Int32 GetIndexFromSaved(DeviceModel _device)
        {
            lock (_lockSavedDevices)
            {
                try
                {
                    DeviceInfo info = appInfo.SavedDevices.FirstOrDefault(x => x.IP == _device.IP);
                    return appInfo.SavedDevices.IndexOf(info);
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Error(e);
                    return -1;
                }
            }
        }

        /// <summary>
        /// An entry with the same IP is removed and the new one appended at the end, so the
        /// device's position changes. The two collection changes each cause a file write.
        /// </summary>
        public void AddToSaved(DeviceModel _device)
        {
            lock (_lockSavedDevices)
            {
                try
                {
                    int idx = GetIndexFromSaved(_device);
                    if (idx > -1)
                    {
                        appInfo.SavedDevices.RemoveAt(idx);
                    }
                    appInfo.SavedDevices.Add((DeviceInfo)_device);
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Error(e);
                }
            }
        }

        /// <summary>
        /// Clear raises a single collection change, so the file is written once.
        /// </summary>
        public void RemoveAllFromSaved()
        {
            lock (_lockSavedDevices)
            {
                try
                {
                    appInfo.SavedDevices.Clear();
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Error(e);
                }
            }
        }

        public void RemoveFromSaved(DeviceModel _device)
        {
            lock (_lockSavedDevices)
            {
                try
                {
                    int idx = GetIndexFromSaved(_device);

                    if (idx > -1)
                    {
                        appInfo.SavedDevices.RemoveAt(idx);
                    }
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Error(e);
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the adds on the application's dispatcher thread and blocks until
        /// they finish, while this thread still holds _lockSavedDevices.
        /// </summary>
        public void LoadAllDevicesFromSaved()
        {
            lock (_lockSavedDevices)
            {
                try
                {
                    Logger.GetLogger.Debug("start loading devices");
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate
                    {
                        foreach (DeviceInfo _deviceInfo in appInfo.SavedDevices)
                        {
                            DevicesModel.AddDevice((DeviceModel)_deviceInfo, true);
                        }
                    });

                    Logger.GetLogger.Debug("done loading devices");
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Error(e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Restores the content type and folder paths the server was started with; nothing happens
        /// while MediaPathOnStart is null.
        /// </summary>
        public void RollBackChanges()
        {
            if (DmsServerController.Instance != null && DmsServerController.Instance.MediaPathOnStart != null)
            {
                ContentType = DmsServerController.Instance.ContentTypeOnStart;
                FoldersModel.SetPaths(
                    DmsServerController.Instance.MediaPathOnStart.ToArray()
                );
                NotifyPropertyChanged("ServerNeedsRestartToApplyChanges");
            }
        }
    }
}
