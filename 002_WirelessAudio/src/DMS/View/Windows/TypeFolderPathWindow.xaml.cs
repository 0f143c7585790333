/*
 * A small dialog for typing a folder path. The caller checks that ShowDialog returned true and
 * then reads PathTextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for TypeFolderPath.xaml
	/// </summary>
	public partial class TypeFolderPathWindow : Window
	{
		public TypeFolderPathWindow()
		{
			InitializeComponent();
			Owner = MainViewModel.Instance.MainWindow;
			// Gives the text box keyboard focus so the user can start typing at once.
			FocusManager.SetFocusedElement(this, PathTextBox);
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
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Close_Window leaves DialogResult unset, so ShowDialog returns false and the caller
			// keeps its old path.
			DialogResult = true;
			Close();
		}
	}
}
