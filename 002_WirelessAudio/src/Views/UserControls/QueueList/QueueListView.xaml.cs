/*
 * Code-behind of the queue list user control; its constructor only builds the XAML-defined tree,
 * and it adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Views.UserControls.QueueList
{
    /// <summary>
    /// queuelistview.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class QueueListView : UserControl
    {

        public QueueListView()
        {
            this.InitializeComponent();


        }

    }
}
