/*
 * Sleep timer popup built from a PopupContentControl, taking its view model and placement target
 * from that control. It positions itself to the left of the target with fixed offsets and fades
 * in. While open it listens for the sleep timer view model's popup-closed event to close itself,
 * and it stops listening once closed. Construction also runs the view model's command for getting
 * the sleep timer popup.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using WirelessAudio.Devices;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.Settings.SleepTimerView {
    public partial class SleepTimerPopup : Popup {
        private BaseSpeakerViewModel _dataContext;

        public SleepTimerPopup(PopupContentControl element) {
            InitializeComponent();

            _dataContext = element.PopupDataContext as BaseSpeakerViewModel;
            // With StaysOpen false, a click outside the popup closes it, which raises Closed and
            // detaches the view-model handler.
            StaysOpen = false;
            VerticalOffset = -29;
            HorizontalOffset = 214;
            DataContext = _dataContext;
            // If RelativeControl is not a FrameworkElement, the as cast gives null and no explicit
            // placement target is set.
            PlacementTarget = element.RelativeControl as FrameworkElement;
            Placement = PlacementMode.Left;
            PopupAnimation = PopupAnimation.Fade;
            AllowsTransparency = true;

            this.Closed += OnClosed;
            // Paired with the unsubscribe in OnClosed so the view model stops calling back into a
            // popup that has closed.
            _dataContext.SleepTimerViewModel.OnPopupClosedEvent += OnPopupClosedEvent;
            _dataContext.SleepTimerViewModel.GetSleepTimerPopupCommand.Execute(null);
        }

        private void OnClosed(object sender, EventArgs e) {
            _dataContext.SleepTimerViewModel.OnPopupClosedEvent -= OnPopupClosedEvent;
        }

        /// <summary>
        /// Raised by the view model; setting IsOpen to false closes the popup and, through Closed,
        /// removes this handler.
        /// </summary>
        private void OnPopupClosedEvent() {
            IsOpen = false;
        }
    }
}
