/*
 * Shows or hides a player control by building one key and looking it up in a fixed set of allowed
 * keys. The key joins the current service name, the control name from the converter parameter, and
 * the kind of item being played. A key found in the set means the control applies to that service
 * and item kind; anything else collapses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WirelessAudio.Converters
{
    public class MultiPlayerConverter : IMultiValueConverter
    {
        /// <summary>
        /// Each entry is service plus control plus an optional suffix. Entries without a suffix
        /// match tracks, and entries ending in station match stations. Lookups use the default
        /// string comparer, so case must match exactly.
        /// </summary>
        private HashSet<string> _states = new HashSet<string>
            {
                "TuneInPlaystation",
                "TuneInFavoritestation",

                "RhapsodyPlay",
                "RhapsodyForward",
                "RhapsodyRewind",
                "RhapsodyShuffle",
                "RhapsodyRepeat",
                "RhapsodyPlaystation",
                "RhapsodyForwardstation",

                "PandoraPlay",
                "PandoraLike",
                "PandoraDislike",
                "PandoraForward",

                "MyPcPlay",
                "MyPcForward",
                "MyPcRewind",
                "MyPcShuffle",
                "MyPcRepeat",

                "AmazonPlay",
                "AmazonForward",
                "AmazonRewind",
                "AmazonShuffle",
                "AmazonRepeat",

                "USBPlay",
                "USBForward",
                "USBRewind",
                "USBRepeat",

                "DeezerPlay",
                "DeezerForward",
                "DeezerRewind",
                "DeezerShuffle",
                "DeezerRepeat",
                "DeezerFavorite",
                "DeezerPlaystation",
                "DeezerForwardstation",

                "NapsterPlay",
                "NapsterForward",
                "NapsterRewind",
                "NapsterShuffle",
                "NapsterRepeat",
                "NapsterPlaystation",
                "NapsterForwardstation",

                "RdioPlay",
                "RdioForward",
                "RdioRewind",
                "RdioShuffle",
                "RdioRepeat",
                "RdioPlaystation",
                "RdioForwardstation",
                "RdioRewindstation",
                "RdioLikestation",
                "RdioDislikestation",

                "8tracksPlay",
                "8tracksForward",
                "8tracksStar",
                "8tracksFavorite"
            };

        public object Convert(object[] values, Type targetType, object parameter,
                              CultureInfo culture)
        {
            // A first value that is not a string makes source null, which collapses the control.
            var source = values[0] as string;

            // A missing or non-string item kind counts as empty.
            var target = values[1] as string ?? string.Empty;

            // Tracks are matched by the entries with no suffix, so track and an empty kind behave
            // the same.
            if (target == "track")
            {
                target = string.Empty;
            }

            // The parameter is joined in by its string form. Examples: MyPc, Play and track give
            // MyPcPlay, which is shown. Pandora and Shuffle give PandoraShuffle, which is not in
            // the set, so it is collapsed. Rhapsody, Play and station give RhapsodyPlaystation,
            // which is shown.
            return source != null && parameter != null && _states.Contains(source + parameter + target)
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                    CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
