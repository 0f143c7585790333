/*
 * Code-behind for a source view that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for SiriusSourceView.xaml
    /// </summary>
    public partial class SiriusSourceView : UserControl
    {
        public SiriusSourceView()
        {
            InitializeComponent();
        }
    }
}
