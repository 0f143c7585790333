/*
 * The "Favourite artists" folder of Deezer's library menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    /// <summary>
    /// Derives from ArtistListItem, so this folder row is built and shown as an artist row.
    /// </summary>
    public class FavouriteArtistsListItem : ArtistListItem
    {
        /// <summary>
        /// Forwards both arguments unchanged.
        /// </summary>
        public FavouriteArtistsListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
