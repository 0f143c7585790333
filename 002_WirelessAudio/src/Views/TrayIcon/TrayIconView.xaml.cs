/*
 * Hosts the tray notification icon and shows balloon messages through it; both public methods
 * check IsDisposed first, so Dispose can run more than once and balloons requested after disposal
 * are dropped.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.ViewModels;


namespace WirelessAudio.Views.TrayIcon
{
	/// <summary>
	/// Interaction logic for TrayIconView.xaml
	/// </summary>
	public partial class TrayIconView : UserControl
	{
		public TrayIconView()
		{
			InitializeComponent();
		}

		public void Dispose()
		{
			if (!this.MyNotifyIcon.IsDisposed)
			{
				this.MyNotifyIcon.Dispose();
			}
		}

		public void ShowNotifyBallon(string notifyText)
		{
			if (this.MyNotifyIcon.IsDisposed)
			{
				return;
			}
			this.MyNotifyIcon.ShowBalloonTip("", notifyText, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.None);
		}
	}
}
