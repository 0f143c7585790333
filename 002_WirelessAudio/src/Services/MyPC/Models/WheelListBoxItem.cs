/*
 * One entry of the wheel picker: display text, an object id fixed at construction, and an
 * IsSelected flag. WheelListBox sets and clears the flag as its selected index moves. The flag
 * raises change notification so bound templates can restyle the row.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.MyPC.Models
{
    /// <summary>
    /// Entity object for wheel list box item.
    /// </summary>
    public class WheelListBoxItem : ViewModelBase
    {
        private bool _isSelected;
        private string _value = string.Empty;
        private string _objectId = string.Empty;

        /// <summary>
        /// Arguments come as object id first, then display value.
        /// </summary>
        public WheelListBoxItem(string objectid ,string value)
        {
            _objectId = objectid;
            _value = value;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public string ObjectID
        {
            get
            {
                return _objectId;
            }
        }
    }
}
