/*
 * Dialog for editing a speaker group, owned by the application's main window and placed at fixed
 * offsets from the owner's left and top edges. Once the native window handle exists, it strips the
 * system menu from the window style. Mouse-wheel scrolling in its scroll viewer is handled by
 * hand.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using WirelessAudio.Models;
using WirelessAudio.Properties;

namespace WirelessAudio.Devices.Views
{
    /// <summary>
    /// Interaction logic for EditSpeakerGroupView.xaml
    /// </summary>
    public partial class EditSpeakerGroupView : Window
    {
        // ReSharper disable InconsistentNaming
        // ReSharper disable UnusedMember.Local
        private const int GWL_STYLE = -16;
        /// <summary>
        /// The Win32 WS_SYSMENU style bit; clearing it from GWL_STYLE removes the title bar's
        /// system menu and close button.
        /// </summary>
        private const int WS_SYSMENU = 524288;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        // ReSharper restore UnusedMember.Local
        // ReSharper restore InconsistentNaming


        public EditSpeakerGroupView()
        {
            Owner = Application.Current.MainWindow;

            // The window handle only exists from SourceInitialized on, so the style change has to
            // wait for this event.
            SourceInitialized += (sender, args) =>
            {
                var myInteropHelper = new WindowInteropHelper(this);
                var hWnd = myInteropHelper.Handle;

                SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);
            };

            // Owner must be set first, since the position derives from it. With the owner at Left
            // 100 and Top 50 and Height 800, the dialog goes to Left 350 and Top 425.
            Left = Owner.Left + WidthOffset;
            Top = Owner.Top + Owner.Height - HeightOffset;

            // Loads the XAML file
            InitializeComponent();

        }
        /// <summary>
        /// Field initializers run before the constructor body, so these offsets are already set
        /// when the constructor reads them.
        /// </summary>
        private int HeightOffset = 425;
        private int WidthOffset = 250;

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewer = (ScrollViewer)sender;
            // A positive Delta means the wheel was rolled away from the user, so subtracting it
            // scrolls up. Handled stops the viewer's default wheel scrolling from also applying.
            scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
