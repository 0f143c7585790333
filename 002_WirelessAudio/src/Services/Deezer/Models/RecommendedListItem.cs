/*
 * Builds a list item from an XML element. It reads the title, content id and category, and keeps
 * the select command.
 */
using System.Windows.Input;
using System.Xml.Linq;

using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;


namespace WirelessAudio.Services.Deezer.Models
{
    public class RecommendedListItem : DefaultListItem
    {

        public RecommendedListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            // Title and content id are read from the child elements named "title" and "contentid".
            _title = XmlServiceHelper.GetElementValue(item, "title");
            _contentID = XmlServiceHelper.GetIntValue(item, "contentid");
            _itemSelectCommand = itemSelectCommand;
            getCategory(item);
        }

     
    }
}
