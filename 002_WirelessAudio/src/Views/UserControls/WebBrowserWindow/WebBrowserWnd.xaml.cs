/*
 * Window for a service's web sign-in: shows the page of the sign-in address the service view
 * model holds (its Registrationurl) in the embedded browser, and frees the browser on close.
 */
using System;
using System.Windows;

namespace WirelessAudio.Views.UserControls.WebBrowserWindow
{
    public partial class WebBrowserWnd : Window
    {
        public WebBrowserWnd()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            webView.Dispose();
        }
    }
}
