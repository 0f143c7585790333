/*
 * A playlist row (menuitem type 7) of Deezer's What's Hot menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class DeezerWhatsHotPlaylistsListItem : DefaultListItem
    {
        public DeezerWhatsHotPlaylistsListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
