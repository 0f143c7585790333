/*
 * Code-behind for a resource dictionary whose column-header drag handler keeps grid view columns
 * from being resized below 75 pixels.
 */
namespace WirelessAudio.Services.TuneIn.Styles
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public partial class GridViewStyle : ResourceDictionary
    {
        private const int MINIMUM = 75;

        public GridViewStyle()
        {
            this.InitializeComponent();
        }

        // As the user resizes the gridview column we enforce the minimum size
        public void Header_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var obj = sender as DependencyObject;

            try
            {
                // Walks up the visual tree to the first Grid ancestor. If there is none, GetParent
                // reaches null and the type check throws; the empty catch absorbs this and the
                // drag step is left alone.
                do
                {
                    obj = VisualTreeHelper.GetParent(obj);
                } while (obj.GetType() != typeof(Grid));

                var grd = obj as Grid;

                if (grd == null) 
                    return;

                // Example: a width of 80 with a change of -10 gives 70 < 75, so the step is marked
                // handled. A column already under 75 has every step marked, including widening
                // ones.
                if (grd.ActualWidth + e.HorizontalChange < MINIMUM ||
                    grd.ActualWidth < MINIMUM)
                {
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }
    }
}
