/*
 * Window that takes the main window as owner before loading its XAML, so it stays above the main
 * window and closes with it.
 */
using System.Windows;

namespace WirelessAudio.Views.Equalizer
{
    /// <summary>
    /// Interaction logic for EqualizerWindow.xaml
    /// </summary>
    public partial class EqualizerWindow : Window
    {
        public EqualizerWindow()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }


    }
}
