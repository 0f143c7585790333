/*
 * Turns a ListView into an incrementally loading list. When the user scrolls past a fraction of
 * the content that depends on how many items are loaded, it runs LoadNextPageCommand. It then
 * stops listening to scrolling until the bound collection changes, so one scroll burst requests
 * one page. The scroll viewer is found in the template on load, or later on a bring-into-view
 * request or a collection change if the template was not ready. Setting TotalItems restarts paging
 * and can request a page directly; grouping by Category and split column widths are exposed as
 * dependency properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;

namespace WirelessAudio.Services._ServiceBase.Controls {
	class LoadableListBox : ListView {
        #region Constructor
        private ScrollViewer _scrollViewer;
        private CollectionView _categoryCollection;
        /// <summary>
        /// The same instance is added to and cleared from the default view's group descriptions, so
        /// it is never added twice.
        /// </summary>
        private PropertyGroupDescription _groupDescription = new PropertyGroupDescription("Category");
        /// <summary>
        /// Kept so that its CollectionChanged handler can be detached when ItemsSource is replaced.
        /// </summary>
        private INotifyCollectionChanged _currentItemsSource;
        /// <summary>
        /// True while onScrollChanged is attached to the scroll viewer. It prevents attaching twice
        /// and gates running the next-page command.
        /// </summary>
        private bool _isRegistered;
        /// <summary>
        /// Index of the item that was near the top when a new page arrived. The next scroll event
        /// restores it, and -1 means nothing is pending.
        /// </summary>
        private int _top = -1;

        public LoadableListBox() {
            Loaded += onLoaded;
            SizeChanged += onSizeChanged;
        }
        #endregion

        #region Override
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Detaching from the old source first stops a replaced collection from re-enabling
            // paging.
            if (_currentItemsSource != null) {
                _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
            }

            if (newValue != null) {
                _currentItemsSource = newValue as INotifyCollectionChanged;
                if (_currentItemsSource != null) _currentItemsSource.CollectionChanged += onNotifyCollectionChanged;
                // The view is refreshed only for a non-null source, so clearing ItemsSource keeps
                // the previous view for grouping.
                _categoryCollection = CollectionViewSource.GetDefaultView(ItemsSource) as CollectionView;
            }
        }
        #endregion

        #region Handler
        /// <summary>
        /// The template may have no visual children yet at Loaded. In that case the handler waits
        /// for RequestBringIntoView and retries, removing itself each time so that it stops once
        /// the children exist.
        /// </summary>
        private void onLoaded(object sender, EventArgs e) {
            Loaded -= onLoaded;
            RequestBringIntoView -= onLoaded;
            if (VisualTreeHelper.GetChildrenCount(this) > 0) {
                SetScroll();
            } else {
                RequestBringIntoView += onLoaded;
            }
        }

        private void onSizeChanged(object sender, EventArgs e) {
            // Example: ActualWidth 620.7 and DeltaWidth 20 give StarWidth 600, Star2Width 300 and
            // Star3Width 200. The casts and integer division drop the fractions.
            if (CanContainsStarWidth) {
                StarWidth = (int)ActualWidth - DeltaWidth;
                Star2Width = StarWidth / 2;
                Star3Width = StarWidth / 3;
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Expects the template's first child to be a Decorator whose Child is the ScrollViewer.
        /// With any other template, _scrollViewer stays null and scroll-driven paging never starts.
        /// </summary>
        private void SetScroll() {
            if (VisualTreeHelper.GetChildrenCount(this) > 0) {
                Decorator decorator = VisualTreeHelper.GetChild(this, 0) as Decorator;

                if (decorator != null) {
                    _scrollViewer = decorator.Child as ScrollViewer;

                    if (_scrollViewer != null) {
                        _isRegistered = true;
                        _scrollViewer.ScrollChanged += onScrollChanged;
                    }
                }
            }
        }

        private void onScrollChanged(object sender, ScrollChangedEventArgs e) {
            // Restores the saved top item once after a page has arrived. Index 0 is never restored
            // because the test is > 0, and the marker resets to -1 in every case.
            if (_top > 0) {
                if (Items.Count > _top) {
                    ScrollIntoView(Items[_top]);
                }
                _top = -1;
            }

            // Requests a page only when there is something to scroll, fewer items than TotalItems
            // are loaded, and the scrolled fraction exceeds Threshold. For example, an offset of
            // 70 out of 100 scrollable is 0.7, which passes a threshold of 0.58.
            if (_scrollViewer.ScrollableHeight > 0 &&
                Items.Count < TotalItems &&
                _scrollViewer.VerticalOffset / _scrollViewer.ScrollableHeight > Threshold) {
                // Detaching here means further scrolling cannot issue more requests until a
                // collection change reattaches the handler.
                _scrollViewer.ScrollChanged -= onScrollChanged;

                if (_isRegistered && LoadNextPageCommand != null && LoadNextPageCommand.CanExecute(null)) {
                    LoadNextPageCommand.Execute(null);
                }

                _isRegistered = false;
                // Removing before adding leaves exactly one subscription, even if the handler was
                // still attached.
                if (_currentItemsSource != null) {
                    _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
                    _currentItemsSource.CollectionChanged += onNotifyCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the hit element to the first enclosing ListViewItem and
        /// stops at this list. It returns null for a non-DependencyObject source or when no item
        /// encloses the element.
        /// </summary>
        private ListViewItem GetListViewItemFromEvent(object sender, object originalSource) {
            DependencyObject depObj = originalSource as DependencyObject;

            if (depObj != null) {
                for (DependencyObject dep = depObj; dep != null && dep != this; dep = VisualTreeHelper.GetParent(dep)) {
                    ListViewItem item = dep as ListViewItem;

                    if (item != null) {
                        return item;
                    }
                }
            }
            return null;
        }

        private void onNotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            // Runs on the first change after a page request: it re-enables scroll paging and
            // detaches from further changes until the next request.
            if (_scrollViewer != null && !_isRegistered) {
                _isRegistered = true;
                _currentItemsSource.CollectionChanged -= onNotifyCollectionChanged;
                _scrollViewer.ScrollChanged += onScrollChanged;

                HitTestResult hitTestResult;
                ListViewItem item;
                // Hit-tests a point 5 across and 30 down inside the list to find the item near the
                // top, so onScrollChanged can bring it back into view.
                hitTestResult = VisualTreeHelper.HitTest(this, new System.Windows.Point(5, 30));
                item = GetListViewItemFromEvent(null, hitTestResult.VisualHit);

                if (item != null) {
                    _top = Items.IndexOf(item.Content);
                }
            }

            // If the template was not ready earlier, a collection change also retries finding the
            // scroll viewer.
            if (_scrollViewer == null) {
                SetScroll();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Executed with a null parameter, and only when CanExecute(null) returns true.
        /// </summary>
        public static readonly DependencyProperty LoadNextPageCommandProperty = DependencyProperty.Register("LoadNextPageCommand", typeof(ICommand), typeof(LoadableListBox), new PropertyMetadata());
        public ICommand LoadNextPageCommand {
            get {
                return (ICommand)GetValue(LoadNextPageCommandProperty);
            }
            set {
                SetValue(LoadNextPageCommandProperty, value);
            }
        }


        public static readonly DependencyProperty TotalItemsProperty = DependencyProperty.Register("TotalItems", typeof(int), typeof(LoadableListBox), new PropertyMetadata(0, TotalItemsPropertyChanged));
        public int TotalItems {
            get {
                return (int)GetValue(TotalItemsProperty);
            }
            set {
                SetValue(TotalItemsProperty, value);
            }
        }
        /// <summary>
        /// A new total resets paging. The list scrolls to the top, scroll paging is re-enabled if
        /// the total is nonzero, and a page is requested directly while no scroll viewer exists and
        /// fewer items than the total are loaded.
        /// </summary>
        private static void TotalItemsPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e) {
            LoadableListBox list = dpo as LoadableListBox;

            if (list != null) {
                if (list._scrollViewer != null) {
                    list._scrollViewer.ScrollToTop();
                }

                if ((int)e.NewValue != 0 &&
                    list._scrollViewer != null &&
                    !list._isRegistered) {
                    list._isRegistered = true;
                    list._scrollViewer.ScrollChanged += list.onScrollChanged;
                }

                if (list.Items.Count < (int)e.NewValue && list._scrollViewer == null && list.LoadNextPageCommand != null && list.LoadNextPageCommand.CanExecute(null)) {
                    list.LoadNextPageCommand.Execute(null);
                }

                // This requires ItemsSource to be set whenever UseGroups is true, because
                // _categoryCollection comes from it.
                if (list.UseGroups && list._categoryCollection.GroupDescriptions.Count == 0) {
                    list._categoryCollection.GroupDescriptions.Add(list._groupDescription);
                }
            }
        }


        /// <summary>
        /// Defaults to 30. The only use in this class is inside Threshold.
        /// </summary>
        public static readonly DependencyProperty ItemsPerPageProperty = DependencyProperty.Register("ItemsPerPage", typeof(int), typeof(LoadableListBox), new PropertyMetadata(30));
        public int ItemsPerPage {
            get {
                return (int)GetValue(ItemsPerPageProperty);
            }
            set {
                SetValue(ItemsPerPageProperty, value);
            }
        }


        public static readonly DependencyProperty UseGroupsProperty = DependencyProperty.Register("UseGroups", typeof(bool), typeof(LoadableListBox), new PropertyMetadata(false, GroupsPropertyChanged));
        public bool UseGroups {
            get {
                return (bool)GetValue(UseGroupsProperty);
            }
            set {
                SetValue(UseGroupsProperty, value);
            }
        }
        /// <summary>
        /// Does nothing until ItemsSource has provided a view. Turning grouping off clears every
        /// group description on the view, not only the Category one.
        /// </summary>
        private static void GroupsPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e) {
            LoadableListBox list = dpo as LoadableListBox;

            if (list != null && list._categoryCollection != null && e.NewValue != null) {
                if ((bool)e.NewValue) {
                    if (list._categoryCollection.GroupDescriptions.Count == 0) {
                        list._categoryCollection.GroupDescriptions.Add(list._groupDescription);
                    }
                } else {
                    list._categoryCollection.GroupDescriptions.Clear();
                }
            }
        }

        /// <summary>
        /// When true, each resize recomputes StarWidth, Star2Width and Star3Width. When false,
        /// those keep their last values.
        /// </summary>
        public static readonly DependencyProperty CanContainsStarWidthProperty = DependencyProperty.Register("CanContainsStarWidth", typeof(bool), typeof(LoadableListBox), new PropertyMetadata(false));
        public bool CanContainsStarWidth {
            get {
                return (bool)GetValue(CanContainsStarWidthProperty);
            }
            set {
                SetValue(CanContainsStarWidthProperty, value);
            }
        }


        public static readonly DependencyProperty StarWidthProperty = DependencyProperty.Register("StarWidth", typeof(int), typeof(LoadableListBox), new PropertyMetadata(0));
        public int StarWidth {
            get {
                return (int)GetValue(StarWidthProperty);
            }
            set {
                SetValue(StarWidthProperty, value);
            }
        }


        public static readonly DependencyProperty Star2WidthProperty = DependencyProperty.Register("Star2Width", typeof(int), typeof(LoadableListBox), new PropertyMetadata(0));
        public int Star2Width {
            get {
                return (int)GetValue(Star2WidthProperty);
            }
            set {
                SetValue(Star2WidthProperty, value);
            }
        }

        public static readonly DependencyProperty Star3WidthProperty = DependencyProperty.Register("Star3Width", typeof(int), typeof(LoadableListBox), new PropertyMetadata(0));
        public int Star3Width {
            get {
                return (int)GetValue(Star3WidthProperty);
            }
            set {
                SetValue(Star3WidthProperty, value);
            }
        }

        /// <summary>
        /// Subtracted from ActualWidth before the remaining width is split into the star widths.
        /// </summary>
        public static readonly DependencyProperty DeltaWidthProperty = DependencyProperty.Register("DeltaWidth", typeof(int), typeof(LoadableListBox), new PropertyMetadata(0));
        public int DeltaWidth {
            get {
                return (int)GetValue(DeltaWidthProperty);
            }
            set {
                SetValue(DeltaWidthProperty, value);
            }
        }


        /// <summary>
        /// The scroll fraction that triggers the next page; it rises toward 1 as items accumulate.
        /// With ItemsPerPage 30, an empty list gives 1 - 30/42 ≈ 0.29, 30 items give 1 - 30/72 ≈
        /// 0.58, and 120 items give 1 - 30/162 ≈ 0.81.
        /// </summary>
        private double Threshold {
            get {
                return 1 - ItemsPerPage / (Items.Count + 1.4 * ItemsPerPage);
            }
        }

        /// <summary>
        /// Always Collapsed, whatever the scroll viewer's state.
        /// </summary>
        public Visibility HorizontalScrollBarVisibility {
            get {
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collapsed until SetScroll has found the scroll viewer. BlackListView reads this to pick
        /// its width allowance.
        /// </summary>
        public Visibility VerticalScrollBarVisibility {
            get {
                if (_scrollViewer != null) {
                    return _scrollViewer.ComputedVerticalScrollBarVisibility;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        #endregion
    }
}
