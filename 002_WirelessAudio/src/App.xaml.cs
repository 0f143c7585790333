using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using IoC;
using Microsoft.Shell;
using WirelessAudio.DMS;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Logging;
using WirelessAudio.Properties;
using WirelessAudio.Resources;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.ViewModels;
using WirelessAudio.Views;
using WirelessAudio.Views.SetupWizards;
using WirelessAudio.Views.SetupWizards.SingleSpeakerSetup;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio
{
    /// <summary>
    /// Interaction logic for App.xaml.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        private const string _pipeName = "QuavilorMultiroom";
        private const string _DmsPath = "C:\\Program Files (x86)\\Quavilor\\Quavilor Multiroom";
        private const string _DmsPathWindow = "C:\\Program Files\\Quavilor\\Quavilor Multiroom";
        public static bool IsDMSMainWindowVisible = false;
        private MainApplicationView _mainApplicationView;
        private MainApplicationViewModel _mainApplicationViewModel;
        public event DelegateMessage PipeMessage;
        public delegate void DelegateMessage(string Reply);
        private DMSApp _dmsApp = null;
        private Mutex m_Mutex;

        /// <summary>
        /// Initializes a new instance of the <see cref="App" /> class.
        /// The real logger will be used instead of the dummy one.
        /// </summary>
        public App()
        {
            Logger.IsDummyLogger = false;
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(_pipeName))
            {
                var application = new App();

                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Brings the application to forefront.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>True if the signal from the external command line arguments was successfully handled; otherwise, false.</returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // The second instance's "-puid <playlist id>" is played here, as a pipe message would be.
            int puid = args.IndexOf("-puid");
            OnPipeMesageReceive(puid >= 0 && puid + 1 < args.Count ? args[puid + 1] : string.Empty);
            Current.MainWindow.Activate();

            // Suitable pattern for managing Activate() from the current WPF state
            if (Current.MainWindow.WindowState == WindowState.Minimized)
            {
                // Approach for the issue that a window cannot always be activated from the minimized state
                Current.MainWindow.WindowState = WindowState.Normal;
            }

            return true;
        }

        /// <summary>
        /// Inits pipe to listen second appliation.
        /// </summary>
        private void ListenPipe()
        {
            try
            {
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                pipe.BeginWaitForConnection(WaitForConnectionCallBack, pipe);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Waiting new process (second instance).
        /// </summary>
        /// <param name="iar">Synchronization state.</param>
        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            var pipeServer = (NamedPipeServerStream)iar.AsyncState;
            try
            {
                pipeServer.EndWaitForConnection(iar);
                var buffer = new byte[255];
                pipeServer.Read(buffer, 0, 255);

                var msg = Encoding.UTF8.GetString(buffer, 0, buffer.Length).Replace("\0", string.Empty);

                PipeMessage(msg);

                pipeServer.Close();
                pipeServer = null;
                pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                pipeServer.BeginWaitForConnection(WaitForConnectionCallBack, pipeServer);
            }

            // Catch any exception that is raised, e.g. if the pipe is broken or disconnected.
            catch (Exception)
            {
                if (pipeServer != null)
                {
                    pipeServer.Dispose();
                }

                ListenPipe();
            }
        }

        /// <summary>
        /// Send message to pipe.
        /// </summary>
        /// <param name="msg">Message.</param>
        private void SendMessage(string msg)
        {
            var PipeStrem = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out, PipeOptions.None);
            try
            {
                PipeStrem.Connect(1000);
                var buffer = Encoding.UTF8.GetBytes(msg);
                PipeStrem.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                PipeStrem.Dispose();
                PipeStrem = null;
            }
        }

        /// <summary>
        /// Check current process in first run.
        /// </summary>
        /// <param name="args">Args.</param>
        /// <returns>True if process in first run, otherwise false.</returns>
        private bool CreateMutex(string[] args)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            string name = string.Format(CultureInfo.InvariantCulture, @"Local\{{{0}}}{{{1}}}", thisAssembly.GetType().GUID, thisAssembly.GetName().Name);

            bool isNew;
            m_Mutex = new Mutex(true, name, out isNew);

            if (!isNew)
            {
                m_Mutex = null;

                string puid = string.Empty;

                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "-puid" && args.Length > i + 1)
                    {
                        puid = args[i + 1];
                        break;
                    }
                }

                SendMessage(puid);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Delegate method which performs when pipe message was received.
        /// </summary>
        /// <param name="msg">Message.</param>
        private void OnPipeMesageReceive(string msg)
        {
            Action doAction = () =>
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        var speaker = _mainApplicationViewModel.SpeakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;

                        if (speaker != null)
                        {
                            // Set PC Playlist service to speaker as playable service  
                            var service = speaker.Sources.MyPcService;
                            if (service != null)
                            {
                                speaker.Sources.CurrentService = service;

                                // Find playlist with id what has puid
                                var playlist = MyPcPlaylists.Instance.PlaylistItems.FirstOrDefault(p => p.ObjectID == msg);

                                // select the playlist from left pane & play the song
                                if (playlist != null)
                                {
                                    MyPcPlaylists.Instance.SelectedPlaylist = playlist;
                                    playlist.PlayPlaylistCommand.Execute(msg);
                                    MyPcPlaylists.Instance.IsRoot = false;
                                }
                            }
                        }

                    }

                    MainWindow.Show();

                    if (MainWindow.WindowState == WindowState.Minimized)
                    {
                        MainWindow.WindowState = WindowState.Normal;
                    }

                    var currentState = MainWindow.Topmost;
                    MainWindow.Topmost = true;
                    MainWindow.Topmost = currentState;
                };

            Current.Dispatcher.Invoke(doAction);
        }

        /// <summary>
        /// Last SINGLE possibility to catch unhandled exceptions in .NET applications.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="args">Parameters of the last exception.</param>
        private void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            var e = args.ExceptionObject as Exception;

            if (e != null)
            {
                Logger.GetLogger.Error("! Error Message: " + e.Message);
                Logger.GetLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Application startup callback (fires after Main).
        /// </summary>
        /// <param name="sender">Event.</param>
        /// <param name="e">Args.</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Solution for DMS activateion
            Environment.SetEnvironmentVariable("windir", Environment.GetEnvironmentVariable("SystemRoot"));
            try
            {
                
                if (Directory.Exists(_DmsPath))
                {
                    File.SetAttributes(_DmsPath, FileAttributes.Normal);
                    File.Delete(_DmsPath + "\\spika.db");
                }
                else if (Directory.Exists(_DmsPathWindow))
                {
                    File.SetAttributes(_DmsPathWindow, FileAttributes.Normal);
                    File.Delete(_DmsPathWindow + "\\spika.db");
                }
            }
            catch (IOException iexc)
            {
                Console.WriteLine(iexc.Message);
            }
            catch (UnauthorizedAccessException uaexc)
            {
                Console.WriteLine(uaexc.Message);
            }

            // Set the language of all elements depending upon user's Culture settings

            string culture = CultureInfo.CurrentCulture.Name;

            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture)));

            if (culture == null)
                Environment.Exit(0);

            _dmsApp = new DMSApp();

            _dmsApp.DMSApplication_Startup();
            _dmsApp.IsFirstTime = true;

            PipeMessage += OnPipeMesageReceive;
            ListenPipe();

            Logger.GetLogger.Debug("\n\n\n======== Starting WIRELESS AUDIO MULTIROOM application ========");

            // Exception handler to catch all UNHANDLED Exceptions in WPF application
            // http://www.codeproject.com/Tips/575856/Catching-all-unhandled-exceptions-in-WPF-and-NET-a
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

            // Network availablity changing handler.
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

            var splashScreen = new SplashScreenView();
            splashScreen.Show(7000, onSplashClosed);

            this._mainApplicationView = new MainApplicationView();

            Current.MainWindow = this._mainApplicationView;
            Current.MainWindow.Closing += OnMainWindowClosing;
            
            SetupBindings();

            this._mainApplicationViewModel = new MainApplicationViewModel(e.Args, _dmsApp);
            this._mainApplicationView.DataContext = this._mainApplicationViewModel;
        }

        /// <summary>
        /// Method that takes place after the application's splash screen is closed.
        /// </summary>
        private void onSplashClosed()
        {
            using (var serializer = new UserSettingsSerializer(Settings.Default.UserSettingsFileName))
            {
                if (serializer.IsFirstLaunch)
                {
                    _mainApplicationViewModel.WizardLauncher.OnWizardShutDown += OnWizardShutDown;
                    if (String.IsNullOrEmpty(WLANUtility.GetConnectedWiFiSSID()))
                    {
                        _mainApplicationViewModel.WizardLauncher.Show(SlideTypes.Not_ConnectedWiFi);
                    }
                    else
                    {
                        _mainApplicationViewModel.WizardLauncher.Show(SlideTypes.SingleSpeaker_WiFiInitTutorial);
                    }
                }
                else
                {
                    Application.Current.MainWindow.Visibility = Visibility.Visible;
                    _dmsApp.IsFirstTime = false;
                }
            }
        }

        /// <summary>
        /// Method that performs on the main window closing.
        /// Performs resources cleanup.
        /// </summary>
        /// <param name="sender">Object parameter.</param>
        /// <param name="e">Event parameter.</param>
        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            _mainApplicationViewModel.CleanResource();
        }

        /// <summary>
        /// Perform action after setup wizard shut down.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnWizardShutDown(object sender, WizardShutDownEvetArgs e)
        {
            _mainApplicationViewModel.WizardLauncher.OnWizardShutDown -= OnWizardShutDown;

            Current.MainWindow = this._mainApplicationView;

            using (var serializer = new UserSettingsSerializer(Settings.Default.UserSettingsFileName))
            {
                serializer.IsFirstLaunch = false;
            }

            switch (e.WizardNavigateRequest)
            {
                case EWizardNavigateRequest.GoToApp:
                    Application.Current.MainWindow.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

            if (e.WizardNavigateRequest == EWizardNavigateRequest.GoToDMS)
            {
                _dmsApp.MainAppInstance(Application.Current.MainWindow);
                _dmsApp.ShowDMS();
            }
        }

        /// <summary>
        /// Perform actions at application exit.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {

            StopDMS();
            PipeMessage -= OnPipeMesageReceive;
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionHandler;
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;

            if (m_Mutex != null)
            {
                m_Mutex.ReleaseMutex();
                m_Mutex.Close();
                m_Mutex = null;
            }
            string name = "WirelessAudio";

            Process[] runningApps = Process.GetProcessesByName(name);
            foreach (Process app in runningApps)
            {
                app.Kill();
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Stops DMS server.
        /// </summary>
        private void StopDMS()
        {
            _dmsApp.StopCurrentInstance();
        }
        /// <summary>
        /// Method that makes necessary bindings before application launch.
        /// </summary>
        private static void SetupBindings()
        {
            DI.Create(new NinjectDependencyInjection());
            DI.AddBinding(typeof(IPlaylistsSerializer), typeof(PlaylistsSerializer), true);
            DI.AddBinding(typeof(ISourceIndexOrderSerializer), typeof(SourceIndexOrderSerializer), true);
            DI.AddBinding(typeof(ISpeakerSourceInfoProvider), typeof(SpeakerSourceInfoProvider), true);
        }

        /// <summary>
        /// Network availablity changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Args</param>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (!e.IsAvailable)
            {
                ErrorMessenger.HandleError("10000000");
            }
        }
    }
}
