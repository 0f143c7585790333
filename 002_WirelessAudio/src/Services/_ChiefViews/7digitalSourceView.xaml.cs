/*
 * Code-behind for a source view that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for _7digitalSourceView.xaml
    /// </summary>
    public partial class _7digitalSourceView : UserControl
    {
        public _7digitalSourceView()
        {
            InitializeComponent();
        }
    }
}
