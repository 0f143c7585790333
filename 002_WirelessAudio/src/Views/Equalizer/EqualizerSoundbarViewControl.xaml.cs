/*
 * Soundbar equalizer control whose code only loads its XAML layout; the logic lives in markup
 * bindings.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.Equalizer
{
    /// <summary>
    /// Interaction logic for EqualizerSoundbarViewControl.xaml
    /// </summary>
    public partial class EqualizerSoundbarViewControl : UserControl
    {
        public EqualizerSoundbarViewControl()
        {
            InitializeComponent();
        }
    }
}
