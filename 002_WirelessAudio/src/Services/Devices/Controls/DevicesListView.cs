using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WirelessAudio.Services.Devices.Controls
{
   /// <summary>
   /// Main ListView for the main window
   /// </summary>
   public class DevicesListView : ListView, System.IDisposable
   {
      #region Fileds
      private ScrollChangedEventHandler _scrolHandler;
      #endregion

      #region Implementation of ListView
      /// <summary>
      /// Inherites from ListView
      /// </summary>
      public DevicesListView()
         : base()
      {
         _scrolHandler = OnScrollChanged;
         this.AddHandler(System.Windows.Controls.ScrollViewer.ScrollChangedEvent, _scrolHandler, true);
         this.Loaded += songListLoaded;
      }

      private void songListLoaded(object sender, RoutedEventArgs e)
      {
         this.Loaded -= songListLoaded;
      }

      public static readonly DependencyProperty AtEndCommandProperty = DependencyProperty.Register("AtEndCommand", typeof(ICommand), typeof(DevicesListView));

      /// <summary>
      /// Command invoked when the user scrolled to the end of the list (for directories)
      /// </summary>
      public ICommand AtEndCommand
      {
         get { return (ICommand)GetValue(AtEndCommandProperty); }
         set { SetValue(AtEndCommandProperty, value); }
      }

      void OnScrollChanged(object sender, ScrollChangedEventArgs e)
      {
         ScrollViewer viewer = FindChildOfType<System.Windows.Controls.ScrollViewer>(sender as DependencyObject);
         if (viewer != null)
         {
            if (viewer.VerticalOffset == viewer.ScrollableHeight)
            {
               // in case of 'devices' view ScrollBar is always visible... need to register null
               if((viewer.VerticalOffset != 0 || viewer.ScrollableHeight != 0))
                  AtEndCommand.Execute(null);
            }
         }
      }

      /// <summary>
      /// Finds specific control in Visual Tree
      /// </summary>
      /// <typeparam name="T">Control Type</typeparam>
      /// <param name="root">Start of search</param>
      /// <returns></returns>
      private static T FindChildOfType<T>(System.Windows.DependencyObject root) where T : class
      {
         System.Collections.Generic.Queue<System.Windows.DependencyObject> queue = new System.Collections.Generic.Queue<DependencyObject>();
         queue.Enqueue(root);
         while (queue.Count > 0)
         {
            DependencyObject current = queue.Dequeue();
            for (int i = System.Windows.Media.VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
            {
               DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(current, i);
               if (child is T)
               {
                  return child as T;
               }
               queue.Enqueue(child);
            }
         }
         return null;
      }

      public void Dispose()
      {
         this.RemoveHandler(System.Windows.Controls.ScrollViewer.ScrollChangedEvent, _scrolHandler);
      }
      #endregion
   }
}
