/*
 * User control with an optional header: any non-null Header makes HeaderVisibility Visible, and a
 * null Header collapses it. Both are dependency properties, so XAML can bind or style them, and
 * the change callback keeps visibility in step with the header value.
 */
using WirelessAudio.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WirelessAudio.Models;
using WirelessAudio.DMS;

namespace WirelessAudio.Views.ContextMenu
{
    /// <summary>
    /// Interaction logic for ContextMenuShell.xaml
    /// </summary>
	public partial class ContextMenuShell : System.Windows.Controls.UserControl
	{
        public static readonly DependencyProperty HeaderProperty =
           DependencyProperty.Register("Header", typeof(object), typeof(ContextMenuShell), 
                                       new PropertyMetadata(OnHeaderChanged));

        /// <summary>
        /// Defaults to Collapsed to match Header's default of null, so an unset header takes no
        /// space.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register("HeaderVisibility", typeof (Visibility), typeof (ContextMenuShell), 
                                        new PropertyMetadata(Visibility.Collapsed));

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ContextMenuShell;
            if (control == null)
            {
                return;
            }
            // Setting HeaderVisibility directly also works, but that value lasts only until Header
            // changes again and this callback overwrites it.
            control.HeaderVisibility = (e.NewValue == null) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public ContextMenuShell()
        {
            InitializeComponent();
        }
	}
}
