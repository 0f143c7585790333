/*
 * Playlist window owned by the main window, so it stays in front of it and minimizes with it.
 */
using System.Windows;

namespace WirelessAudio.Views.PlayListWindow
{
    public partial class _7DigitalPlayListWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public _7DigitalPlayListWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;            
        }
    }
}
