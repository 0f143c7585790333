using System.Windows;

namespace WirelessAudio.Views.PlayListWindow
{
    /// <summary>
    /// Interaction logic for PlayListWindow.xaml.
    /// </summary>
    public partial class PlayListWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListWindow" /> class.
        /// </summary>
        public PlayListWindow()
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;
        }
    }
}
