/*
 * List item for an iHeartRadio folder built from one XML element. The constructor copies the
 * title, content id, thumbnail and media id through XmlServiceHelper, keeps the selection command,
 * and passes the element to getCategory.
 */
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using System.Windows.Input;

namespace WirelessAudio.Services.iHeartRadio.Models
{
    public class FolderIheartRadio : DefaultListItem
    {
        string _thumbnail;
        /// <summary>
        /// Starts empty; the constructor overwrites it from the mediaid element.
        /// </summary>
        string _midiaID=string.Empty;

        public FolderIheartRadio(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            _title = XmlServiceHelper.GetElementValue(item, "title");
            _contentID = XmlServiceHelper.GetIntValue(item, "contentid");
            _thumbnail = XmlServiceHelper.GetElementValue(item, "thumbnail");
            _midiaID = XmlServiceHelper.GetElementValue(item, "mediaid");
            _itemSelectCommand = itemSelectCommand;

            getCategory(item);
        }

        public string Thumbnail { get { return _thumbnail; } }
        public string MediaID { get { return _midiaID; } }
        /// <summary>
        /// Not filled from the XML; stays null until a caller assigns it.
        /// </summary>
        public string StationName { get; set; }


        public override bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises IsSelected on every assignment, even when the value is unchanged, so the
                // bound check state follows.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

    }
}
