/*
 * Code-behind for a container user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls
{
    public partial class NewSourceDetailsContainerView : UserControl
    {
        public NewSourceDetailsContainerView()
        {
            InitializeComponent();
        }
    }
}
