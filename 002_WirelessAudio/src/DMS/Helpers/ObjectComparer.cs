/*
 * A multi-binding converter that reports whether exactly two bound values are equal.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WirelessAudio.DMS.Helpers
{
    public class ObjectComparer : IMultiValueConverter
    {

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals treats two nulls as equal. Any count other than two gives false.
            if (values.Length == 2 && object.Equals(values[0], values[1]))
            {
                return true;
            }
            else
                return false;
        }


        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way multi-bindings can use this converter; ConvertBack always throws.
            throw new NotImplementedException(@"ConvertBack is not supported by ObjectComparer");
        }
    }
}
