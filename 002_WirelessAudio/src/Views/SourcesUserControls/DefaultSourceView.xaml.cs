/*
 * Code-behind for a source user control whose constructor only loads its markup and adds no
 * behavior.
 */
namespace WirelessAudio.Views.SourcesUserControls
{
    #region usings

    using System.Windows;
    using System.Windows.Controls;
    using Controllers;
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
