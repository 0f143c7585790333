/*
 * An Image whose IsLoading flag, when UseTimeOut is on, clears itself after TimeOut milliseconds.
 * Setting IsLoading to true starts a Windows Forms timer. Its tick stops the timer and sets
 * IsLoading back to false, which runs OnLoading again. Every property change also raises the
 * static PropertyChanged event, which all instances share, with the changed control as sender.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace WirelessAudio.Views.Loading
{
    public class LoadingImage : Image
    {
        private readonly Timer TimerInstance = new Timer();

        /// <summary>
        /// True from StartTimer until the timeout fires or IsLoading turns false, so only a running
        /// countdown is stopped.
        /// </summary>
        private bool InLoadingProcess { get; set; }

        /// <summary>
        /// Defaults to 5000 ms. StartTimer reads it only when the timer starts, so a change during
        /// loading applies to the next load.
        /// </summary>
        public static readonly DependencyProperty TimeOutProperty =
            DependencyProperty.Register("TimeOut", typeof (int), typeof (LoadingImage), new FrameworkPropertyMetadata(5000, OnTimeOutChanged));

        public int TimeOut
        {
            get { return (int) GetValue(TimeOutProperty); }
            set { SetValue(TimeOutProperty, value); }
        }

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof (bool), typeof (LoadingImage), new FrameworkPropertyMetadata(false, OnLoading));

        public bool IsLoading
        {
            get { return (bool) GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly DependencyProperty UseTimeOutProperty =
            DependencyProperty.Register("UseTimeOut", typeof(bool), typeof(LoadingImage), new FrameworkPropertyMetadata(true, OnUseTimeOutChanged));

        public bool UseTimeOut
        {
            get { return (bool)GetValue(UseTimeOutProperty); }
            set { SetValue(UseTimeOutProperty, value); }
        }

        public static event PropertyChangedEventHandler PropertyChanged;

        public static void OnLoading(DependencyObject box, DependencyPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(box, new PropertyChangedEventArgs("IsLoading"));
            }

            var image = box as LoadingImage;

            if (image == null)
            {
                return;
            }

            // UseTimeOut is read at each IsLoading change, so turning it off while a countdown
            // runs does not stop that timer.
            if (image.UseTimeOut)
            {
                if ((bool)e.NewValue)
                {
                    image.StartTimer();
                }

                // Loading ended before the timeout, so the pending tick is cancelled and cannot
                // clear a later load early.
                if (!(bool)e.NewValue && image.InLoadingProcess)
                {
                    image.TimerInstance.Stop();
                    image.InLoadingProcess = false;
                }
            }
        }

        public static void OnTimeOutChanged(DependencyObject box, DependencyPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(box, new PropertyChangedEventArgs("TimeOut"));
            }
        }

        public static void OnUseTimeOutChanged(DependencyObject box, DependencyPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(box, new PropertyChangedEventArgs("UseTimeOut"));
            }
        }

        private void StartTimer()
        {
            TimerInstance.Interval = TimeOut;
            // Removing the handler before adding it keeps exactly one OnTimeOut attached across
            // repeated starts.
            TimerInstance.Tick -= OnTimeOut;
            TimerInstance.Tick += OnTimeOut;
            InLoadingProcess = true;
            TimerInstance.Start();
        }

        void OnTimeOut(object sender, EventArgs e)
        {
            TimerInstance.Stop();
            // For example, with TimeOut 5000 and IsLoading set true at 0 s and left alone, this
            // tick at 5 s sets it false, which re-enters OnLoading and stops the timer again.
            IsLoading = false;
            InLoadingProcess = false;
        }
    }
}
