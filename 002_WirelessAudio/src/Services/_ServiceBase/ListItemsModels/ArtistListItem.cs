/*
 * An artist row (menuitem type 3): opens the artist's list when chosen.
 */
using System.Windows.Input;
using System.Xml.Linq;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class ArtistListItem : DefaultListItem
    {
        public ArtistListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
