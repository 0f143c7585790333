/*
 * Playlist-naming window owned by the main window, so it stays in front of it and minimizes with
 * it.
 */
using System.Windows;

namespace WirelessAudio.Views.PlayListWindow
{
    public partial class CreatePlayListWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreatePlayListWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
