/*
 * Bindable category record holding a title and a thumbnail, each raising change notification when
 * set. Two instances count as equal when their titles match, whatever their thumbnails.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.MyPC.Models
{
    /// <summary>
    /// Entity object for category info.
    /// </summary>
    public class CategoryInfo : ViewModelBase
    {
        /// <summary>
        /// Both fields start as empty strings, not null.
        /// </summary>
        private string _title = string.Empty;
        private string _thumbnail = string.Empty;

        public CategoryInfo()
        {
        }

        #region Equals

        public override bool Equals(object obj)
        {
            // Compares titles only. For example, two categories titled "Jazz" with different
            // thumbnails are equal.
            return (obj is CategoryInfo) && Title == ((CategoryInfo)obj).Title;
        }

        public override int GetHashCode()
        {
            return Title == null ? 0 : Title.GetHashCode();
        }
        #endregion

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }
    }
}
