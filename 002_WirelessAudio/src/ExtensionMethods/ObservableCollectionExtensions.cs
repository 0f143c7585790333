/*
 * Sorts an observable collection in place by moving its items, so that a bound list keeps its
 * items and only sees them move.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace WirelessAudio.ExtensionMethods
{
    public static class ObservableCollectionExtensions
    {
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sorted = collection.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }

        public static void DescendingSort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            collection.Sort((x, y) => comparison(y, x));
        }
    }
}
