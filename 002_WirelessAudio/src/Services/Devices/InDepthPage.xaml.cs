using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace WirelessAudio.Services.Devices
{
    /// <summary>
    /// Interaction logic for InDepthPage.xaml
    /// </summary>
    public partial class InDepthPage : UserControl, IDisposable
    {
        DragDeltaEventHandler _dragHandler;

        public InDepthPage()
        {
            InitializeComponent();
            _dragHandler = new DragDeltaEventHandler(Thumb_DragDelta);
            songList.AddHandler(Thumb.DragDeltaEvent, _dragHandler, true);
        }

        // A click on a row's button or check box selects the row too, so Play and Play folder see it.
        private void Row_Select(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ListViewItem)sender).IsSelected = true;
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //to make sure thumb was dragged - keep it in mind to resize other stuffs
            var thumb = e.OriginalSource as Thumb;

            if (thumb == null) return;
            var header = thumb.TemplatedParent as GridViewColumnHeader;
            if (header == null) return;
            if (header.Column.ActualWidth < 100)
            {
                header.Column.Width = 100;
            }
        }
        
        
        public void Dispose()
        {
            songList.RemoveHandler(Thumb.DragDeltaEvent, _dragHandler);
        }
    }
}
