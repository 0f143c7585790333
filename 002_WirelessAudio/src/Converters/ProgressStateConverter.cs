/*
 * Maps a busy flag, a play status and the kind of item playing to a taskbar progress state.
 */
using System;
using System.Windows.Data;
using System.Windows.Shell;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Converters
{
    public class ProgressStateConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This needs at least three values, with a bool first and a PlayStatuses second; any
            // other input gives None.
            if(values.Length >= 3 && values[0] is bool && values[1] is PlayStatuses)
            {
                // A true first value overrides the play status and shows the indeterminate
                // marquee.
                if((bool)values[0])
                {
                    return TaskbarItemProgressState.Indeterminate;
                }
                else
                {
                    // A station, or a fourth value whose string form is the text null, gets no
                    // progress state whatever the status.
                    if (values[2].ToString() == "station" || (values.Length > 3 && values[3].ToString() == "null"))
                    {
                        return TaskbarItemProgressState.None;
                    }

                    // Play, pause and stop map directly; any other status falls through to None
                    // below.
                    switch((PlayStatuses)values[1])
                    {
                        case PlayStatuses.pause:
                            return TaskbarItemProgressState.Paused;
                        case PlayStatuses.play:
                            return TaskbarItemProgressState.Normal;
                        case PlayStatuses.stop:
                            return TaskbarItemProgressState.None;
                    }
                }
            }

            return TaskbarItemProgressState.None;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
