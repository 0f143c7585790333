using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for FolderBrowserWindow.xaml
	/// </summary>
	public partial class FolderBrowserWindow : Window
	{

        public FolderBrowserWindow()
        {
            InitializeComponent();
            Owner = MainViewModel.Instance.MainWindow;
        }
        private void Close_Window(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
      
        

        }
        private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
