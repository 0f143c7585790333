/*
 * Exposes a read-only SearchQuery and an event raised when it changes, and builds a CollectionView
 * over a given list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace WirelessAudio.Services.Devices
{
    public interface ISearchService
    {
        string SearchQuery { get; }

        event EventHandler OnSearchQueryChanged;

        CollectionView GetCollectionView(ObservableCollection<BaseListItem> list);
    }
}
