/*
 * A splash window that fills its progress bar up to the requested duration, then closes and runs a
 * callback once. Show displays the window and reads the OS caption through WMI to choose the
 * progress step. It then sizes the bar to the duration and starts a 1-millisecond timer. Each tick
 * posts an increment to the UI thread until the counter passes the duration. After that, the timer
 * is stopped, the window closed and the callback invoked. The _isCompletedCalled flag is shared
 * with the worker-completed handler, so the callback runs at most once.
 */
namespace WirelessAudio.Views
{
    #region usings

    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Threading;

    #endregion

    public partial class SplashScreenView
    {
        #region fields

        private double _duration = 7000;
        private System.Timers.Timer timer;
        private int counter;
        private Action completeAction;
        private int _bitOSVer;
        private bool _isCompletedCalled;
        private string _OsVersion = string.Empty;
        private int _counterOffset = 20;

        #endregion

        #region Constructor

        public SplashScreenView()
        {
            InitializeComponent();
        }

        #endregion

        #region Functions

        public void Show(int duration, Action onWindowCloseCallBack)
        {
            base.Show();
            try
            {
                // Only the first result's Caption is read. An access denial leaves _OsVersion
                // empty, which keeps the default step of 20.
                var searcher = new System.Management.ManagementObjectSearcher("SELECT Caption from Win32_OperatingSystem");
                foreach (System.Management.ManagementObject process in searcher.Get())
                {
                    _OsVersion = process["Caption"].ToString();
                    break;
                }
                searcher.Dispose();
            }
            catch (UnauthorizedAccessException ) { }

            _bitOSVer = IntPtr.Size * 8;
            if (_OsVersion.Contains("Windows 10"))
            {
                // A step of 40 fills the bar in half as many ticks as the default of 20.
                _counterOffset = 40;
            }
            splashProgress.Minimum = 0;
            splashProgress.Maximum = duration;
            _duration = duration;
            completeAction = onWindowCloseCallBack;
            // Ticks arrive on a pool thread and their real spacing depends on the system timer
            // resolution. The fill time is therefore set by the number of ticks, about duration /
            // step, not by the duration in milliseconds. Example: duration 7000 with step 20 takes
            // about 350 ticks.
            timer = new System.Timers.Timer(1);
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Sets the bar to 7000 regardless of the duration passed to Show.
            splashProgress.SetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, 7000d);
            Close();
            if (!_isCompletedCalled)
            {
                _isCompletedCalled = true;
                completeAction();
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            splashProgress.SetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, (double)e.ProgressPercentage);
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            for (var i = 0; i < 7000; i++)
            {
                (e.Argument as BackgroundWorker).ReportProgress(i);
                Thread.Sleep(1);
            }
            
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The counter is read here on the timer thread but incremented on the UI thread, so a
            // few increments already queued can push it slightly past the duration.
            if (counter <= _duration)
            {
                Dispatcher.InvokeAsync(() =>
                {
                    counter += _counterOffset;
                    splashProgress.SetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, (double)counter);
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
            else
            {
                 Dispatcher.InvokeAsync(() =>
                 {
                        timer.Stop();
                        timer.Close();
                        // Finishing calls that were queued after the first one see the flag and
                        // return, so Close and the callback happen once.
                        if (_isCompletedCalled) return;
                        _isCompletedCalled = true;
                        Close();
                        completeAction();
                 }, DispatcherPriority.Send);
            }
        }

        #endregion
    }
}
