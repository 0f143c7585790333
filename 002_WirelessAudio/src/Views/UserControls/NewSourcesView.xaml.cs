/*
 * Code-behind for the sources list. It loads its markup, switches an expander's header between
 * More and Less as the expander opens and closes, and scrolls its scroll viewer directly by the
 * wheel delta; a service picked in its lists is run through the sources view model's DeviceCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// Interaction logic for NewSourcesView.xaml
    /// </summary>
    public partial class NewSourcesView : UserControl
    {
        public NewSourcesView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Depth-first search that returns the first descendant of type childItem, testing each
        /// child before searching its subtree; it returns null when none is found.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
                where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }


        private void LayoytUpdate(object sender, EventArgs e)
        {

        }

        private void Collapse(object sender, RoutedEventArgs e)
        {
            ((sender as Expander)).Header = "More";
        }

        private void Expand(object sender, RoutedEventArgs e)
        {
            ((sender as Expander)).Header = "Less";
        }

        // A service picked in the list (the binding has already made it CurrentService) is run
        // like the Wi-Fi button: the speaker goes back to Wi-Fi, or the service is activated.
        private void ServiceItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((ViewModels.SourcesViewModel)DataContext).DeviceCommand.Execute(null);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            // Moves by the raw wheel delta in the viewer's offset units and marks the event
            // handled, so the viewer's own wheel scrolling is skipped. Example: one notch up gives
            // a delta of 120 and lowers the offset by 120.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
