/*
 * Single shared view model for the settings window: it switches between the settings and
 * shared-folder pages, hides the window to the tray or closes it, and picks which terms window to
 * show. Speakers set through AddedSpeaker build up in a collection that drives that choice and is
 * cleared after the new terms dialog. ShutdownApllication asks the user before cancelling a
 * running database refresh and disposes MainModel on a background task. IsClosing makes later
 * calls do nothing.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MVVM.Base;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.DMS.View;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Logging;
using WirelessAudio.Resources;
using WirelessAudio.Views.Menu.TermConditionView;
using WirelessAudio.Views.Menu.TermConditionViewNew;
using WirelessAudio.DMS.Resources;
using WirelessAudio.DMS.Controller;
using System.Threading.Tasks;
using System.Threading;

namespace WirelessAudio.DMS.ViewModels
{
    class MainViewModel : BaseModel
    {
        #region fields
        /// <summary>
        /// Set by the MainWindow constructor; the hide, close and restore methods call it without a
        /// null check, so they must not run before that window exists.
        /// </summary>
        public Window MainWindow;
        private  static MainViewModel instance;
        /// <summary>
        /// Set once shutdown begins, either directly or after the user agrees to cancel a refresh;
        /// ShutdownApllication returns at once while it is true.
        /// </summary>
        public bool IsClosing;
        private bool _firstTime;
        private Window _mainAppInstance;
        private IDevice _addedSpeaker;
        private ObservableCollection<IDevice> Speakers = new ObservableCollection<IDevice>(); 
        #endregion

        #region propertes
        public bool InTray {get; set; }
        
        static MainViewModel()
        {
            Instance = new MainViewModel();
        }

        public static MainViewModel Instance { get { return instance; } private set { instance = value; } }

        public bool IsFirstTime
        {
            get { return _firstTime; }
            set { _firstTime = value; }
        }

        public Window MainAppInstance
        {
            get { return _mainAppInstance; }
            set { _mainAppInstance = value; }
        }

        public IDevice AddedSpeaker
        {
            get { return _addedSpeaker; }
            // Each non-null assignment appends to Speakers, so setting the same device twice adds
            // it twice; assigning null only clears the field and leaves the list as it is.
            set 
            { 
                _addedSpeaker = value;
                if (_addedSpeaker != null)
                {
                    Speakers.Add(_addedSpeaker);
                }                
            }
        }

        private readonly Page _settingsPage;
        private readonly Page _sharedFolderPage;

        /// <summary>
        /// Clears the list before assigning null, because the setter never removes items;
        /// afterwards showTermWindow takes the path for no added speakers.
        /// </summary>
        public void DisposeAddedSpeaker()
        {
            Speakers.Clear();
            AddedSpeaker = null;
        }

        public ObservableCollection<IDevice> SpeakersList
        {
            get { return Speakers; }
        }

        public string WindowTitle
        {
            get { return _currentPage is DMSSettingsPage ? DMSResource.panel_1_title : DMSResource.panel_2_title; }
        }

        public MainModel Model
        {
            get { return MainModel.Instance; }
        }

        private Page _currentPage;
        public Page CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                
                // WindowTitle depends on the current page, so it is raised here too; without it
                // the bound window title would keep the old page's text.
                NotifyPropertyChanged("WindowTitle");
                NotifyPropertyChanged("CurrentPage");
            }
        } 

        /// <summary>
        /// Both windows are built, but only one is shown modally. IsFirstTime is reset before the
        /// new window shows, so a later call with no added speakers falls back to the older window.
        /// </summary>
        public void showTermWindow()
        {

            var window = new TermConditionWindow()
            {
                Title = Common.Menu_Settings_Device_Settings_Term
            };

            var windownew = new TermConditionWindowNew()
            {
                Title = Common.Menu_Settings_Device_Settings_Term
            };

            // if Add New Device - show only new window, else old
            if (Speakers != null && Speakers.Count > 0)
            {
                IsFirstTime = false;
                window.Close();
                windownew.ShowDialog();
                DisposeAddedSpeaker();
            }
            else
            {
                if (IsFirstTime)
                {
                    IsFirstTime = false;
                    window.Close();
                    windownew.ShowDialog();
                }
                else
                {
                    windownew.Close();
                    window.ShowDialog();
                }
            }
        }
        #endregion

        #region commands

        private ICommand onClosedCommand;
        public ICommand OnClosedCommand
        {
            get
            {
                if (onClosedCommand == null)
                {
                    onClosedCommand = new Command(OnClosedHandler);
                }
                return onClosedCommand;
            }
        }


        private ICommand onHideCommand;
        public ICommand OnHideCommand
        {
            get
            {
                if (onHideCommand == null)
                {
                    onHideCommand = new Command(OnHideHandler);
                }
                return onHideCommand;
            }
        }

        /// <summary>
        /// Keeps the UI changes, unlike the hide handler: it hides without rollback, clears InTray
        /// and resets to the settings page so the next show starts there. When a main app window is
        /// set, that window is made visible again and the speaker state is reset.
        /// </summary>
        private void OnClosedHandler(object arg)
        {
            PopUpFactory.TransparentWindowClose();
            MainWindow.Hide();
            InTray = false;
            NavigateToSettings();

            if (Instance != null && Instance.MainAppInstance != null)
            {
                Instance.MainAppInstance.Visibility = Visibility.Visible;
                Instance.IsFirstTime = false;
                Instance.DisposeAddedSpeaker();
            }
        }

        /// <summary>
        /// Rolls the model back first, then hides to the tray with InTray set to true. It restores
        /// the main app window and removes its overlay the same way the close handler does.
        /// </summary>
        private void OnHideHandler(object arg)
        {
            // restart DMS - revert all changes from UI.
            MainModel.Instance.RollBackChanges();
           
            HideMainWindowToTray();
            PopUpFactory.TransparentWindowClose();
            if (Instance != null && Instance.MainAppInstance != null)
            {
                Instance.MainAppInstance.Visibility = Visibility.Visible;
                Instance.IsFirstTime = false;
                Instance.DisposeAddedSpeaker();
            }
        }
        #endregion

        
        #region methods

        private MainViewModel()
        {
            _settingsPage = new DMSSettingsPage();
            _sharedFolderPage = new SharedFolderPage();
            InTray = false;
            IsClosing = false;
        }

        public void NavigateToSettings()
        {
            CurrentPage = _settingsPage;
        }

        public void NavigateToSharedFolder()
        {
            CurrentPage = _sharedFolderPage;
        }

        public void HideMainWindowToTray()
        {
            MainWindow.Hide();
            InTray = true;
        }

        /// <summary>
        /// Shows the window without changing InTray, so InTray stays true after a restore until the
        /// close handler clears it.
        /// </summary>
        public void RestoreMainWindowFromTray()
        {
            MainWindow.Show();
        }

        private void DisposeAll()
        {
            MainModel.Instance.Dispose();
        }

        /// <summary>
        /// Result handler of the cancel-refresh dialog. A state of 0 changes nothing and leaves
        /// IsClosing false, so the user can try to close again. Any other value starts shutdown.
        /// </summary>
        private void CancelDBRefreshing(int state)
        {
            if(state != 0)
            {
                Logger.GetLogger.Debug("Start caancelation update DB");
                
                IsClosing = true;

                // When SyncStop returns 1, a background task polls the server status every 50 ms,
                // so the dialog's thread is not blocked. After 60,000 ms, which is 1200 checks, it
                // aborts the server instead.
                if (DmsServerController.Instance.SyncStop() == 1)
                {
                    Logger.GetLogger.Debug("SyncStop return 1");
                    Task.Factory.StartNew(() => 
                    {
                        int waitTime = 0;
                        while (DmsServerController.Instance.ServerStatus != DMSServerStatus.Stopped)
                        {
                            Thread.Sleep(50);
                            waitTime += 50;
                            
                            if (waitTime >= 60 * 1000)   //drop after 1 minute waiting
                            {
                                DmsServerController.Instance.AbortDmsServer();
                                break;
                            }
                        }

                        // waitTime reaches 60,000 only on the abort path, so this logs only a
                        // normal stop; DisposeAll runs in both cases.
                        if (waitTime < 60 * 1000)
                        {
                            Logger.GetLogger.Debug(string.Format("Canceled refresh DB, DmsServerController.Instance.ServerStatus - {0}",
                                                                                    DmsServerController.Instance.ServerStatus));
                        }

                        DisposeAll();
                    });
                }
                else
                {
                    Logger.GetLogger.Debug("SyncStop return 0");
                    Logger.GetLogger.Debug("Abort and stop DMS");
                    // Any other return value aborts the server at once and still disposes on a
                    // background task, so both branches end with MainModel disposed.
                    DmsServerController.Instance.AbortDmsServer();
                    Task.Factory.StartNew(() => 
                    {
                        DisposeAll();
                    });
                }
            }
        }

        public void ShutdownApllication()
        {
            if (!IsClosing)
            {
                Logger.GetLogger.Debug("Start closing");
                Logger.GetLogger.Debug(string.Format("DmsServerController.Instance.ServerStatus - {0}",
                                                       DmsServerController.Instance.ServerStatus));
                
                //Ask the user first while the database is being updated
                if (DmsServerController.Instance.ServerStatus == DMSServerStatus.Refreshing ||
                    (DmsServerController.Instance.ServerStatus == DMSServerStatus.Starting && DmsServerController.Instance.IsDBContentMustBeUpdate))
                {
                    // Refreshing, or Starting while database content must be updated, counts as an
                    // update in progress. The method then returns without setting IsClosing and
                    // leaves the decision to CancelDBRefreshing, so a declined dialog keeps the
                    // application running.
                    var cancelRefrDBDialog = new MessageBoxWindowYesNo(DMSResource.CancelRefreshDB);
                    cancelRefrDBDialog.MessageResult += CancelDBRefreshing;
                    cancelRefrDBDialog.ShowDialog();
                    Thread.Sleep(100);
                    return;
                }

                // Set before the background dispose starts, so a repeated call during disposal is
                // ignored.
                IsClosing = true;
                
                Logger.GetLogger.Debug("Closing dms");
                Task.Factory.StartNew(() => 
                {
                    DisposeAll();
                });
            }
        }
        #endregion
    }
}
