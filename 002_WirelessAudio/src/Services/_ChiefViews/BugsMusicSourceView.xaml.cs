/*
 * Code-behind for a source view that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for BugsMusicSourceView.xaml
    /// </summary>
    public partial class BugsMusicSourceView : UserControl
    {
        public BugsMusicSourceView()
        {
            InitializeComponent();
        }
    }
}
