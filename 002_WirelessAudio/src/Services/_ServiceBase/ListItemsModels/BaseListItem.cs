/*
 * Base of every row of a service list: title, content id, the category the row is grouped under,
 * the icon of that group and the selection flag. A plain instance stands for the "loading" row
 * that a menu item appends while the next page is requested.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class BaseListItem : ViewModelBase
    {
        protected string _title = string.Empty;
        protected int _contentID;
        protected string _category = string.Empty;
        protected bool _isSelected;
        private string _groupIcon = string.Empty;

        public BaseListItem()
        {
        }

        public virtual string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public virtual int ContentID
        {
            get { return _contentID; }
        }

        public virtual string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        public string GroupIcon
        {
            get { return _groupIcon; }
            set
            {
                _groupIcon = value;
                OnPropertyChanged("GroupIcon");
            }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Id of the item at its service; only the global-search and play-queue rows carry one.
        /// </summary>
        public virtual string Mediaid
        {
            get { return string.Empty; }
        }
    }
}
