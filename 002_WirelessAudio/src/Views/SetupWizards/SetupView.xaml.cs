/*
 * Runs the add-speaker setup wizard: the constructor prepares one shared connection model, and
 * Show opens the setup window, starts a navigation service on its frame at the first slide and
 * binds a SetupViewModel to the same model. CloseCommand turns a navigation request into a final
 * destination and asks for confirmation when leaving first-time setup. CloseSetup tears down the
 * navigation service, overlay and window, then either raises OnWizardShutDown or, with no
 * subscriber, opens device management or the terms window itself. Show must run before the close
 * command, since CloseSetup uses the navigation service that Show creates. Two event-argument
 * classes carry the close request and slide title info.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.Models;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Helpers;
using System.Timers;

namespace WirelessAudio.Views.SetupWizards
{
    public class WizardLauncher : IWizardLauncher
    {
        private INavigationService _navigationService;
        private readonly ISocketService _socketService;
        private Setup.SetupView _window;
        private ConnectionModel _model;
        public  event         EventHandler<WizardShutDownEvetArgs> OnWizardShutDown;

        /// <summary>
        /// The model is created once here, so every Show call on this launcher reuses the same
        /// model and its values: hub available, M5 speaker, no WiFi security, new-speaker section.
        /// </summary>
        public WizardLauncher(ViewModels.SpeakerListViewModel sleakerList)
        {
            _socketService = new SocketService(sleakerList);
            _model = new ConnectionModel();
            _model.IsHubAvailable = true;
            _model.SpeakerType = Models.Enums.ESpeakerType.M5;
            _model.WiFiSecurityType = EWiFiSecurityType.None;
            _model.WizardSections = EWizardSections.NewSpeaker;
        }

        public     void        Show(SlideTypes firstSlide = SlideTypes.Setup_AutoSearchSlide)
        {
            // The searches count the speakers and hubs listed now as known, not those discovered while the wizard runs.
            var speakerList = ViewModels.SpeakerListViewModel.getInstance();
            _model.KnownMacs = speakerList.AllSpeakers.Where(s => s != null).Select(s => s.MAC)
                .Concat(speakerList.Hubs.Where(h => h.Communicator != null).Select(h => h.Communicator.DeviceInfo.MAC)).ToList();

            _window = new Setup.SetupView();
            _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Built after the window because it drives the window's own frame; it also receives
            // this launcher and the shared model.
            _navigationService = new Patterns.WizardNavigationService(_socketService, this, _window.MainFrame.NavigationService, _model, firstSlide);
            _navigationService.Navigate(firstSlide, null);

            // The view model shares the navigation service and model, so slide changes and the
            // window's bindings see the same state.
            _window.DataContext = new SetupViewModel(_navigationService, _model, this);

            // With no visible main window, setup becomes the standalone main window; otherwise it
            // is owned by the visible window and kept on top, and the overlay opened here is
            // closed again by CloseSetup.
            if (Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible)
            {
                Application.Current.MainWindow = _window;
                _window.Show();
                _window.Activate();
            }
            else
            {
                _window.Owner   = Application.Current.MainWindow;
                _window.Topmost = true;

                PopUpFactory.TransparentWindowOverlay();
                _window.Show();
            }

        }

        /// <summary>
        /// True only between Show and CloseSetup, and only while the window is visible.
        /// </summary>
        public     bool               IsRunning { get { return _window != null && _window.IsVisible; } }

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new MVVM.Base.Command(OnExecuteCommandClose, OnCanExecuteCommandClose));
            }
        }

        /// <summary>
        /// Requires the exact enum type, so a null, a string or an int parameter disables the
        /// command.
        /// </summary>
        private bool OnCanExecuteCommandClose(object parameter)
        {
            return parameter != null && parameter.GetType() == typeof(EWizardNavigateRequest);
        }

        private void OnExecuteCommandClose(object parameter)
        {
            var reqCommand = (EWizardNavigateRequest)parameter;
            // SpeakerFound never reaches CloseSetup: it becomes GoToDMS during first-time setup,
            // otherwise GoToApp.
            if (reqCommand == EWizardNavigateRequest.SpeakerFound)
            {
                if (DMS.ViewModels.MainViewModel.Instance.IsFirstTime)
                    parameter = EWizardNavigateRequest.GoToDMS;
                else
                    parameter = EWizardNavigateRequest.GoToApp;
                CloseSetup(parameter);
            }
            else if (reqCommand == EWizardNavigateRequest.GoToDMS)
                CloseSetup(parameter);
            else
            {
                // Any other request during first-time setup needs a Yes in the question dialog; No
                // does nothing, so the wizard stays open.
                if (DMS.ViewModels.MainViewModel.Instance.IsFirstTime)//i.e. first time setup is running
                {
                    PopUpModel popupModel = new PopUpModel(Resources.Common.InitialSetup_SetupTitle, Resources.Common.HTS_SID_WANT_TO_EXIT);
                    PopUpFactory.CreateQuestionDialogPopUp(popupModel, Models.Enums.EPopUpActions.Yes | Models.Enums.EPopUpActions.No, new Action(() =>
                        {
                            // The flags are cleared before CloseSetup, so shutdown handlers
                            // already see IsFirstTime as false.
                            DMS.ViewModels.MainViewModel.Instance.IsFirstTime = false;
                            BaseSlideViewModel.IsAutoFailed = false;
                            
                            CloseSetup(parameter);
                        
                            var mainapp = Application.Current.MainWindow.DataContext as ViewModels.MainApplicationViewModel;
                            if (mainapp != null)
                                mainapp.CleanResource();
                        }), delegate { });

                }
                else
                {
                    BaseSlideViewModel.IsAutoFailed = false;
                    CloseSetup(parameter);
                    DMS.ViewModels.MainViewModel.Instance.IsFirstTime = false;
                }
            }
        }

        private     void        CloseSetup(object parameter)
        {
            // These teardown steps run on every call; the null check below only guards closing the
            // window, so a second call does not raise the shutdown event again.
            _navigationService.Dispose();
            PopUpFactory.TransparentWindowClose();
            if (_window == null)
                return;

            _window.Close();
            _window = null;

            // A subscriber takes over all routing and gets a null sender; without one, GoToDMS
            // runs the main app's DMS command if it can execute, and any other request shows the
            // terms window only when a speaker was added.
            if (OnWizardShutDown != null)
                OnWizardShutDown(null, new WizardShutDownEvetArgs((EWizardNavigateRequest)parameter));
            else
            {
                if ((EWizardNavigateRequest)parameter == EWizardNavigateRequest.GoToDMS)
                {
                    var mainapp = Application.Current.MainWindow.DataContext as ViewModels.MainApplicationViewModel;
                    if (mainapp != null && mainapp.OnDMSClickCommand.CanExecute(null))
                        mainapp.OnDMSClickCommand.Execute(null);
                }
                else
                {
                    if (DMS.ViewModels.MainViewModel.Instance.AddedSpeaker != null)
                        DMS.ViewModels.MainViewModel.Instance.showTermWindow();
                }
            }
        }
    }

    /// <summary>
    /// Carries the request the wizard closed with, already mapped from SpeakerFound to GoToDMS or
    /// GoToApp.
    /// </summary>
    public class WizardShutDownEvetArgs : EventArgs
    {
        private EWizardNavigateRequest _type;

        public WizardShutDownEvetArgs(EWizardNavigateRequest type)
        {
            _type = type;
        }

        public EWizardNavigateRequest WizardNavigateRequest { get { return _type; } }
    }

    public class WizardNavigationEventArgs : EventArgs
    {
        private ISlideTitleInfo _groupInfo;

        public WizardNavigationEventArgs(ISlideTitleInfo groupInfo)
        {
            // A null argument becomes an empty SlideTitleInfo, so readers never get null.
            _groupInfo = groupInfo ?? new SlideTitleInfo();
        }

        public ISlideTitleInfo WizardNavigateRequest { get { return _groupInfo; } }
    }
}
