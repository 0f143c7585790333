/*
 * Shows pop-ups and dimming overlay windows, and always builds them inside a closure passed to
 * STASyncInvoke. Each Create method first drops the request if an open pop-up already has the same
 * Title and Content. Otherwise it records the model in _popUps, wraps it in a PopUpController of
 * the chosen type and shows a PopUpView modally. OnClosed removes the record when the pop-up
 * closes. Overlays live on their own stack, popUpTransList: TransparentWindowOverlay pushes them
 * and TransparentWindowClose pops the newest, so each close pairs with the most recent overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WirelessAudio.Controllers.PopUp;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;
using WirelessAudio.Views.PopUp;
using System.Windows;
using System.Windows.Media;


namespace WirelessAudio.Helpers
{
    public static class PopUpFactory
    {
        /// <summary>
        /// Models of the pop-ups now open. The duplicate check and OnClosed both rely on this list,
        /// so an entry left here would block any later pop-up with the same Title and Content.
        /// </summary>
        private static List<IPopUpModel> _popUps = new List<IPopUpModel>() ;
        /// <summary>
        /// Timeout arguments for PopUpView.ShowDialog: the internal message overload passes
        /// TIMEOUT_PERIOD and the OK/cancel dialog passes LONG_TIMEOUT_PERIOD.
        /// </summary>
        private const int TIMEOUT_PERIOD = 5000;
        private const int LONG_TIMEOUT_PERIOD = 20000;
        /// <summary>
        /// Overlay windows in creation order, used as a stack whose last entry is the newest.
        /// </summary>
        private static List<Window> popUpTransList = new List<Window>();
        /// <summary>
        /// Guards popUpTransList while an overlay is pushed or popped.
        /// </summary>
        private static Object lockObj = new Object();

        /// <summary>
        /// ShowDialog gets no timeout argument here, and because it is modal the closure does not
        /// return until the pop-up closes.
        /// </summary>
        public static void CreateMessagePopUp(IPopUpModel data, EPopUpActions closeFlags = EPopUpActions.None, Action okAction=null)
        {
            Action action = delegate()
            {
                // A second request with equal Title and Content returns here silently while the
                // first is open, so its okAction never runs. Strings compare by value and are
                // case-sensitive.
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                // The model is recorded before the blocking ShowDialog, and OnClosed removes it
                // again.
                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.Message, closeFlags, okAction));
                // Subscribed before ShowDialog so that the close is always seen.
                popUp.Closed += OnClosed;

                popUp.ShowDialog();
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }

        /// <summary>
        /// Same flow as the message pop-up, but with the UnGroupNotice type. The yes and no actions
        /// are passed by name because the controller's fourth positional argument, the OK action,
        /// is null here.
        /// </summary>
        public static void CreateUngroupPopUp(IPopUpModel data, EPopUpActions closeFlags = EPopUpActions.None, Action yesAction = null, Action noAction = null)
        {
            Action action = delegate()
            {
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.UnGroupNotice, closeFlags, null, yesAction: yesAction, noAction: noAction));
                popUp.Closed += OnClosed;

                popUp.ShowDialog();
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }
        

        /// <summary>
        /// Identical to CreateUngroupPopUp except that the controller type is QuestionDialog.
        /// </summary>
        public static void CreateQuestionDialogPopUp(IPopUpModel data, EPopUpActions closeFlags = EPopUpActions.None, Action yesAction = null, Action noAction = null)
        {
            Action action = delegate()
            {
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.QuestionDialog, closeFlags, null, yesAction: yesAction, noAction: noAction));
                popUp.Closed += OnClosed;

                popUp.ShowDialog();
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }

        /// <summary>
        /// Here okAction and cancelAction are passed positionally rather than as named yes/no
        /// actions, and the dialog gets the 20000 timeout.
        /// </summary>
        public static void CreateOkCancelDialogPopUp(IPopUpModel data, EPopUpActions closeFlags = EPopUpActions.None, Action okAction = null, Action cancelAction = null)
        {
            Action action = delegate()
            {
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.OkCancelDialog, closeFlags, okAction, cancelAction));
                popUp.Closed += OnClosed;

                popUp.ShowDialog(LONG_TIMEOUT_PERIOD);
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }


        /// <summary>
        /// Close handler shared by every pop-up; senders that are not a PopUpView are ignored.
        /// </summary>
        private static void OnClosed(object sender, EventArgs e)
        {
            var popUp = sender as PopUpView;
            if (popUp == null)
                return;

            // Closing the delete-alarm confirmation also pops the newest overlay, so whatever
            // shows that dialog is expected to push an overlay first. Title.Equals needs a
            // non-null Title, and Content must be non-null when Title equals Base_DELETE.
            if (popUp.Data.Title.Equals(Common.Base_DELETE) && popUp.Data.Content.Equals(Common.Delete_Alarm)) {
                TransparentWindowClose();
            }

                // Unsubscribing and removing the record lets the same Title and Content be shown
                // again later.
                popUp.Closed -= OnClosed;
            _popUps.Remove(popUp.Data);
            popUp.Dispose();
            popUp = null;
        }

        /// <summary>
        /// A PopUpModel converts more specifically than an IPopUpModel, so a call with a PopUpModel
        /// binds to these internal overloads and gets the timed message. An argument typed as
        /// IPopUpModel reaches the public, untimed overload. This forwarding call also resolves to
        /// the internal three-argument overload.
        /// </summary>
        internal static void CreateMessagePopUp(PopUpModel popUpModel, EPopUpActions ePopUpActions)
        {
            PopUpFactory.CreateMessagePopUp(popUpModel, ePopUpActions, null);
        }

        // PopUp with single OK button (can use a diff. OK action) that (by default) auto-timesouts in 5 sec
        internal static void CreateMessagePopUp(PopUpModel data, EPopUpActions ePopUpActions, Action okAction)
        {
             Action action = delegate()  {
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.Message, ePopUpActions, okAction));
                popUp.Closed += OnClosed;

                popUp.ShowDialog(TIMEOUT_PERIOD);
            };

             DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }

        /// <summary>
        /// Same as the timed message pop-up, except the caller picks the timeout; its default
        /// equals TIMEOUT_PERIOD.
        /// </summary>
        internal static void CreateToastMessagePopUp(PopUpModel data, EPopUpActions ePopUpActions, Action okAction, int TimeOut = TIMEOUT_PERIOD)
        {
            Action action = delegate ()  {
                if (_popUps.Any(obj => obj.Title == data.Title && obj.Content == data.Content))
                    return;

                _popUps.Add(data);
                var popUp = new PopUpView(new PopUpController(data, EPopUpType.Message, ePopUpActions, okAction));
                popUp.Closed += OnClosed;

                popUp.ShowDialog(TimeOut);
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }

        // A CreateToastMessagePopUp with only one parameter (no OK button). 
        // Just a toast message popup that auto-hides in 6 secs
        internal static void ToastMessage(string message, int TimeOut = 6000, int h = 440, int w = 160)
        {
            // Toasts bypass the duplicate check and _popUps, so identical toasts can appear one
            // after another.
            Action action = delegate ()
            {
                ToastMessage popUp = new ToastMessage(message, h, w);
                // OnClosed only acts on PopUpView senders.
                popUp.Closed += OnClosed;
                popUp.ShowDialog(TimeOut);
            };

            DispatcherWrapper.DispatcherWrapper.STASyncInvoke(action);
        }



        /// <summary>
        /// With no parent, the overlay takes the main window as owner, its size and a white tint.
        /// With a parent, it takes that parent as owner, its size and a black tint. With neither a
        /// parent nor a main window, it has no owner and keeps the default size and background.
        /// </summary>
        internal static void TransparentWindowOverlay(EPopUpActions ePopUpActions = EPopUpActions.None, Action okAction = null, Window parent = null) 
        { 
            // create a transparent window 
            var transparentWnd = new Window();

            // If the parent ISN'T specified, assume we want to apply it to the MainWindow
            if ((parent == null) && (Application.Current != null) && (Application.Current.MainWindow != null))
            {
                transparentWnd.Owner = Application.Current.MainWindow;
                transparentWnd.Height = Application.Current.MainWindow.ActualHeight;
                transparentWnd.Width = Application.Current.MainWindow.ActualWidth;
                // This brush opacity of 0.5 combines with the window Opacity of 0.5 set below, so
                // the tint shows at 0.5 × 0.5 = 0.25.
                transparentWnd.Background = new SolidColorBrush(Colors.White) { Opacity = 0.5 };
            }
            //  If parent IS specified, make sure that the window's size and color are based on the parent
            else if (parent != null)
            {
                transparentWnd.Owner = parent;
                transparentWnd.Height = parent.ActualHeight;
                transparentWnd.Width = parent.ActualWidth;
                transparentWnd.Background = new SolidColorBrush(Colors.Black) { Opacity = 0.5 };
            }

            // WPF requires WindowStyle.None whenever AllowsTransparency is true, and
            // AllowsTransparency cannot change once a window is shown, so both must be set before
            // Show.
            transparentWnd.WindowStyle = WindowStyle.None;
            transparentWnd.AllowsTransparency = true;
            transparentWnd.Opacity = 0.5;
            transparentWnd.ShowInTaskbar = false;

            // Also needed to attach it to the "MainWindow" co-ordinates
            if ((Application.Current != null) && (Application.Current.MainWindow != null))
            {
                // The position always comes from the main window, even when a parent is given. A
                // parent elsewhere on screen therefore gets an overlay of its own size placed at
                // the main window's location.
                transparentWnd.Top = Application.Current.MainWindow.Top;
                transparentWnd.Left = Application.Current.MainWindow.Left;
            }

            // Store it on the stack
            // Must lock thos objects because there is a potential to assign a popup to the transparent background incorrectly
            lock (lockObj)
            {
                popUpTransList.Add(transparentWnd);
                // Show is modeless and returns at once, so the overlay stays until
                // TransparentWindowClose pops it.
                transparentWnd.Show();
            }
        }

        // If we are using the transparent window without popup, we need to access the window object to set it's z-order BEFORE where it's superimposed
        internal static Window getTransparentWnd()
        {
            // Last() throws InvalidOperationException on an empty list, so call this only after
            // TransparentWindowOverlay has pushed a window.
            return PopUpFactory.popUpTransList.Last();
        }

        internal static void TransparentWindowClose()
        {
            // Does nothing when no overlay is open.
            if (PopUpFactory.popUpTransList.Count > 0)
            {
                // Must lock them in case we have nested popups that have the potential to use the same "last" transparent window
                lock (lockObj)
                {
                    // Pops the newest overlay: with two nested overlays, the second one created
                    // closes first.
                    Window wnd = PopUpFactory.popUpTransList.Last();
                    wnd.Close();
                    if (wnd.Owner != null) {
                        // Returns focus to the window the overlay covered.
                        wnd.Owner.Focus();
                    }
                    PopUpFactory.popUpTransList.Remove(wnd);
                }
            }
        }
    }
}
