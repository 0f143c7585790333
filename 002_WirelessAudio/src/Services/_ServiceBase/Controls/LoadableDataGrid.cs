/*
 * Extends DataGrid to ask for more pages as the user scrolls, and can group rows by each item's
 * Category property. Once loaded, it finds the inner ScrollViewer. When the scroll position passes
 * a threshold and fewer than TotalItems rows are shown, it runs LoadNextPageCommand once. It then
 * stops listening to scrolling and waits for the items source's CollectionChanged event, and
 * starts listening to scrolling again when the new page arrives, so only one page is requested at
 * a time. _isRegistered records whether the scroll handler is attached.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WirelessAudio.Services._ServiceBase.Controls
{
    public class LoadableDataGrid : DataGrid
    {
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Kept so the handler can be removed from the old source when ItemsSource is replaced.
        /// </summary>
        private INotifyCollectionChanged _currentItemsSource = null;
        private CollectionView _categoryCollection;
        /// <summary>
        /// One shared description, so that checking for an existing group before adding never
        /// stacks duplicates.
        /// </summary>
        private PropertyGroupDescription _groupDescription = new PropertyGroupDescription("Category");
        /// <summary>
        /// True while onScrollChanged is attached to the ScrollViewer, and false while waiting for
        /// a page to arrive.
        /// </summary>
        private bool _isRegistered = false;

        public LoadableDataGrid()
        {
            Loaded += onLoaded;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Only additions trigger this; the default view is fetched again because ItemsSource
            // may have changed since the last call.
            if (e.NewItems != null)
            {
                _categoryCollection = CollectionViewSource.GetDefaultView(ItemsSource) as CollectionView;
                if (_categoryCollection != null && _categoryCollection.GroupDescriptions.Count == 0 && UseGroups)
                {
                    _categoryCollection.GroupDescriptions.Add(_groupDescription);
                }
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Removing the handler from the old source stops its changes from re-arming scrolling
            // on this grid.
            if (_currentItemsSource != null)
            {
                _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
            }

            if (newValue != null)
            {
                _currentItemsSource = newValue as INotifyCollectionChanged;
                if (_currentItemsSource != null)
                {
                    _currentItemsSource.CollectionChanged += onNotifyCollectionChanged;
                }
            }
        }

        private void onLoaded(object sender, System.EventArgs e)
        {
            // Removing the handler first means a later Loaded event does not hook the scroll
            // handler a second time.
            Loaded -= onLoaded;
            RequestBringIntoView -= onLoaded;

            if (VisualTreeHelper.GetChildrenCount(this) > 0)
            {
                // Takes the first child of the grid's first visual child as the ScrollViewer; if
                // that child is some other element, paging never starts.
                _scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(this, 0), 0) as ScrollViewer;
                if (_scrollViewer != null)
                {
                    _isRegistered = true;
                    _scrollViewer.ScrollChanged += onScrollChanged;
                }
            }
            else
            {
                // With no template children yet, the lookup is tried again on the next
                // bring-into-view request.
                RequestBringIntoView += onLoaded;
            }
        }

        private void onScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollableHeight > 0 avoids dividing by zero when everything fits. Items.Count <
            // TotalItems stops paging once all rows are loaded. The ratio is the fraction of the
            // list already scrolled, for example offset 600 of 1000 gives 0.6.
            if (_scrollViewer.ScrollableHeight > 0 && Items.Count < TotalItems && _scrollViewer.VerticalOffset / _scrollViewer.ScrollableHeight > Threshold)
            {
                // Detaching before the command runs stops further scroll events from asking for
                // the same page again while it loads.
                _scrollViewer.ScrollChanged -= onScrollChanged;

                if (_isRegistered && LoadNextPageCommand != null)
                {
                    LoadNextPageCommand.Execute(null);
                }

                _isRegistered = false;
                // The next change to the collection, normally the new page, re-arms scrolling in
                // onNotifyCollectionChanged.
                if (_currentItemsSource != null)
                {
                    _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
                    _currentItemsSource.CollectionChanged += onNotifyCollectionChanged;
                }
            }
        }

        private ListViewItem GetListViewItemFromEvent(object sender, object originalSource)
        {
            var depObj = originalSource as DependencyObject;

            if (depObj != null)
            {
                // Walks up the visual parents from the event source and stops at this grid,
                // returning the first ListViewItem found.
                for (var visual = depObj; visual != null && visual != this; visual = VisualTreeHelper.GetParent(visual))
                {
                    var controlFrameworkItem = visual as ListViewItem;
                    if (controlFrameworkItem != null)
                    {
                        return controlFrameworkItem;
                    }
                }
            }

            return null;
        }

        private void onNotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_scrollViewer != null)
            {
                // The check means only the first change after a page request re-arms scrolling;
                // the handler then detaches itself.
                if (!_isRegistered)
                {
                    _isRegistered = true;
                    _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
                    _scrollViewer.ScrollChanged += onScrollChanged;
                }
            }
        }

        public static readonly DependencyProperty LoadNextPageCommandProperty =
            DependencyProperty.Register("LoadNextPageCommand", typeof(ICommand), typeof(LoadableDataGrid), new PropertyMetadata(null));
        public ICommand LoadNextPageCommand
        {
            get { return (ICommand)GetValue(LoadNextPageCommandProperty); }
            set { SetValue(LoadNextPageCommandProperty, value); }
        }

        public static readonly DependencyProperty TotalItemsProperty =
            DependencyProperty.Register("TotalItems", typeof(int), typeof(LoadableDataGrid), new PropertyMetadata(0, TotalItemsPropertyChanged));
        public int TotalItems
        {
            get { return (int)GetValue(TotalItemsProperty); }
            set { SetValue(TotalItemsProperty, value); }
        }
        /// <summary>
        /// A new total means a new list, so the view goes back to the top, and scrolling is
        /// re-armed if it was left detached while waiting for a page.
        /// </summary>
        private static void TotalItemsPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            LoadableDataGrid lvc = dpo as LoadableDataGrid;
            if (lvc != null)
            {
                if (lvc._scrollViewer != null)
                {
                    lvc._scrollViewer.ScrollToTop();
                }
                if ((int)e.NewValue != 0 && lvc._scrollViewer != null && !lvc._isRegistered)
                {
                    lvc._isRegistered = true;
                    lvc._scrollViewer.ScrollChanged += lvc.onScrollChanged;
                }
            }
        }

        public static readonly DependencyProperty ItemsPerPageProperty =
            DependencyProperty.Register("ItemsPerPage", typeof(int), typeof(LoadableDataGrid), new PropertyMetadata(30));
        public int ItemsPerPage
        {
            get { return (int)GetValue(ItemsPerPageProperty); }
            set { SetValue(ItemsPerPageProperty, value); }
        }

        public static readonly DependencyProperty UseGroupsProperty =
            DependencyProperty.Register("UseGroups", typeof(bool), typeof(LoadableDataGrid), new PropertyMetadata(true, UseGroupsPropertyChanged));
        public bool UseGroups
        {
            get { return (bool)GetValue(UseGroupsProperty); }
            set { SetValue(UseGroupsProperty, value); }
        }
        /// <summary>
        /// True adds the Category grouping if none exists, and false clears every group
        /// description. Exceptions thrown by the view are ignored.
        /// </summary>
        private static void UseGroupsPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            LoadableDataGrid lvc = depObj as LoadableDataGrid;
            if (lvc != null)
            {
                if (args.NewValue != null)
                {
                    if (lvc._categoryCollection == null)
                    {
                        lvc._categoryCollection = (CollectionView)CollectionViewSource.GetDefaultView(lvc.ItemsSource);
                    }
                    if (lvc._categoryCollection != null)
                    {
                        try
                        {
                            if ((bool)args.NewValue)
                            {
                                if (lvc._categoryCollection.GroupDescriptions.Count == 0)
                                {
                                    lvc._categoryCollection.GroupDescriptions.Add(lvc._groupDescription);
                                }
                            }
                            else
                            {
                                lvc._categoryCollection.GroupDescriptions.Clear();
                            }
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// The required scroll fraction rises as rows accumulate. With 30 per page and 30 rows it
        /// is 1 - 30/72 ≈ 0.58. With 90 rows it is 1 - 30/132 ≈ 0.77. The next page is therefore
        /// asked for at a similar distance from the bottom as the list grows.
        /// </summary>
        private double Threshold
        {
            get 
            {
                return 1 - (ItemsPerPage / (Items.Count + (1.4 * ItemsPerPage)));
            }
        }
    }
}
