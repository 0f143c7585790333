/*
 * Content control that carries two untyped dependency properties for popup handlers. EditNamePopup
 * uses RelativeControl as its placement target and PopupDataContext as the speaker view model, and
 * HandlePopup reads the same view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.EditNameView
{
    public class PopupContentControl : ContentControl
    {
        /// <summary>
        /// EditNamePopup uses this only if it is a FrameworkElement.
        /// </summary>
        public object RelativeControl
        {
            get { return GetValue(RelativeControlProperty); }
            set { SetValue(RelativeControlProperty, value); }
        }
        public static readonly DependencyProperty RelativeControlProperty = DependencyProperty.Register("RelativeControl", typeof(object), typeof(PopupContentControl), new PropertyMetadata(null));

        /// <summary>
        /// EditNamePopup and HandlePopup read this as a BaseSpeakerViewModel; other values become
        /// null there.
        /// </summary>
        public object PopupDataContext
        {
            get { return GetValue(PopupDataContextProperty); }
            set { SetValue(PopupDataContextProperty, value); }
        }
        public static readonly DependencyProperty PopupDataContextProperty = DependencyProperty.Register("PopupDataContext", typeof(object), typeof(PopupContentControl), new PropertyMetadata(null));
    }
}
