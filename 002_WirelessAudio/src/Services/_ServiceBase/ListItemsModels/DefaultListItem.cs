/*
 * A service list row read from a menuitem element of a CPM list reply: title, contentid and
 * category, plus the command run when the row is chosen (open the sub-list or play it).
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class DefaultListItem : BaseListItem
    {
        protected ICommand _itemSelectCommand;
        protected bool _hasCheckBox;
        private string _highlight = string.Empty;

        public DefaultListItem(XElement item, ICommand itemSelectCommand)
        {
            _title = XmlServiceHelper.GetElementValue(item, "title");
            _contentID = XmlServiceHelper.GetIntValue(item, "contentid");
            _itemSelectCommand = itemSelectCommand;
            getCategory(item);
        }

        public ICommand ItemSelectCommand
        {
            get { return _itemSelectCommand; }
        }

        /// <summary>
        /// Search text to highlight in the title of a search result.
        /// </summary>
        public string Highlight
        {
            get { return _highlight; }
            set
            {
                _highlight = value;
                OnPropertyChanged("Highlight");
            }
        }

        public virtual bool HasCheckBox
        {
            get { return _hasCheckBox; }
            set
            {
                _hasCheckBox = value;
                OnPropertyChanged("HasCheckBox");
            }
        }

        protected void getCategory(XElement item)
        {
            _category = XmlServiceHelper.GetElementValue(item, "category");
        }
    }
}
