/*
 * Code-behind for a sign-in view. It opens clicked hyperlinks in the system's default handler
 * instead of navigating inside the control.
 */
using System.Windows.Controls;
using System.Windows.Navigation;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for _7digitalSignInView.xaml
    /// </summary>
    public partial class _7digitalSignInView : UserControl
    {
        public _7digitalSignInView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops WPF from navigating the hosting frame as well.
            e.Handled = true;
        }
    }
}
