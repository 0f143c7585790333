/*
 * A window that takes the application's main window as owner before loading its markup.
 */
namespace WirelessAudio.Views.SourceWindow
{
    #region usings

    using System.Windows;

    #endregion

    public partial class SourceWindow : Window
    {
        public SourceWindow()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }
    }
}
