namespace WirelessAudio.Views.SourceWindow
{
    #region usings

    using System.Windows;
    using Common;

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
