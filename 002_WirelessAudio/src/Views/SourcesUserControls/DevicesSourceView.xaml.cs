/*
 * Code-behind for the devices source user control; its constructor only loads the markup.
 */
namespace WirelessAudio.Views.SourcesUserControls
{
    #region usings

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    public partial class DevicesSourceView : UserControl
    {
        public DevicesSourceView()
        {
            InitializeComponent();
        }
    }
}
