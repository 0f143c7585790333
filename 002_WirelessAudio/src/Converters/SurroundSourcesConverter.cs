/*
 * Decides whether a surround setup's source picker is shown, based on the master speaker's
 * connection type and group type. The tv, bdhts and bdp connection types hide it, group types 3
 * and 4 allow only certain connection types, and group types 2 and 5 hide it. Every other case
 * shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WirelessAudio.Devices;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Converters
{
    public class SurroundSourcesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var surround = value as SurroundViewModel;

            if (surround != null)
            {
                var speaker = surround.Master as BaseSpeakerViewModel;
                if (speaker != null)
                {
                    // These three connection types hide the picker before the group type is looked
                    // at.
                    if (speaker.ConnectionSource.ConnectionType == ConnectionType.tv || speaker.ConnectionSource.ConnectionType == ConnectionType.bdhts || speaker.ConnectionSource.ConnectionType == ConnectionType.bdp)
                    {
                        return Visibility.Collapsed;
                    }

                    switch (speaker.ConnectionSource.GroupType)
                    {
                        // Group type 3 shows the picker only on wifi or aux. For example, a wifi
                        // master shows it and an hdmi master hides it.
                        case 3:
                            if (speaker.ConnectionSource.ConnectionType == ConnectionType.wifi ||
                                speaker.ConnectionSource.ConnectionType == ConnectionType.aux)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        // Group type 4 shows the picker only on hdmi, din or optical.
                        case 4:
                            if (speaker.ConnectionSource.ConnectionType == ConnectionType.hdmi ||
                                speaker.ConnectionSource.ConnectionType == ConnectionType.din ||
                                speaker.ConnectionSource.ConnectionType == ConnectionType.optical)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Collapsed;
                            }
                        // Group types 2 and 5 hide the picker for every remaining connection type.
                        case 2:
                        case 5:
                            return Visibility.Collapsed;

                    }
                }
            }
            // This is reached for other group types, and when the value is not a SurroundViewModel
            // or its master is not a BaseSpeakerViewModel; all of these show the picker.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
