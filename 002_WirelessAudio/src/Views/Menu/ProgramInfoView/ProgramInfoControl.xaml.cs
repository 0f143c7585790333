/*
 * Program information control whose code only loads its XAML layout; its content comes from markup
 * and resources.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.Menu.ProgramInfoView
{
    /// <summary>
    /// Interaction logic for ProgramInfoControl.xaml
    /// </summary>
    public partial class ProgramInfoControl : UserControl
    {
        public ProgramInfoControl()
        {
            InitializeComponent();
        }
    }
}
