/*
 * Shows a notice window with a message, and optionally a title, a button caption or a text
 * alignment. The main window is set as its owner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for MessageBox.xaml
	/// </summary>
	public partial class MessageBoxWindow : Window
	{
		#region Constructors

		public MessageBoxWindow(string message)
		{
			// Only this one-argument overload brings the main window back from the tray before
			// showing the message. The other overloads do not check InTray.
			if (MainViewModel.Instance.InTray)
			{
				MainViewModel.Instance.RestoreMainWindowFromTray();
			}
			
            InitializeComponent();
			Message.Text = message; 
			Owner = MainViewModel.Instance.MainWindow;
		}
		public MessageBoxWindow(string message, string title)
		{
			InitializeComponent();
			Message.Text = message;
			_Title.Text = title;
			Owner = MainViewModel.Instance.MainWindow;
		}
		public MessageBoxWindow(string message, string title, string buttonContent)
		{
			InitializeComponent();
			Message.Text = message;
			_Title.Text = title;
			// btn is the window's button, and here its caption replaces the one set in the markup.
			btn.Content = buttonContent;
			Owner = MainViewModel.Instance.MainWindow;
		}

		/// <summary>
		/// Chaining to the two-argument constructor ensures the Message control exists before its
		/// alignment is changed.
		/// </summary>
		public MessageBoxWindow(string message, string title, TextAlignment textAlignment) : this(message, title)
		{
			Message.TextAlignment = textAlignment;
		}
		#endregion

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
	}
}
