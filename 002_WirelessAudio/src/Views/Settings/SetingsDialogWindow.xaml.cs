/*
 * Settings dialog window that attaches itself to the application's main window when that window is
 * shown. It also exposes a CloseCommand dependency property so a command can be bound onto the
 * window.
 */
#region Using Directives
using System.Windows;
using System.Windows.Input;

#endregion

// ReSharper disable once CheckNamespace
namespace WirelessAudio.Views.Settings {
	public partial class SetingsDialogWindow {
		#region Class Methods

		public SetingsDialogWindow() {
			this.InitializeComponent();
			// Owner is set only when a main window exists and is visible, so the dialog is never
			// tied to a hidden or absent window.
			if (Application.Current.MainWindow != null && Application.Current.MainWindow.Visibility == Visibility.Visible) {
				this.Owner = Application.Current.MainWindow;
			}
		}

		#endregion
		
		#region Properties

		public ICommand CloseCommand {
			get { return (ICommand)this.GetValue(CloseCommandProperty); }
			set { this.SetValue(CloseCommandProperty, value); }
		}

		#endregion
		
		#region Dependency Properties

		public static readonly DependencyProperty CloseCommandProperty =
			DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(SetingsDialogWindow));

		#endregion
	}
}
