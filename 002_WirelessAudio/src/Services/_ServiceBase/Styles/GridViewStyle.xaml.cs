/*
 * Resource dictionary code-behind whose header drag handler climbs from the dragged element to its
 * enclosing Grid and rejects drag steps that would leave it narrower than 34 units.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Services._ServiceBase.Styles
{
    public partial class GridViewStyle : ResourceDictionary
    {
        public GridViewStyle()
        {
            InitializeComponent();
        }

        public void Header_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DependencyObject block = sender as DependencyObject;
            try
            {
                do
                {
                    block = VisualTreeHelper.GetParent(block);
                } while (block.GetType() != typeof(Grid));
                var grid = block as Grid;
                if (grid == null)
                    return;
                // Example: at width 40 a change of -10 gives 30, below 34, so the step is marked
                // handled.
                if (grid.ActualWidth + e.HorizontalChange < 34)
                    e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
