/*
 * An album row (menuitem type 4); the list shows its number when the category is numbered, and an
 * explicit-content mark. Checking the row runs the optional command.
 */
using System.Windows.Input;
using System.Xml.Linq;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    /// <summary>
    /// Adds two display flags and a checkbox hook to DefaultListItem, whose constructor reads the
    /// title, content id and category.
    /// </summary>
    public class AlbumListItem : DefaultListItem
    {
        /// <summary>
        /// Null unless the creator passes one; when set, every write to IsSelected runs it.
        /// </summary>
        private ICommand _checkOneCommand;
        private bool _showNumber;
        private bool _isExplicit;

        public AlbumListItem(XElement item, ICommand itemSelectCommand, ICommand checkOneCommand = null)
            : base(item, itemSelectCommand)
        {
            _checkOneCommand = checkOneCommand;
        }

        /// <summary>
        /// Starts false; the creator sets it after construction.
        /// </summary>
        public bool ShowNumber
        {
            get { return _showNumber; }
            set
            {
                _showNumber = value;
                OnPropertyChanged("ShowNumber");
            }
        }

        public bool IsExplicit
        {
            get { return _isExplicit; }
            set
            {
                _isExplicit = value;
                OnPropertyChanged("IsExplicit");
            }
        }

        /// <summary>
        /// Raises the change notification first and then runs the check command with a null
        /// parameter. This happens on every assignment, even when the value does not change.
        /// </summary>
        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                if (_checkOneCommand != null)
                {
                    _checkOneCommand.Execute(null);
                }
            }
        }
    }
}
