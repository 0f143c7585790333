/*
 * Adds disposal and two modal-show entry points to the popup window. Both entry points do nothing
 * unless the window has an owner and the application's main window exists and is visible. When
 * those checks pass, they show the window modally and on top.
 */
namespace WirelessAudio.Views.PopUp
{
    #region using directives

    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Controllers.PopUp;
    using Models;
    using ViewModels;

    #endregion

    public partial class PopUpView : IDisposable
    {
        #region IDisposable

        public void Dispose()
        {
             // Disposal only drops the model reference, so Data returns null afterward.
             _data = null;
        }

        #endregion IDisposable

        #region Public methods

        public void ShowDialog()
        {
            if (Owner == null || Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible) return;
            Topmost = true;
            base.ShowDialog();
        }

        public void ShowDialog(int timeout)
        {
            if (Owner == null || Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible) return;
            // A pool-thread task sleeps for timeout milliseconds and then runs Close on the UI
            // thread. This ends the modal loop that base.ShowDialog below is running.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(timeout);
                Dispatcher.Invoke(new Action(Close));
            });
            Topmost = true;
            base.ShowDialog();
        }

        #endregion Public methods

    }
}
