/*
 * Radio list entry that adds a description from the item's XML and optionally carries a play
 * command and a check command supplied by its creator.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class RadioListItem : ArtistListItem
    {
        public RadioListItem(XElement item, ICommand itemSelectCommand, ICommand PlayRadioCommand = null, ICommand CheckOneCommand = null) : base(item, itemSelectCommand)
        {
            _checkOneCommand = CheckOneCommand;
            _playRadioCommand = PlayRadioCommand;
            _description = XmlServiceHelper.GetElementValue(item, "description");
        }
        #region
        private ICommand _checkOneCommand;
        private string _description;
        private ICommand _playRadioCommand;


        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// The check command runs with a null parameter after PropertyChanged is raised, on every
        /// set, including one that repeats the same value; without a check command only the flag
        /// changes.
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

        public ICommand PlayRadioCommand
        {
            get { return _playRadioCommand; }
        }

        #endregion
    }
}
