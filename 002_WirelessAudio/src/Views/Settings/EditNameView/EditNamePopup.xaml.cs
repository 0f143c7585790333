/*
 * Builds a fading popup for a speaker from a PopupContentControl. It takes the speaker view model
 * from PopupDataContext and anchors to the left of RelativeControl with fixed offsets. It closes
 * itself when the speaker's sleep-timer view model raises OnPopupClosedEvent, and it detaches that
 * handler once closed.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

using WirelessAudio.Devices;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.Settings.EditNameView
{
    /// <summary>
    /// Interaction logic for EditNamePopup.xaml
    /// </summary>
    public partial class EditNamePopup : Popup
    {
        private BaseSpeakerViewModel _dataContext;

        public EditNamePopup(PopupContentControl element)
        {
            InitializeComponent();

            // The as-cast gives null for any other type, and the sleep-timer calls below then
            // dereference it, so PopupDataContext must be a BaseSpeakerViewModel.
            _dataContext = element.PopupDataContext as BaseSpeakerViewModel;

            // With StaysOpen false, a click outside the popup closes it, which also runs OnClosed.
            StaysOpen = false;
            this.VerticalOffset = -29;
            HorizontalOffset = 214;

            this.DataContext = _dataContext;

            // A RelativeControl that is not a FrameworkElement becomes null here, leaving the
            // popup without a placement target.
            PlacementTarget = element.RelativeControl as FrameworkElement;
            Placement = PlacementMode.Left;
            PopupAnimation = PopupAnimation.Fade;
            AllowsTransparency = true;

            Closed += OnClosed;
            // Subscribed before the command runs, so a close raised during execution is still
            // seen.
            _dataContext.SleepTimerViewModel.OnPopupClosedEvent += OnPopupClosedEvent;
            _dataContext.SleepTimerViewModel.GetSleepTimerPopupCommand.Execute(null);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _dataContext.SleepTimerViewModel.OnPopupClosedEvent -= OnPopupClosedEvent;
        }

        private void OnPopupClosedEvent()
        {
            IsOpen = false;
        }
    }
}
