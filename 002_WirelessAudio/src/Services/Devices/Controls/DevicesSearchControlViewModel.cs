/*
 * Delays the search text typed into a device list and filters list items by it. Setting
 * SearchQuery restarts a one-shot timer, so OnSearchQueryChanged fires once, half a second after
 * the last change. Clear raises the event at once and SilentClear raises nothing.
 * GetCollectionView attaches OnFilterListItems to a list's view, and that filter reads the same
 * _searchQuery field each time the view refreshes.
 */
using WirelessAudio.PrimitivesMVVM;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Data;
using MVVM.Base;
using System.Windows.Input;

namespace WirelessAudio.Services.Devices.Controls
{
    public class DevicesSearchControlViewModel : ViewModelBase, ISearchService
    {
        // delay the event half a second to cover Space bar key
        private const int QUERY_CHANGED_DELAY_MSEC = 500;
        private Timer DelayQueryChangedTimer;

        // EventHandlers
        public event EventHandler OnSearchQueryChanged;

        public DevicesSearchControlViewModel()
        {
            // Created stopped, with both times infinite, so it only starts when SearchQuery is
            // set.
            DelayQueryChangedTimer = new Timer(NofitySearchQueryChanged, null, Timeout.Infinite, Timeout.Infinite);
        }

        private string _searchQuery = "";
        public string SearchQuery
        {
            get
            {
                return _searchQuery;
            }
            set
            {
                _searchQuery = value;
                OnPropertyChanged("SearchQuery");
                // Each change pushes the due time back to 500 ms with no repeat, so typing "abc"
                // quickly gives one callback, not three. The callback runs on a thread-pool
                // thread, not the UI thread.
                DelayQueryChangedTimer.Change(QUERY_CHANGED_DELAY_MSEC, Timeout.Infinite);
            }
        }

        private void NofitySearchQueryChanged(object state)
        {
            var handler = this.OnSearchQueryChanged;
            if(handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        private ICommand _clearComamnd;

        public ICommand ClearComamnd 
        {
            get
            {
                return _clearComamnd ?? (_clearComamnd = new Command(Clear));
            }
            set
            {
                _clearComamnd = value;                
            }
        }

        public void SilentClear()
        {
            // Writes the field directly instead of using the setter, so the bound text updates but
            // neither the timer nor OnSearchQueryChanged fires.
            _searchQuery = "";
            OnPropertyChanged("SearchQuery");
        }

        public void Clear(object param)
        {
            _searchQuery = "";
            OnPropertyChanged("SearchQuery");

            var handler = this.OnSearchQueryChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        public CollectionView GetCollectionView(ObservableCollection<BaseListItem> list)
        {
            CollectionView myView = CollectionViewSource.GetDefaultView(list) as CollectionView;

            if (myView == null)
                return null;

            myView.Filter = OnFilterListItems;
            return myView;
        }

        private bool OnFilterListItems(object item)
        {
            var currItem = item as SearchableListItem;
            if (currItem == null)
                return false;

            // Items that are not SearchableListItem are hidden. Matching is a lower-cased
            // substring test, so "Roc" matches "Hard Rock", and an empty query shows every
            // searchable item.
            return (_searchQuery == "" || currItem.ComparableField.ToLower().Contains(_searchQuery.ToLower()));
        }

    }
}
