// Stand-in for the Hardcodet tray icon library: its TaskbarIcon and BalloonIcon over the H.NotifyIcon.Wpf package.
using System;
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Icon shown beside a balloon message.
    /// </summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// The notification-area icon. Like the original it is shown as soon as it is created, also when
    /// its view is never put on a window; a balloon is shown as the package's notification.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ForceCreate(false);
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            ShowNotification(title, message, (NotificationIcon)symbol);
        }
    }
}
