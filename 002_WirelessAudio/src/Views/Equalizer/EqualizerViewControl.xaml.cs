/*
 * Equalizer control whose code only loads its XAML layout; its behaviour is defined through markup
 * and bindings.
 */
using WirelessAudio.Helpers;
using System.Windows.Controls;

namespace WirelessAudio.Views.Equalizer
{
    /// <summary>
    /// Interaction logic for EqualizerViewControl.xaml
    /// </summary>
    public partial class EqualizerViewControl : UserControl
    {
        public EqualizerViewControl()
        {
            InitializeComponent();
        }
    }
}
