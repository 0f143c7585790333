/*
 * Sleep timer settings control that lets the user change the sleep time with the mouse wheel over
 * TimerGrid or with the Up and Down keys, but only while ToggleButton is checked. Each step runs
 * the increase or decrease command of the SleepTimerViewModel on the BaseSpeakerViewModel that
 * TimerGrid is bound to. A mouse-up reopens a stored SleepTimerPopup when a flag allows it. Key
 * presses inside the list view are marked handled.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WirelessAudio.Devices;

#endregion

namespace WirelessAudio.Views.Settings.SleepTimerView {
    public partial class SleepTimerViewControl {
		private const Int32 MAX_SLEEP_TIMER_VALUE = 90;
		private const Int32 MIN_SLEEP_TIMER_VALUE = 1;
        /// <summary>
        /// OnMouseUp opens the popup only when this flag is set and _sleepTimerPopup is non-null,
        /// and it clears the flag so that one setting opens the popup once.
        /// </summary>
        private bool _sleepTimerUpFlag = false;
        private SleepTimerPopup _sleepTimerPopup;

        #region Class Methods
        public SleepTimerViewControl() {
            this.InitializeComponent();
            this.TimerGrid.MouseWheel += OnMouseWheel;
            this.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected void HandlePopup(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var popupContentControl = sender as PopupContentControl;
            var baseSpeakerViewModel = popupContentControl.PopupDataContext as BaseSpeakerViewModel;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e) {
            if (_sleepTimerUpFlag && _sleepTimerPopup != null) {
                _sleepTimerUpFlag = false;
                _sleepTimerPopup.IsOpen = true;
            }
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e) {
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e) {
            if (ToggleButton.IsChecked.Value) {
                // Only the sign of Delta matters: a notch of +120 steps up once, -120 steps down
                // once, and zero does nothing.
                if (e.Delta > 0) {
                    (TimerGrid.DataContext as BaseSpeakerViewModel).SleepTimerViewModel.IncreaseSleepTimeCommand.Execute(null);
                }

                if (e.Delta < 0) {
                    (TimerGrid.DataContext as BaseSpeakerViewModel).SleepTimerViewModel.DecreaseSleepTimeCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// As a preview handler, this sees Up and Down before child controls do; it does not set
        /// Handled, so the keys still reach them.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            if (ToggleButton.IsChecked.Value) {
                if (e.Key == Key.Down) {
                    (TimerGrid.DataContext as BaseSpeakerViewModel).SleepTimerViewModel.DecreaseSleepTimeCommand.Execute(null);
                }

                if (e.Key == Key.Up) {
                    (TimerGrid.DataContext as BaseSpeakerViewModel).SleepTimerViewModel.IncreaseSleepTimeCommand.Execute(null);
                }
            }
        }

        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e) {
            // The control's own PreviewKeyDown runs first as the event tunnels down, so Up and
            // Down still change the sleep time; marking the event handled then keeps the list view
            // from also acting on the key.
            e.Handled = true;
        }
        #endregion
    }
}
