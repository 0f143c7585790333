/*
 * Static helpers for sizing GridView columns. One stops a dragged column from shrinking below the
 * minimum width of its header Grid. The other stretches the last column to fill the width that the
 * other columns leave.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Services.Amazon.Helper
{
   class AmazonControlHelper
   {
      /// <summary>
      /// Sets minimal width for column header
      /// </summary>
      /// <param name="e"></param>
      static public void HandleColumnHeaderMinWidth(DragDeltaEventArgs e) 
      {
         // Walks from the dragged thumb to its column header and then to the header Grid; any
         // missing link ends the method without a change.
         Thumb _thumb = e.OriginalSource as Thumb;
         if (_thumb != null)
         {
            GridViewColumnHeader _columnHeader = _thumb.TemplatedParent as GridViewColumnHeader;
            if (_columnHeader != null)
            {
               Grid _columnGrid = _columnHeader.Column.Header as Grid;
               if (_columnGrid != null)
               {
                  if (_columnHeader.Column.ActualWidth < _columnGrid.MinWidth)
                  {
                     _columnHeader.Column.Width = _columnGrid.MinWidth;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Sets width of last column header to total list width
      /// </summary>
      /// <param name="totalWidth">total list width</param>
      /// <param name="columnShift">Scroll bar width and padding</param>
      static public void HandleLastColumnHeaderWidth(double totalWidth, int columnShift, GridView view)
      {
         if (totalWidth > 0 && view != null)
         {
            int _columns = view.Columns.Count;
            if (_columns > 0)
            {
               // For example, a totalWidth of 500 with earlier columns of 120 and 180 and a
               // columnShift of 20 gives 500 - 300 - 20 = 180 for the last column; a negative
               // result is clamped to 0.
               double _lastColumnWidth = totalWidth;
               for (int i = 0; i < _columns - 1; i++)
               {
                  _lastColumnWidth -= view.Columns[i].ActualWidth;
               }
               _lastColumnWidth -= columnShift;

               view.Columns[_columns - 1].Width = _lastColumnWidth > 0 ? _lastColumnWidth : 0;
            }
         }
      }
   }
}
