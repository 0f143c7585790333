/*
 * Menu control whose code only loads the markup for its application menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// MAppMenuView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MAppMenuView : UserControl
    {
        public MAppMenuView()
        {
            InitializeComponent();
        }
    }
}
