/*
 * Queue list control whose code-behind loads its XAML and scrolls a scroll viewer by the wheel's
 * raw delta instead of its default step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Views.UserControls.QueueList
{
    /// <summary>
    /// queuelistuserview.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class QueuelistuserView : System.Windows.Controls.UserControl
    {

        public QueuelistuserView()
        {
            this.InitializeComponent();


        }

        void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // A forward wheel turn gives a positive Delta, so the offset falls and the list moves
            // up.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }


    }
}
