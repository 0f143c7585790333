/*
 * Content control that carries two values for a popup: the element the popup is placed against and
 * the data context the popup should use. SleepTimerPopup reads both in its constructor. It casts
 * RelativeControl to FrameworkElement for placement and PopupDataContext to BaseSpeakerViewModel.
 * Both are dependency properties with null defaults, so they can be set through XAML bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Views.Settings.SleepTimerView {
    public class PopupContentControl : ContentControl {
        public PopupContentControl() {
            
        }

        public static readonly DependencyProperty RelativeControlProperty =
                             DependencyProperty.Register("RelativeControl", typeof(object), typeof(PopupContentControl),
                             new PropertyMetadata(null));

        public static readonly DependencyProperty PopupDataContextProperty =
            DependencyProperty.Register("PopupDataContext", typeof(object), typeof(PopupContentControl),
            new PropertyMetadata(null));

        public object RelativeControl {
            get { return GetValue(RelativeControlProperty); }
            set { SetValue(RelativeControlProperty, value); }
        }

        public object PopupDataContext {
            get { return GetValue(PopupDataContextProperty); }
            set { SetValue(PopupDataContextProperty, value); }
        }
    
    }
}
