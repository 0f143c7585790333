/*
 * Reports where a source sits among the active sources. It returns 0 at or below the lowest index,
 * 2 at or above the highest, 1 in between, and 1 for any input it cannot use.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Converters
{
    public class SourceIndexConverter : IMultiValueConverter
    {
        private const int MagicNumber = 10;

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length >= 2)
            {
                var collection = values[0] as ObservableCollection<IServiceBase>;
                if (collection == null || !(values[1] is int))
                    return 1;

                // Only default, signed-in or temporarily active sources count. The query is lazy
                // and is enumerated again by Any and by both Aggregate calls.
                var sources =
                    collection.Where(s => s.IsDefault || s.IsSignIn || s.IsTemporaryActive);

                var index = (int) values[1];

                if (!sources.Any())
                    return 1;

                var minIndex = sources.Aggregate((curmin, x) => x.Index < curmin.Index ? x : curmin).Index;

                var maxIndex = sources.Aggregate((curmax, x) => x.Index > curmax.Index ? x : curmax).Index;


                // Example with active indexes 2, 5 and 9: index 2 gives 0, 5 gives 1, and 9 gives
                // 2. With a single active source, its index matches both ends and the first test
                // returns 0.
                return index <= minIndex ? 0 : index >= maxIndex ? 2 : 1;

            }
            return 1;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
