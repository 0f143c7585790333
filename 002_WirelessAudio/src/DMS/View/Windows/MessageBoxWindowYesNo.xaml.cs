/*
 * Asks a yes/no question and reports the answer through the MessageResult event: 1 for Yes and 0
 * for No. Each button raises the event and then closes the window. Callers therefore subscribe
 * before the window is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for MessageBoxYesNo.xaml
	/// </summary>
	public partial class MessageBoxWindowYesNo : Window
	{
		/// <summary>
		/// The event is null while nobody subscribes, which is why both button handlers check it
		/// before raising it.
		/// </summary>
		public event Action<int> MessageResult;

		#region Constructors

		public MessageBoxWindowYesNo(string message)
		{
			// Unlike MessageBoxWindow, this overload restores the main window from the tray
			// without first checking InTray.
			MainViewModel.Instance.RestoreMainWindowFromTray();
			InitializeComponent();
			Message.Text = message;
			Owner = MainViewModel.Instance.MainWindow;
		}

		public MessageBoxWindowYesNo(string message, string title)
		{
			InitializeComponent();
			Message.Text = message;
			_Title.Text = title;
			Owner = MainViewModel.Instance.MainWindow;
		}

		public MessageBoxWindowYesNo(string message, string title, TextAlignment textAlignment)
			: this(message, title)
		{
			Message.TextAlignment = textAlignment;
		}
		#endregion

		//  The following event handlers are to handle what
		//  happens when the Buttons on the window are clicked

		private void Button_Yes(object sender, RoutedEventArgs e)
		{
			if (MessageResult != null)
			{
				MessageResult(1); 
			}

			// The result is raised before Close, so subscribers run while this window is still
			// open.
			Close();
		}

		private void Button_No(object sender, RoutedEventArgs e)
		{
			if (MessageResult != null)
			{
				MessageResult(0);
			}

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
