namespace WirelessAudio.Views.SourcesUserControls
{
    #region usings

    using MVVM.Commands;
    using System.Windows;
    using System.Windows.Controls;
    using Controllers;
    using AppCore.Commands;
    using appCore.Config;
    using ViewModels;
    using Views.SourceWindow;

    #endregion

    public partial class DefaultSourceView : UserControl
    {
        public DefaultSourceView()
        {
            InitializeComponent();
        }
    }
}
