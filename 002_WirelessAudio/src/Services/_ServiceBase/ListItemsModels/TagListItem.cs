/*
 * A tag row that adds nothing to the base item's XML parsing and select command.
 */
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class TagListItem : DefaultListItem
    {
        public TagListItem(XElement item, ICommand itemSelectCommand)
            :
            base(item, itemSelectCommand)
        {

        }
    }
}
