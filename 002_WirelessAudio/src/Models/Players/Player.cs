/*
 * Holds one player's state for binding: volume, tone, track text, thumbnail, mute and play modes.
 * Setters report changes through OnPropertyChanged with the property name as a string, so renaming
 * a property means updating its string or bindings stop refreshing. Volume, tone, thumbnail, mute,
 * song and artist skip the event when the value is unchanged. IsPlaying, IsFavorite, RepeateMode,
 * ShuffleMode and IsMyPcPlaying raise it on every assignment.
 */
using System.Windows.Threading;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;

namespace WirelessAudio.Models.Players
{
    public class Player: ViewModelBase, IPlayer
    {
        private int _volume;

        private string _thumbnail;
        private bool _muted;
        /// <summary>
        /// Starts with placeholder texts from Common rather than null, so bound labels show text
        /// before any track arrives.
        /// </summary>
        private string _song = Common.Player_NoMusic;
        private string _artist = Common.Player_NoArtist;
        private bool _isPlaying;
        private bool _isFavorite;
        /// <summary>
        /// Nullable, so it has a third state, null, which is also its starting value.
        /// </summary>
        private bool? _repeateMode;
        private bool _shuffleMode;
        private bool _isMyPcPlaying;

        private int _bass;
        private int _treble;
        private int _balance;
        private bool _drc;


        /// <summary>
        /// MediaId and PresetIndex raise no change event, so a view bound to them does not see
        /// later updates.
        /// </summary>
        public string MediaId { get; set; }

        public string PresetIndex { get; set; }

        /// <summary>
        /// Raises the event even when the value is the same, so listeners see every assignment.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public int Bass
        {
            get { return _bass; }
            set
            {
                // Equal values return early with no event, so writing back the current value, for
                // example from a two-way bound slider, raises nothing; Treble, Balance, Drc and
                // Volume follow the same rule.
                if (_bass == value)
                    return;
                _bass = value;
                OnPropertyChanged("Bass");
            }
        }

        public int Treble
        {
            get { return _treble; }
            set
            {
                if (_treble == value)
                    return;
                _treble = value;
                OnPropertyChanged("Treble");
            }
        }

        public int Balance
        {
            get { return _balance; }
            set
            {
                if (_balance == value)
                    return;
                _balance = value;

                OnPropertyChanged("Balance");
            }
        }

        public bool Drc
        {
            get { return _drc; }
            set
            {
                if (_drc == value)
                    return;
                _drc = value;
                OnPropertyChanged("Drc");
            }
        }

        public int Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value)
                    return;

                _volume = value;

                OnPropertyChanged("Volume");
            }
        }

        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                // String == compares by value, so the same path in a new string instance raises no
                // event.
                if (_thumbnail == value)
                    return;

                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public bool Muted
        {
            get { return _muted; }
            set
            {
                if (_muted == value)
                    return;
                _muted = value;
                OnPropertyChanged("Muted");
            }
        }

        public string Song
        {
            get { return _song; }
            set
            {
                if (_song == value)
                    return;
                _song = value;
                OnPropertyChanged("Song");
            }
        }

        public string Artist
        {
            get { return _artist; }
            set
            {
                if (_artist == value)
                    return;
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public bool IsFavorite
        {
            get { return _isFavorite;}
            // No equality check here, as with the mode flags below.
            set
            {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            } 
        }

        public bool? RepeateMode
        {
            get { return _repeateMode; }
            set
            {
                _repeateMode = value;
                OnPropertyChanged("RepeateMode");
            }
        }

        public bool ShuffleMode
        {
            get { return _shuffleMode; }
            set
            {
                _shuffleMode = value;
                OnPropertyChanged("ShuffleMode");
            }
        }

        public bool IsMyPcPlaying
        {
            get { return _isMyPcPlaying; }
            set
            {
                _isMyPcPlaying = value;
                OnPropertyChanged("IsMyPcPlaying");
            }
        }


    }
}
