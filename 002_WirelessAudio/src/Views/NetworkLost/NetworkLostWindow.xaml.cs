/*
 * Shows this window as a modal notice once both the speaker-list-empty handle and its own
 * network-unavailable handle are signalled, and hides it when the network returns. A background
 * task blocks on both handles. It then shows the dialog on the UI thread, unless the main window
 * is missing or hidden or the wizard launcher is running. Network availability events drive the
 * second handle and restart the waiting task once it has finished. Dispose must be called to
 * detach from the static NetworkChange event, which otherwise keeps a reference to this window.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.SetupWizards;

namespace WirelessAudio.Views.NetworkLost
{
    public partial class NetworkLostWindow : IDisposable
    {
        #region Private properties

        /// <summary>
        /// Waited on with WaitAll, so the notice appears only while both handles are set, not when
        /// just one is.
        /// </summary>
        private EventWaitHandle[] _showWaitHandlers;

        private ManualResetEvent _networkUnAvailableHandle;

        private readonly ManualResetEvent _disposedHandle = new ManualResetEvent(false);

        private Task _showSelfTask;

        private Storyboard _reverceStoryboard;

        private readonly WizardLauncher _wizardLauncher;

        #endregion

        #region Public properties

        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(NetworkLostWindow));

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        #endregion

        #region Constructors

        public NetworkLostWindow(MainApplicationViewModel context)
        {
            InitializeComponent();

            _wizardLauncher = context.WizardLauncher;

            _reverceStoryboard = FindResource("reversStoryboard") as Storyboard;

            refreshBtn.Command = context.SpeakerListViewModel.CoreRestartCommand;

            SetValue(CloseCommandProperty, new RelayCommand(p =>
            {
                Hide();
            }));
            // Alt+F4 hides it like its X: a closed window could not be shown at the next network loss.
            Closing += (s, e) => { e.Cancel = true; Hide(); };

            // Starts signalled if there is no network at construction, so starting offline can
            // show the notice without waiting for a change event.
            _networkUnAvailableHandle = new ManualResetEvent(!NetworkInterface.GetIsNetworkAvailable());
            _showWaitHandlers = new EventWaitHandle[2] { context.SpeakerListViewModel.SpeakersListIsEmptyHandle, _networkUnAvailableHandle };

            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

            _showSelfTask = Task.Factory.StartNew(() =>
            {
                WaitToShowSelf();
            });
        }

        #endregion

        #region Public methods

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                _networkUnAvailableHandle.Reset();
                Hide();
            }
            else
            {
                // Starts a new waiter only when there is none or the last one has finished, so
                // repeated drops do not pile up tasks blocked on the same handles.
                if (_showSelfTask == null || _showSelfTask.IsCompleted)
                {
                    _showSelfTask = Task.Factory.StartNew(() =>
                    {
                        WaitToShowSelf();
                    });
                }

                _networkUnAvailableHandle.Set();
            }
        }

        /// <summary>
        /// Shadows Window.Hide and is also what CloseCommand calls. Going through the dispatcher
        /// lets network events raised on other threads call it.
        /// </summary>
        public void Hide()
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (IsVisible)
                {
                    _reverceStoryboard.Begin();

                    base.Hide();
                }
            }));
        }

        private void WaitToShowSelf()
        {
            // Blocks this worker thread with no timeout until both handles are set or the window is
            // disposed; resetting the network handle meanwhile keeps it waiting.
            while (true)
            {
                foreach (var handle in _showWaitHandlers)
                {
                    if (WaitHandle.WaitAny(new WaitHandle[] { _disposedHandle, handle }) == 0)
                    {
                        return;
                    }
                }

                if (WaitHandle.WaitAll(_showWaitHandlers, 0))
                {
                    break;
                }
            }

            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (Application.Current.MainWindow == null || !Application.Current.MainWindow.IsVisible)
                {
                    return;
                }

                if (_wizardLauncher != null && _wizardLauncher.IsRunning)
                {
                    return;
                }

                ShowDialog();
            }));
        }

        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            _disposedHandle.Set();
            _showSelfTask.ContinueWith(t =>
            {
                _networkUnAvailableHandle.Dispose();
                _disposedHandle.Dispose();
            });
        }

        #endregion
    }
}
