/*
 * Decides whether a speaker group's source picker is shown. It hides the picker for an M5 master
 * or for some connection types and shows it in every other case.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WirelessAudio.Devices;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Converters
{
    public class GroupSourcesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var group = value as GroupedSpeakerViewModel;

            if (group != null)
            {
                var master = group.Master as BaseSpeakerViewModel;

                if (master != null)
                {
                    // This is an exact type match, so a subclass of SpeakerM5ViewModel is not
                    // hidden here.
                    if (master.GetType() == typeof(SpeakerM5ViewModel))
                    {
                        return Visibility.Collapsed;
                    }

                    // A master on a tv, bdhts or bdp connection also hides the picker.
                    if (master.ConnectionSource.ConnectionType == ConnectionType.tv || master.ConnectionSource.ConnectionType == ConnectionType.bdhts || master.ConnectionSource.ConnectionType == ConnectionType.bdp)
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            // Anything that is not a group, or whose master is not a BaseSpeakerViewModel, leaves
            // the picker visible.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
