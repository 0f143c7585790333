/*
 * Shows a short notice centred over the main window, or over the screen when there is no main
 * window, and closes it by itself after a delay. ShowDialog shows nothing unless the main window
 * exists and is visible. Otherwise it starts a background wait and shows the notice without
 * blocking.
 */
using System;
using System.Threading;
using System.Windows;

namespace WirelessAudio.Views.PopUp
{
    public partial class ToastMessage : Window
    {
        
        private int HeightOffset = 150;
        private int WidthOffset = 50;
        
        public ToastMessage(string message,int w, int h)
        {
            InitializeComponent();
            toastMessage.Text = message;
            ShowInTaskbar = false;

            Owner = Application.Current.MainWindow;
            
            if (Owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        public void ShowDialog(int timeout)
        {
            if (Owner == null || Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible)
                return;

            // The wait runs off the UI thread so the caller is not held up. Close goes through the
            // Dispatcher because the window belongs to the UI thread. The timeout is in
            // milliseconds, so 2000 closes the notice after about two seconds.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                             {
                                                                 Thread.Sleep(timeout);
                                                                 this.Dispatcher.Invoke(new Action(Close));

                                                             });
            
            Topmost = true;
            this.Show();
        }
    }
}
