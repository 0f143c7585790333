/*
 * Draggable yes/no prompt showing the given title and message. Yes closes it and opens the
 * vendor's update page; No only closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace WirelessAudio.Views.PopUp
{
    public partial class ApplicationUpdate : Window
    {
        public ApplicationUpdate(string message, string title)
        {
            InitializeComponent();
            Message.Text = message;
            _Title.Text = title;
        }

        private void Button_Yes(object sender, RoutedEventArgs e)
        { 
            this.Close();
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            System.Diagnostics.Process.Start(@"http://www.quavilor.example/function");
        }
       
        private void Button_No(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
    }
}
