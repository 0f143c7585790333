/*
 * A track row (menuitem type 1) of the Qobuz favourites.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Qobuz.Models
{
    /// <summary>
    /// Overrides nothing; QobuzFavorites.addItem creates it for type 1 rows, so only its type sets
    /// it apart from a plain TrackListItem.
    /// </summary>
    public class QobuzFavTrackListItem : TrackListItem
    {
        /// <summary>
        /// checkOneCommand and rightClickPlayCommand default to null; QobuzFavorites passes null
        /// for the first and its RightClickPlayCommand for the second.
        /// </summary>
        public QobuzFavTrackListItem(XElement item, ICommand itemSelectCommand, ICommand checkOneCommand = null, ICommand rightClickPlayCommand = null)
            : base(item, itemSelectCommand, checkOneCommand, rightClickPlayCommand)
        {
        }
    }
}
