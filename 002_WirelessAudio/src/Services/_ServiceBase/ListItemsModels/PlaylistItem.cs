/*
 * Builds a playlist row from a playlist element, adding its thumbnail and CreatedBy text to the
 * base item. Every change of selection runs an optional callback command, so a parent can react to
 * each checkbox click.
 */
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class PlaylistItem : DefaultListItem
    {
        ICommand _checkOneCommand;
        string _thumbnail;
        ICommand _playRadioCommand;
        string _createdBy = string.Empty;

        public PlaylistItem(XElement item, ICommand itemSelectCommand, ICommand CheckOneCommand = null, bool hasCheckBox = false)
            :
            base(item, itemSelectCommand)
        {
            _checkOneCommand = CheckOneCommand;
            _hasCheckBox = hasCheckBox;
            _playRadioCommand = PlayRadioCommand;
            _thumbnail = XmlServiceHelper.GetElementValue(item, "thumbnail");
            _createdBy = XmlServiceHelper.GetElementValue(item, "CreatedBy");
        }

        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
        }

        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
               _createdBy = value;
               OnPropertyChanged("CreatedBy");
            }
        }

        public ICommand PlayRadioCommand
        {
            get
            { 
                return _playRadioCommand;
            }
        }

        /// <summary>
        /// The setter does not compare old and new values, so setting the same value still notifies
        /// and runs the callback.
        /// </summary>
        override public bool IsSelected 
        {
            get { return _isSelected; }

            set {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    if (_checkOneCommand != null){
                        // Runs after the notification, so the command sees the new selection when
                        // it reads the item's state. It is passed null, so it must find the
                        // changed item by itself.
                        _checkOneCommand.Execute(null);
                    }
            }
        }

        /// <summary>
        /// Unlike IsSelected, this only stores the value and notifies, with no callback.
        /// </summary>
        override public bool HasCheckBox
        {
            get { return _hasCheckBox; }

            set
            {
                _hasCheckBox = value;
                OnPropertyChanged("HasCheckBox");
            }
        }
    }
}
