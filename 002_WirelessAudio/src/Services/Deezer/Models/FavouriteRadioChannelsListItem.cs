/*
 * The "Favourite Radio channels" folder of Deezer's library menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class FavouriteRadioChannelsListItem : DefaultListItem
    {
        public FavouriteRadioChannelsListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
