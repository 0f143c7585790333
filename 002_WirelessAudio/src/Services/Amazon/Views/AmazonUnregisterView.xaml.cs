/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views
{
    /// <summary>
    /// Interaction logic for AmazonUnregisterView.xaml
    /// </summary>
    public partial class AmazonUnregisterView : UserControl
    {
        public AmazonUnregisterView()
        {
            InitializeComponent();
        }
    }
}
