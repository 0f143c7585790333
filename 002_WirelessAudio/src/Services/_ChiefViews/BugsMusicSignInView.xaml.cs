/*
 * Code-behind for a sign-in view that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for BugsMusicSignInView.xaml
    /// </summary>
    public partial class BugsMusicSignInView : UserControl
    {
        public BugsMusicSignInView()
        {
            InitializeComponent();
        }
    }
}
