/*
 * The "My albums" folder of Deezer's library menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class MyAlbumsListItem : AlbumListItem
    {
        public MyAlbumsListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
