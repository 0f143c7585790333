/*
 * Decides whether a Group or Surround option is shown for a speaker. It builds a key from the
 * speaker's model, its current connection type and the option kind, then checks the key against a
 * fixed set of allowed combinations. The first bound value is a toggle that must be on, the second
 * is the speaker, and the converter parameter chooses Group or Surround. Every case that does not
 * match, including a toggle that is off, collapses the option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using WirelessAudio.Devices;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Converters
{
    public class SurroundGroupSourceConverter : IMultiValueConverter
    {
        //This map is used to identify the host devices
        private Dictionary<Type, string> SpeakerType = new Dictionary<Type, string>
                                                       {
                                                           {typeof(SpeakerM7ViewModel), "M7"},
                                                           {typeof(SpeakerM5ViewModel), "M5"},
                                                           {typeof(LinkMateViewModel), "LM"},
                                                           {typeof(SoundBarViewModel), "SB"}
                                                       };

        //This set defines the possible combinations of DeviceType-SourceType for visibility control
        private HashSet<string> Options = new HashSet<string>
                                                 {
                                                     //M7 combos
                                                     "M7-wifi-Surround",
                                                     "M7-tv-Surround",
                                                     "M7-bdp-Surround",
                                                     "M7-aux-Surround",

                                                     "M7-wifi-Group",
                                                     "M7-tv-Group",
                                                     "M7-bdp-Group",
                                                     "M7-bdhts-Group",
                                                     "M7-aux-Group",
                                                     //M5 combos
                                                     "M5-wifi-Surround",
                                                     "M5-tv-Surround",
                                                     "M5-bdp-Surround",

                                                     "M5-wifi-Group",
                                                     "M5-tv-Group",
                                                     "M5-bdp-Group",
                                                     "M5-bdhts-Group",
                                                     //SB combos
                                                     "SB-tv-Surround",
                                                     "SB-bdp-Surround",
                                                     "SB-hdmi-Surround",
                                                     "SB-din-Surround",

                                                     "SB-wifi-Group",
                                                     "SB-tv-Group",
                                                     "SB-bdp-Group",
                                                     "SB-bdhts-Group",
                                                     "SB-hdmi-Group",
                                                     "SB-din-Group",
                                                     "SB-usb-Group",
                                                     "SB-aux-Group",
                                                     //LM combos
                                                     "LM-wifi-Group",
                                                     "LM-tv-Group",
                                                     "LM-bdp-Group",
                                                     "LM-bdhts-Group",
                                                     "LM-optical-Group",
                                                     "LM-coaxial-Group",
                                                     "LM-aux-Group"
                                                 };

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly three values are required, though only the first two are read. The toggle
            // must be a true bool and the second value a BaseSpeakerViewModel.
            if (values != null && values.Length == 3 && values[0] is bool && values[1] is BaseSpeakerViewModel 
                && (bool)values[0]) //toggle is on && valid source is set
            {
                // The type check above guarantees a non-null speaker at this point.
                var speaker = values[1] as BaseSpeakerViewModel;

                if (speaker != null)
                {
                    // A null or true parameter selects Group and false selects Surround. A
                    // parameter that is not a bool throws on the cast.
                    var sourceType = parameter == null || (bool)parameter ? "Group" : "Surround";

                    // The enum member's name is used as it stands, such as wifi or hdmi, so it
                    // must match the lowercase spelling used in Options.
                    var firstValue = speaker.ConnectionSource.ConnectionType.ToString();

                    // The lookup uses the speaker's exact runtime type, so a type missing from
                    // SpeakerType, including a subclass of a mapped type, throws
                    // KeyNotFoundException. Example: a SoundBarViewModel on hdmi with parameter
                    // false gives SB-hdmi-Surround, which is shown.
                    var key = SpeakerType[speaker.GetType()] + "-" + firstValue + "-" + sourceType;

                    // Example: an M5 on aux asked for Group gives M5-aux-Group, which is absent,
                    // so the option is collapsed. An M7 on aux gives M7-aux-Group, which is shown.
                    return Options.Contains(key) ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // A toggle that is off, a wrong value count, or a second value that is not a speaker
            // all end here.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Binding back returns null for every target.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
