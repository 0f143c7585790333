/*
 * Drives one native media server object through a managed status, which moves through Starting,
 * Running, Refreshing, Stopping, Closing and Stopped and raises OnServerStatusChanged on each real
 * change. Start picks a native start mode from the content-database state. Stop, RefreshContent
 * and SyncStop move the status onward, and callbacks from the native library (device connections,
 * sync progress) feed back into the status and the public events. The isRestarting flag, guarded
 * by lockDMS, makes device callbacks and the device-permission calls refuse work while a start or
 * stop is under way. The LMC browse and search calls return null unless the status is Running, and
 * they re-encode the strings of each result.
 */
using DMSLibWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WirelessAudio.Devices;
using WirelessAudio.DMS.Helpers;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Moduls;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer;
using WirelessAudio.DMS.Resources;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.Logging;
using WirelessAudio.ViewModels;

namespace WirelessAudio.DMS.Controller
{
    /// <summary>
    /// One instance exists per process, reached through Instance, and it owns the single static
    /// native wrapper, so every caller shares one status and one set of events.
    /// </summary>
    public class DmsServerController
    {
        #region Events

        /// <summary>
        /// Raised only from the ServerStatus setter, with (old, new), after the field has changed;
        /// rejected and unchanged values raise nothing.
        /// </summary>
        public event Action<DMSServerStatus, DMSServerStatus> OnServerStatusChanged;

        /// <summary>
        /// Arguments in order: the two native callback integers, the device IP, the MAC looked up
        /// for that IP, and the user agent; not raised while isRestarting is set.
        /// </summary>
        public event Action<int, int, string, string, string> DeviceConnectionEvent;

        /// <summary>
        /// Raised by UpdateDeviceAllowed with (IP, Name) only when a device is being disallowed and
        /// the native call returned true.
        /// </summary>
        public event Action<string, string> DeviceBlockedEvent;

        /// <summary>
        /// Raised on RefreshContent's worker task, before the media paths are handed to the native
        /// library again.
        /// </summary>
        public event Action AllDeviceBlockedEvent;

        #endregion

        #region Properties
        /// <summary>
        /// When true, the next Start uses the AfterAddContents start mode and then clears this flag
        /// whatever the result; the constructor sets it on a run where application info did not
        /// exist.
        /// </summary>
        public bool IsDBContentMustBeUpdate;
        /// <summary>
        /// Created lazily on first read, so the native setup in the constructor runs the first time
        /// any caller touches Instance.
        /// </summary>
        public static DmsServerController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DmsServerController();
                }

                return instance;
            }
        }

        #endregion

        #region Private members

        private static DmsServerController instance;

        /// <summary>
        /// Static, but assigned only in the private constructor, so it exists once Instance has
        /// been read.
        /// </summary>
        private static DMSLibWrapper.DMS dms;

        /// <summary>
        /// Guards reads and writes of isRestarting and the native RemoveDeviceAllowed call;
        /// RefreshContent also holds it while it sets up its refresh.
        /// </summary>
        private readonly object lockDMS = new object();

        /// <summary>
        /// Thread of the latest StartAsync; checked so only one start thread runs at a time, and
        /// aborted by AbortDmsServer.
        /// </summary>
        private Thread _startTask;

        private Thread _stopTask;

        /// <summary>
        /// Mirrors the value last pushed to the view model; written only in
        /// dms_IsDMSAfterAddContent.
        /// </summary>
        private bool localIsDMSAfterAddContents;

        /// <summary>
        /// Built with an empty path list; it only supplies the device description, thumbnail path
        /// and icons given to the native library. Media paths are set later by Start.
        /// </summary>
        private DMServerInfo dmsInfo;

        private string uuid;

        /// <summary>
        /// Written only through the ServerStatus setter; Start and RefreshContent read it directly
        /// in a few places.
        /// </summary>
        private DMSServerStatus serverStatus;
        #endregion

        #region Constructor

        private DmsServerController()
        {
            // The wrapper is created before anything else because every later step in this
            // constructor configures it.
            dms = new DMSLibWrapper.DMS();
            // A stored UUID keeps the same server identity across runs; when none is stored, a new
            // GUID is generated and saved, so later runs reuse it.
            this.uuid = RegistryHelper.GetDmsUuid();
            if (string.IsNullOrEmpty(uuid))
            {
                uuid = Guid.NewGuid().ToString();
                RegistryHelper.SaveDmsUuid(uuid);
            }

            List<string> mediaPath = new List<string>();
            dmsInfo = new DMServerInfo(mediaPath, RegisterContentsType.InFolder);

            dms.SetInfo(dmsInfo.DeviceName, dmsInfo.Manufacture, dmsInfo.ManufactureUrl, dmsInfo.ModelName, dmsInfo.ModelDesc,
                dmsInfo.ModelNum, dmsInfo.ModelUrl, dmsInfo.SerialNum, uuid);

            Logger.GetLogger.Debug($">>> SPK_DMS_SetInfo(\"{dmsInfo.Manufacture}\", \"{dmsInfo.ManufactureUrl}\", \"{dmsInfo.ModelName}\", \"{dmsInfo.ModelDesc}\", \"{dmsInfo.ModelNum}\", \"{dmsInfo.ModelUrl}\", \"{dmsInfo.SerialNum}\", \"{uuid}\")");

            dms.SetThumbnailPath(dmsInfo.ThumbnailsPath);

            Logger.GetLogger.Debug($">>> SPK_DMS_SetThumbnailPath(\"{dmsInfo.ThumbnailsPath}\")");

            dms.SetDebugLog(true, false);

            Logger.GetLogger.Debug($">>> SPK_DMS_SetDebugLog({true}, {false})");

            SetDeviceIcon();

            // Callbacks are attached only after identity, thumbnails, logging and icons are set.
            dms.DeviceConnectionEvent += new DMSLibWrapper.DMS.DeviceConnectionEventHandlerManage(DeviceConnectionEventHandler);
            dms.DLNASyncCallBackEvent += new DMSLibWrapper.DMS.DLNASyncCallBackHandler(dms_DLNASyncCallBackEvent);

            // This extra wait is added once to the sleep after the first Start's alive message and
            // then reset to 0 there. The first start waits 1500 + 2000 = 3500 ms, and later starts
            // wait 1500 ms.
            _addedTimeOut = 2000;

            // The flag is cleared here, so the forced database rebuild happens on one Start only.
            if (ApplicationInfo.Instance.ApplicationInfoDoesNotExist)
            {
                ApplicationInfo.Instance.ApplicationInfoDoesNotExist = false;
                IsDBContentMustBeUpdate = true;
            }
        }

        /// <summary>
        /// Registers only icons whose Exist is true; missing icon files are skipped silently. Start
        /// calls this again when the caller reports an IP change.
        /// </summary>
        private void SetDeviceIcon()
        {
            foreach (IconInfo icon in dmsInfo.IconsList)
            {
                if (icon.Exist)
                {
                    dms.AddDeviceIcon(icon.IconPath, icon.Width, icon.Height, icon.Depth, icon.Size);

                    Logger.GetLogger.Debug($">>> SPK_DMS_AddDeviceIcon(\"{icon.IconPath}\", {icon.Width}, {icon.Height}, {icon.Depth}, {icon.Size})");
                }
            }
        }

        /// <summary>
        /// Sets the view model's after-add-contents flag on the UI thread through a synchronous
        /// Dispatcher.Invoke. Any exception, such as a null Application.Current or MainWindow, is
        /// swallowed, so callers on worker threads carry on.
        /// </summary>
        private void dms_IsDMSAfterAddContent(bool val)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainApplicationViewModel mavm = Application.Current.MainWindow.DataContext as MainApplicationViewModel;
                    if (mavm != null)
                    {
                        localIsDMSAfterAddContents = mavm.IsDMSAfterAddContents = val;
                    }
                }));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handles native sync progress. Every callback sets isRefreshing to true, and only the
        /// completion branch below sets it back to false.
        /// </summary>
        private void dms_DLNASyncCallBackEvent(int param1, int param2, int param3)
        {
            Logger.GetLogger.Debug($"DLNASyncCallBackEvent param1 - {param1}, param2 - {param2}, param3 - {param3}");
            isRefreshing = true;
            // Example: (10, 100, 0) shows the refresh-error box and then schedules completion, and
            // (13, 100, 5) schedules completion with no box. Any other param2 with 10 or 13 only
            // logs.
            if (param1 == 10 || param1 == 13)
            {
                if (param2 == 100)
                {
                    if (param3 == 0)
                    {
                        MessageBoxWindow message = new MessageBoxWindow(DMSResource.ErrorRefreshDB, DMSResource.Error);
                        message.Show();
                    }

                    isRefreshing = false;
                    // After 1500 ms, the worker task sets Running, marks the database complete and
                    // clears the view model flag. If SyncStop has already set Closing, the Running
                    // assignment is rejected by the setter.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(1500);
                        ServerStatus = DMSServerStatus.Running;
                        SetDBCompleteState(1);
                        dms_IsDMSAfterAddContent(false);
                    });
                }
            }
            else if (param1 == 15 && ServerStatus == DMSServerStatus.Closing)
            {
                ServerStatus = DMSServerStatus.Stopped;
            }
        }

        private void DeviceConnectionEventHandler(int param1, int param2, string ip, string userAgent)
        {
            // While Start or Stop is between its isRestarting set and clear, connection callbacks
            // are logged and dropped, with no MAC lookup or alive message.
            if (isRestarting)
            {
                Logger.GetLogger.Debug($">>> DEVICE_CONNECTED_CALLBACK({param1}, {param2}, \"{ip}\", \"{userAgent}\", but DMSServer doesn't start yet, so we ignore this callback)");
                return;
            }
            var mac = GetMACByIP.GetMAC(ip);     // the wrapper hands over the user agent decoded

            Logger.GetLogger.Debug($">>> DEVICE_CONNECTED_CALLBACK({param1}, {param2}, \"{ip}\", \"{userAgent}\")");
            // Each connection restarts the debounced alive timer, so a burst of connections yields
            // one SendAlive about 3 s after the last one.
            SendAliveMsgWithTimer();
            if (DeviceConnectionEvent != null)
            {
                DeviceConnectionEvent(param1, param2, ip, mac, userAgent);
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// Raised by OnSpeakerNameChangedEvent with the speaker's IP, MAC and name, in that order.
        /// </summary>
        public event Action<string, string, string> SpeakerNameChangeEvent;

        #endregion

        #region Properties

        public DMSServerStatus ServerStatus
        {
            get
            {
                return serverStatus;
            }
            private set
            {
                // Assigning the current value does nothing, and no event is raised.
                if (serverStatus != value)
                {
                    // Closing is sticky: once SyncStop sets it, only Stopped is accepted. For
                    // example, the Running assignment from a pending refresh task is silently
                    // dropped.
                    if (serverStatus == DMSServerStatus.Closing && value != DMSServerStatus.Stopped)
                    {
                        return;
                    }
                    DMSServerStatus oldValue = serverStatus;
                    serverStatus = value;

                    Logger.GetLogger.Debug("Server status changed from " + oldValue + " to " + serverStatus);
                    if (OnServerStatusChanged != null)
                    {
                        OnServerStatusChanged(oldValue, serverStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Queried from the native library on every read and cast to the enum, so two reads can
        /// differ.
        /// </summary>
        public DMServerStatusNative ServerStatusNative
        {
            get
            {
                return (DMServerStatusNative)dms.GetCurrentStatus();
            }
        }

        /// <summary>
        /// Both views must agree. A managed Running with a native status other than NRunning still
        /// refuses the device-permission calls.
        /// </summary>
        private bool RuntimeExecutionAllowed
        {
            get
            {
                return ServerStatus == DMSServerStatus.Running && ServerStatusNative == DMServerStatusNative.NRunning;
            }
        }

        /// <summary>
        /// A copy of the paths last passed to Start or RefreshContent; RefreshContent updates it
        /// before its refresh has finished.
        /// </summary>
        public List<string> MediaPathOnStart
        {
            get;
            private set;
        }

        public RegisterContentsType ContentTypeOnStart
        {
            get;
            private set;
        }

        #endregion

        #region Server control

        /// <summary>
        /// Starts the Digital Media Server
        /// </summary>
        /// <param name="_mediaPath">Full path to a root directory with media content</param>
        /// <param name="_contentType">Type of content that should be shared through DMS</param>
        /// <returns>Execution result</returns>
        public ServerStartResult Start(List<string> _mediaPaths, RegisterContentsType _contentType, bool IsIPChanged = false)
        {
            // Start blocks the calling thread for at least 2 s on success (500 ms plus 1500 ms, or
            // 3500 ms extra on the first start). StartAsync and RestartAsync run it on their own
            // threads.
            Logger.GetLogger.Debug("Starting DMS (ContentType: " + _contentType + ". MediaPath: " + String.Join(";", _mediaPaths) + ")");
            Logger.GetLogger.Debug($"IsDBContentMustBeUpdate - {IsDBContentMustBeUpdate}");
            // Passes when any non-loopback interface is up, so a wired link also counts.
            if (!IsNetworkAvailable())
            {
                Logger.GetLogger.Debug("Network is not connect");
                Logger.GetLogger.Debug($"Dms server status is {serverStatus}");
                return ServerStartResult.WiFiIsNotConnectedError;
            }
            DMSServerStatus status = ServerStatus;
            DMServerStatusNative nativeStatus = ServerStatusNative;

            Logger.GetLogger.Debug("Status: " + status + ". NativeSatatus: " + nativeStatus);
            // Both statuses must be stopped. For example, a managed Stopped with a native NRunning
            // returns DMServerAlreadyRunningError and changes nothing.
            if (status != DMSServerStatus.Stopped || nativeStatus != DMServerStatusNative.NStopped)
            {
                Logger.GetLogger.Debug("Returning");
                return ServerStartResult.DMServerAlreadyRunningError;
            }
            lock (lockDMS)
            {
                // From here until the native start finishes, connection callbacks and the
                // device-permission calls are refused.
                isRestarting = true;
            }
            ServerStatus = DMSServerStatus.Starting;
            if (IsIPChanged)
            {
                SetDeviceIcon();
            }
            // Copied, so later changes to the caller's list do not alter the recorded paths.
            MediaPathOnStart = new List<string>(_mediaPaths);
            ContentTypeOnStart = _contentType;
            dms.SetMediaPath(_mediaPaths.ToArray());

            Logger.GetLogger.Debug($">>> SPK_DMS_SetMediaPath([{string.Join(",", _mediaPaths.ToArray())}])");

            dms.SetRegisterContentsType(RegisterContentsTypeEx.Value(_contentType));

            Logger.GetLogger.Debug($">>> SPK_DMS_SetRegisterContentsType({RegisterContentsTypeEx.Value(_contentType)})");
            ServerStartResult result;
            // Mode choice: a forced rebuild uses AfterAddContents. Otherwise Start tries Only; on
            // DataBaseError it falls back to AfterAddContents, and on success with a database
            // state of 0 it starts a background refresh.
            if (IsDBContentMustBeUpdate)
            {
                result = StartDMSAfterAddContents();
                IsDBContentMustBeUpdate = false;
            }
            else
            {
                int status1 = dms.GetCurrentStatus();
                Logger.GetLogger.Debug($"status is {status1}");
                result = StartDMSOnly();
                if (result == ServerStartResult.DataBaseError)
                {
                    result = StartDMSAfterAddContents();
                    if (_mediaPaths.Count == 0)
                    {
                        dms_IsDMSAfterAddContent(false);
                    }
                }
                else if (GetDBCompleteState() == 0)
                {
                    Logger.GetLogger.Debug("GetDBCompleteState return 0 so need refresh DB");
                    // RefreshContent runs here while the status is Starting, so its Stopped guard
                    // passes. It sets Refreshing and returns at once, and result is forced to
                    // Success even though the refresh is still in progress.
                    RefreshContent(_mediaPaths, _contentType);
                    result = ServerStartResult.Success;
                }
            }

            // If SyncStop or the sync callback has moved the status to Closing or Stopped during
            // the start, the method reports DataBaseError and skips clearing isRestarting and the
            // alive message.
            if (ServerStatus == DMSServerStatus.Closing || ServerStatus == DMSServerStatus.Stopped)
            {
                return ServerStartResult.DataBaseError;
            }

            lock (lockDMS)
            {
                isRestarting = false;
            }

            //'AllowAllDevice == false' means blocked all devices
            //'AllowAllDevice == true' means allow all devices
            bool IsConnectDevice = false;
            // Sent on every start after isRestarting is cleared, so device access is reset to this
            // value each time the server starts.
            dms.SetAccessAllDevice(IsConnectDevice);

            Logger.GetLogger.Debug($">>> SPK_DMS_SetAccessAllDevice({IsConnectDevice})");

            Thread.Sleep(500);

            // Skipped only when a refresh launched above is in progress and the result is Success;
            // in that case the refresh task sets Running. In every other case an alive message is
            // sent, the method waits, and it settles on Running or Stopped by result.
            if (serverStatus != DMSServerStatus.Refreshing || result != ServerStartResult.Success)
            {
                SendAliveMsg();
                Thread.Sleep(1500 + _addedTimeOut);
                _addedTimeOut = 0;
                if (result == ServerStartResult.Success)
                {
                    ServerStatus = DMSServerStatus.Running;
                }
                else
                {
                    ServerStatus = DMSServerStatus.Stopped;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets Refreshing synchronously and does the native work on a worker task, which waits 2 s
        /// after RefreshContents and then sets Running and marks the database complete. Stop spins
        /// on Refreshing, so it waits for this task.
        /// </summary>
        public void RefreshContent(List<string> mediaPath, RegisterContentsType contentType)
        {
            if (ServerStatus == DMSServerStatus.Stopped)
            {
                return;     // a refresh would leave it shown Running though never started; Start's own refresh comes while Starting
            }
            lock (lockDMS)
            {
                try
                {
                    // Hides music availability in the UI before the refresh. Invoke is
                    // synchronous, so the status changes only after the UI has updated.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MainApplicationViewModel mavm = Application.Current.MainWindow.DataContext as MainApplicationViewModel;
                        if (mavm != null)
                        {
                            mavm.IsMusicAvailable = Visibility.Collapsed;
                        }
                    }));
                    ServerStatus = DMSServerStatus.Refreshing;
                    Logger.GetLogger.Debug("Start refreshing content");
                    MediaPathOnStart = new List<string>(mediaPath);
                    ContentTypeOnStart = contentType;
                    Task.Factory.StartNew(() =>
                    {
                        if (AllDeviceBlockedEvent != null)
                        {
                            AllDeviceBlockedEvent();
                        }
                        dms.SetMediaPath(mediaPath.ToArray());
                        dms.SetRegisterContentsType(RegisterContentsTypeEx.Value(contentType));
                        // The refresh result is only logged; Running and the complete state are
                        // set even when it is -1.
                        int dbresult = dms.RefreshContents();

                        Logger.GetLogger.Debug($"RefreshConntents return result {dbresult} (result -1 means RefreshContents raised exception)");

                        Thread.Sleep(2000);
                        ServerStatus = DMSServerStatus.Running;
                        Logger.GetLogger.Debug($"calling SetDBCompleteState(1)");
                        SetDBCompleteState(1);
                    });
                }
                catch (Exception e)
                {
                    Logger.GetLogger.Debug("Exception in RefreshContent" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Marks the status Refreshing for about 700 ms around one SendAlive, so a concurrent Stop
        /// waits. It then sets Running whatever the status was before.
        /// </summary>
        public void Refreshing_SendAliveMessages()
        {
            ServerStatus = DMSServerStatus.Refreshing;
            Task.Factory.StartNew(() =>
            {
                SendAliveMsg();
                Thread.Sleep(700);
                ServerStatus = DMSServerStatus.Running;
            });
        }

        /// <summary>
        /// A null or empty MAC does nothing. Otherwise it sends on a worker task and returns at
        /// once, and the native result is only logged.
        /// </summary>
        public void SendAliveMsgWithMac(string speakerMac)
        {
            if (!string.IsNullOrEmpty(speakerMac))
            {
                Task.Factory.StartNew(() =>
                {
                    int ret = dms.SendAliveMac(speakerMac);
                    Logger.GetLogger.Debug($">>> SPK_DMS_SendAliveMac() with Mac {speakerMac} and result is {ret}");
                });
            }
        }
        /// <summary>
        /// A -1 result is retried exactly once, and any other value is accepted as it is.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        private void SendAliveMsg()
        {
            try
            {
                int result = dms.SendAlive();
                Logger.GetLogger.Debug(">>> SPK_DMS_SendAlive() with result - " + result);
                if (result == -1)
                {
                    result = dms.SendAlive();
                    Logger.GetLogger.Debug(">>> SPK_DMS_SendAlive() with result - " + result);
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger.Error(e);
            }
        }

        /// <summary>
        /// Debounce. The first call starts a task that polls every 100 ms and gives up after 30
        /// quiet polls (about 3 s). Each later call sets IsSendIliveMsg, which resets the count.
        /// Example: calls at 0 s and 1 s give one alive message at about 4 s.
        /// </summary>
        public void SendAliveMsgWithTimer()
        {
            IsSendIliveMsg = true;
            if (!IsTimerStartted)
            {
                IsTimerStartted = true;
                // Cleared right after being set, so the call that starts the timer does not count
                // as a reset.
                IsSendIliveMsg = false;
                Task.Factory.StartNew(() =>
                 {
                     int count = 0;
                     while (count < 30)
                     {
                         Thread.Sleep(100);
                         count++;
                         if (IsSendIliveMsg)
                         {
                             count = 0;
                             IsSendIliveMsg = false;
                         }
                     }
                     // The alive message is sent only while the status is Running or Starting;
                     // other states log and skip it.
                     if (ServerStatus != DMSServerStatus.Running && ServerStatus != DMSServerStatus.Starting)
                     {
                         Logger.GetLogger.Debug($"Server status is {ServerStatus} so app doesn't call sendAlive()");
                     }
                     else
                     {
                         Logger.GetLogger.Debug("Call SendAlive()");
                         SendAliveMsg();
                     }
                     // Cleared only after the wait, so the next call after this point starts a
                     // fresh timer.
                     IsTimerStartted = false;
                 });
            }
        }

        /// <summary>
        /// Stops the Digital Media Server
        /// </summary>
        /// <returns>Execution result</returns>
        public ServerStopResult Stop()
        {
            // Blocks the calling thread while a refresh runs, and for 1 s after a native stop.
            // Only a managed Running status can be stopped.
            Logger.GetLogger.Debug("Stopping DMS ( Status: " + ServerStatus + ". NativeSatatus: " + ServerStatusNative + " )");
            bool wasRestarting;
            lock (lockDMS)
            {
                // The previous flag is kept so the early return can restore it; a completed stop
                // clears the flag instead.
                wasRestarting = isRestarting;
                isRestarting = true;
            }
            // The native status is read before the Refreshing wait, so the native stop decision
            // uses this earlier value.
            DMServerStatusNative nativeStatus = ServerStatusNative;
            Logger.GetLogger.Debug("Status: " + ServerStatus + ". NativeSatatus: " + nativeStatus);

            // Waits in 100 ms steps until RefreshContent or Refreshing_SendAliveMessages sets
            // Running; it has no timeout.
            while (ServerStatus == DMSServerStatus.Refreshing)
            {
                Thread.Sleep(100);
            }

            // Example: Starting or Stopped returns ErrorServerStatus without touching the native
            // server.
            if (ServerStatus != DMSServerStatus.Running)
            {
                Logger.GetLogger.Debug("Returning");
                lock (lockDMS)
                {
                    isRestarting = wasRestarting;     // nothing was stopped: the flag goes back as Stop found it
                }
                return ServerStopResult.ErrorServerStatus;
            }
            ServerStatus = DMSServerStatus.Stopping;
            ServerStopResult result = ServerStopResult.Success;

            // When the native status was not NRunning, no native call is made, result stays
            // Success and the managed status becomes Stopped.
            if (nativeStatus == DMServerStatusNative.NRunning)
            {
                result = (ServerStopResult)dms.Stop();
                Logger.GetLogger.Debug($">>> PC_DMS_Stop(); result = {result}");
                Logger.GetLogger.Debug("NativeSatatus: " + ServerStatusNative);
                Thread.Sleep(1000);
            }

            if (result == ServerStopResult.Success)
            {
                ServerStatus = DMSServerStatus.Stopped;
            }
            else
            {
                // A failed native stop puts the managed status back to Running.
                ServerStatus = DMSServerStatus.Running;
            }

            lock (lockDMS)
            {
                isRestarting = false;
            }

            return result;
        }

        /// <summary>
        /// Starts the Digital Media Server (in it's own thread)
        /// </summary>
        /// <param name="_mediaPath">Full path to a root directory with media content</param>
        /// <param name="_contentType">Type of content that should be shared through DMS</param>
        public void StartAsync(List<string> _mediaPaths, RegisterContentsType _contentType)
        {
            // A second call while the start thread is alive is ignored silently, and Start's
            // result is discarded.
            if (_startTask != null && _startTask.IsAlive)
            {
                return;
            }
            _startTask = new Thread(() => Start(_mediaPaths, _contentType));
            _startTask.Start();
        }

        /// <summary>
        /// Stops the Digital Media Server (in it's own thread)
        /// </summary>
        public void StopAsync()
        {
            // A second call while the stop thread is alive is ignored, and Stop's result is
            // discarded.
            if (_stopTask != null && _stopTask.IsAlive)
            {
                return;
            }
            _stopTask = new Thread(() => Stop());
            _stopTask.Start();
        }

        /// <summary>
        /// Restarts the DMS server and re-registers content
        /// </summary>
        /// <param name="_mediaPath"></param>
        /// <param name="_contentType"></param>
        public void RestartAsync(List<string> _mediaPaths, RegisterContentsType _contentType, bool IsIPChanged = false)
        {
            Logger.GetLogger.Debug("Restarting DMS...");
            // Does nothing unless the status is Running. If the native stop fails, the status
            // returns to Running, so the Start that follows returns DMServerAlreadyRunningError.
            if (ServerStatus == DMSServerStatus.Running)
            {
                new Thread(() =>
                {
                    ServerStopResult StopResult = this.Stop();
                    Logger.GetLogger.Debug($"Stop compleated with result {StopResult}");
                    if (StopResult != ServerStopResult.ErrorServerStatus)
                    {
                        this.Start(_mediaPaths, _contentType, IsIPChanged);
                    }

                }).Start();
            }
        }

        /// <summary>
        /// Returns false when refused because of isRestarting or status, and also when the native
        /// call fails, so callers cannot tell these apart. Here the native call runs under lockDMS.
        /// </summary>
        public bool RemoveDeviceAllowed(string IP, string Name)
        {
            Logger.GetLogger.Debug("Status: " + ServerStatus + ". NativeStatus: " + ServerStatusNative + ".");

            lock (lockDMS)
            {
                if (isRestarting)
                {
                    Logger.GetLogger.Debug($"Dms status is {ServerStatus}, so cann't call API library");
                    return false;
                }
            }

            if (!RuntimeExecutionAllowed)
            {
                Logger.GetLogger.Debug("Returning ( Status: " + ServerStatus + ". NativeStatus: " + ServerStatusNative + " )");
                return false;
            }
            bool result;
            lock (lockDMS)
            {
                result = dms.RemoveDeviceAllowed(IP, Name);
            }

            Logger.GetLogger.Debug($">>> SPK_DMS_RemoveDeviceAllowed(\"{IP}\", \"{Name}\") return result {result}");
            return result;
        }

        /// <summary>
        /// Same guards as RemoveDeviceAllowed, but the native call runs outside lockDMS.
        /// </summary>
        public bool AddDeviceAllowed(string IP, string Name, bool IsAllowed)
        {
            Logger.GetLogger.Debug("Status: " + ServerStatus + ". NativeStatus: " + ServerStatusNative + ".");

            lock (lockDMS)
            {
                if (isRestarting)
                {
                    Logger.GetLogger.Debug($"Dms status is {ServerStatus}, so cann't call API library");
                    return false;
                }
            }

            if (!RuntimeExecutionAllowed)
            {
                Logger.GetLogger.Debug("Returning ( Status: " + ServerStatus + ". NativeSatatus: " + ServerStatusNative + " )");
                return false;
            }
            bool result = dms.AddDeviceAllowed(IP, Name, IsAllowed);

            Logger.GetLogger.Debug($">>> SPK_DMS_AddDeviceAllowed(\"{IP}\", \"{Name}\", \"{IsAllowed}\"); result = {result}");

            return result;
        }

        /// <summary>
        /// Same guards as RemoveDeviceAllowed. A successful disallow raises DeviceBlockedEvent, and
        /// an allow schedules a debounced alive message whatever the native result.
        /// </summary>
        public bool UpdateDeviceAllowed(string IP, string Name, bool IsAllowed)
        {
            Logger.GetLogger.Debug("Status: " + ServerStatus + ". NativeStatus: " + ServerStatusNative + ".");

            lock (lockDMS)
            {
                if (isRestarting)
                {
                    Logger.GetLogger.Debug($"Dms status is {ServerStatus}, so cann't call API library");
                    return false;
                }
            }

            if (!RuntimeExecutionAllowed)
            {
                Logger.GetLogger.Debug("Returning ( Status: " + ServerStatus + ". NativeSatatus: " + ServerStatusNative + " )");
                return false;
            }
            bool result = dms.UpdateDeviceAllowed(IP, Name, IsAllowed);

            if (!IsAllowed)
            {
                if (result && DeviceBlockedEvent != null)
                {
                    DeviceBlockedEvent(IP, Name);
                }
            }

            Logger.GetLogger.Debug($">>> SPK_DMS_UpdateDeviceAllowed(\"{IP}\", \"{Name}\", \"{IsAllowed}\"); result = {result}");

            if (IsAllowed)
            {
                SendAliveMsgWithTimer();
            }

            return result;
        }

        /// <summary>
        /// Aborts only live threads; the managed status and isRestarting are left as they were.
        /// </summary>
        public void AbortDmsServer()
        {
            if (_startTask != null && _startTask.IsAlive)
            {
                _startTask.Abort();
            }
            if (_stopTask != null && _stopTask.IsAlive)
            {
                _stopTask.Abort();
            }
        }

        /// <summary>
        /// Closing is set before the native call, which makes the status accept only Stopped. The
        /// sync callback with param1 15 later completes the change to Stopped.
        /// </summary>
        public int SyncStop()
        {
            ServerStatus = DMSServerStatus.Closing;
            int result = dms.SyncStop();
            Logger.GetLogger.Debug($"syncStop result is {result} (-101 means that syncStop() raised Exception)");
            return result;
        }

        /// <summary>
        /// Reads the state back after writing it, only for the log, and returns the result of the
        /// write.
        /// </summary>
        public int SetDBCompleteState(int db_state = 1)
        {
            int result = dms.SetDBCompleteState(db_state);
            Logger.GetLogger.Debug($"SetDBCompleteState set is {db_state}, and result is - {result}");
            GetDBCompleteState();
            return result;
        }

        /// <summary>
        /// Start treats a return of 0 after a successful Only start as a database that needs a
        /// refresh.
        /// </summary>
        public int GetDBCompleteState()
        {
            int result = dms.GetDBCompleteState();
            Logger.GetLogger.Debug($"GetDBCompleteState result is - {result}");
            return result;
        }

        /// <summary>
        /// Forwards the sender's IP, MAC and name to SpeakerNameChangeEvent subscribers.
        /// </summary>
        public void OnSpeakerNameChangedEvent(BaseSpeakerViewModel sender)
        {
            SpeakerNameChangeEvent(sender.SpeakerIp, sender.SpeakerMAC, sender.SpeakerName);
        }

        private ServerStartResult StartDMSAfterAddContents()
        {
            // The native server is stopped first; its result is cast to ServerStartResult only for
            // the log.
            var stopResult = (ServerStartResult)dms.Stop();
            Logger.GetLogger.Debug($">>> PC_DMS_Stop_result = {stopResult}");
            Logger.GetLogger.Debug($"Dms start with mode AfterAddContents");
            // The view model flag is set before the start; the sync completion callback, or Start
            // with an empty path list, clears it.
            dms_IsDMSAfterAddContent(true);
            int flag = ServerStartEx.Value(ServerStart.AfterAddContents);
            ServerStartResult result = (ServerStartResult)dms.Start(flag);

            Logger.GetLogger.Debug($">>> PC_DMS_Start({flag}); result = {result}");
            Logger.GetLogger.Debug("NativeStatus: " + ServerStatusNative);
            return result;
        }

        private ServerStartResult StartDMSOnly()
        {
            Logger.GetLogger.Debug($"Dms start with mode Only");
            // The Only mode starts without re-adding contents; Start falls back to
            // AfterAddContents when this returns DataBaseError.
            int flag = ServerStartEx.Value(ServerStart.Only);
            ServerStartResult result = (ServerStartResult)dms.Start(flag);

            Logger.GetLogger.Debug($">>> PC_DMS_Start({flag}); result = {result}");
            Logger.GetLogger.Debug("NativeStatus: " + ServerStatusNative);
            return result;
        }

        #endregion

        /// <summary>
        /// Set by Start and Stop; read without the lock in DeviceConnectionEventHandler.
        /// </summary>
        bool isRestarting = false;
        private bool isRefreshing = false;
        /// <summary>
        /// Extra milliseconds added once to Start's post-alive sleep; see the constructor.
        /// </summary>
        int _addedTimeOut;
        /// <summary>
        /// Set by each SendAliveMsgWithTimer call to reset the running countdown.
        /// </summary>
        private bool IsSendIliveMsg = false;
        /// <summary>
        /// True while a debounce task is counting, so only one such task runs at a time.
        /// </summary>
        private bool IsTimerStartted = false;
        /// <summary>
        /// Returns true on the first interface that is up and not loopback; with only loopback, or
        /// nothing up, it returns false.
        /// </summary>
        private bool IsNetworkAvailable()
        {
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.OperationalStatus == OperationalStatus.Up)
                    return true;
            }
            return false;
        }

        #region LocalMediaControl

        /// <summary>
        /// Returns null when the status is not Running or when the native call throws. Unlike the
        /// list calls, its result is not re-encoded.
        /// </summary>
        public object LMC_GetObjectInfo(string browseId)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }

            try
            {
                return dms.LMC_GetObjectInfo(browseId);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Pattern for all list and search calls below: null unless the status is Running, then
        /// paging arguments are passed through and the result is re-encoded.
        /// </summary>
        public LMC_Info LMC_GetSongs(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetSongs(startIdx, requestCnt));
        }

        public LMC_Info LMC_GetArtistList(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetArtistList(startIdx, requestCnt));
        }

        public LMC_Info LMC_GetGenreList(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetGenreList(startIdx, requestCnt));
        }

        public LMC_Info LMC_GetAlbumList(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetAlbumList(startIdx, requestCnt));
        }

        public LMC_Info LMC_GetYearList(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetYearList(startIdx, requestCnt));
        }

        public LMC_Info LMC_GetFolderList(string folderId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetFolderList(folderId, startIdx, requestCnt));
        }

        public LMC_Info LMC_GetContentsOfArtist(string artistId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetContentsOfArtist(artistId, startIdx, requestCnt));
        }


        public LMC_Info LMC_GetContentsOfAlbum(string albumId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetContentsOfAlbum(albumId, startIdx, requestCnt));
        }


        public LMC_Info LMC_GetContentsOfGenre(string genreId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetContentsOfGenre(genreId, startIdx, requestCnt));
        }


        public LMC_Info LMC_GetContentsOfYear(string yearId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetContentsOfYear(yearId, startIdx, requestCnt));
        }

        public LMC_Info LMC_GetContentsOfFolder(string folderId, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetContentsOfFolder(folderId, startIdx, requestCnt));
        }

        /// <summary>
        /// Passes both category types and the paging window through unchanged.
        /// </summary>
        public LMC_Info LMC_BrowseMixed(string categoryType1, string categoryType2, int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_BrowseMixed(categoryType1, categoryType2, startIdx, requestCnt));
        }

        public LMC_Info LMC_GetSongsByArtist(int startIdx, int requestCnt)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_GetSongsByArtist(startIdx, requestCnt));
        }

        public LMC_Info LMC_SearchByTitle(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByTitle(startIdx, requestCnt, keyword));
        }

        public LMC_Info LMC_SearchByAlbum(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByAlbum(startIdx, requestCnt, keyword));
        }

        public LMC_Info LMC_SearchByArtist(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByArtist(startIdx, requestCnt, keyword));

        }
        public LMC_Info LMC_SearchByGenre(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByGenre(startIdx, requestCnt, keyword));
        }
        /// <summary>
        /// Calls the same native search as LMC_SearchByAlbum, so both return the same results.
        /// </summary>
        public LMC_Info LMC_GetAlbumSearch(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByAlbum(startIdx, requestCnt, keyword));
        }
        /// <summary>
        /// Calls the same native search as LMC_SearchByArtist, so both return the same results.
        /// </summary>
        public LMC_Info LMC_GetArtistSearch(int startIdx, int requestCnt, string keyword)
        {
            if (ServerStatus != DMSServerStatus.Running)
            {
                return null;
            }
            return NormalizeEncodingLMCInfo(dms.LMC_SearchByArtist(startIdx, requestCnt, keyword));
        }

        /// <summary>
        /// Re-encodes strings in place. Entries of type 1 are cast to LMC_ContainerInfo, entries of
        /// type 2 to LMC_ItemInfo, and other types are left untouched. A null info is returned as
        /// it is.
        /// </summary>
        private LMC_Info NormalizeEncodingLMCInfo(LMC_Info info)
        {
            if (info == null)
            {
                return info;
            }

            foreach (var item in info.lmcList)
            {
                if (item.type == 1)
                {
                    LMC_ContainerInfo obj = (LMC_ContainerInfo)item.@object;
                    obj.albumArtLocalPath = EncodingHelper.ToNormalEncoding(obj.albumArtLocalPath);
                    obj.albumArtUri = EncodingHelper.ToNormalEncoding(obj.albumArtUri);
                    obj.artist = EncodingHelper.ToNormalEncoding(obj.artist);
                    obj.browseID = EncodingHelper.ToNormalEncoding(obj.browseID);
                    obj.parentID = EncodingHelper.ToNormalEncoding(obj.parentID);
                    obj.title = EncodingHelper.ToNormalEncoding(obj.title);
                    item.@object = obj;
                }
                else if (item.type == 2)
                {
                    var obj = (LMC_ItemInfo)item.@object;
                    obj.album = EncodingHelper.ToNormalEncoding(obj.album);
                    obj.albumArtLocalPath = EncodingHelper.ToNormalEncoding(obj.albumArtLocalPath);
                    // Keeps only the part after the last '/'. For example, "a/b/c.jpg" becomes
                    // "c.jpg", and a value without '/' stays whole.
                    obj.albumArtUri = EncodingHelper.ToNormalEncoding(obj.albumArtUri).Split('/').ToList().LastOrDefault();
                    obj.artist = EncodingHelper.ToNormalEncoding(obj.artist);
                    // Keeps only the part after the last ':'. For example, "x:y:123" becomes
                    // "123".
                    obj.browseID = EncodingHelper.ToNormalEncoding(obj.browseID).Split(':').ToList().LastOrDefault();
                    obj.date = EncodingHelper.ToNormalEncoding(obj.date);
                    obj.genre = EncodingHelper.ToNormalEncoding(obj.genre);
                    obj.localFilePath = EncodingHelper.ToNormalEncoding(obj.localFilePath);
                    obj.mood = EncodingHelper.ToNormalEncoding(obj.mood);
                    obj.parentID = EncodingHelper.ToNormalEncoding(obj.parentID);
                    obj.protocolInfo = EncodingHelper.ToNormalEncoding(obj.protocolInfo);
                    obj.title = EncodingHelper.ToNormalEncoding(obj.title);
                    obj.url = EncodingHelper.ToNormalEncoding(obj.url);
                    obj.year = EncodingHelper.ToNormalEncoding(obj.year);
                    item.@object = obj;
                }
            }

            return info;
        }

        #endregion
    }
}
