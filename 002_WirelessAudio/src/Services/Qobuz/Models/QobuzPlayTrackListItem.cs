/*
 * A track row (menuitem type 1) of a Qobuz playlist.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Qobuz.Models
{
    /// <summary>
    /// Overrides nothing; QobuzPlaylistMenuItem.addItem creates it for type 1 rows, so only its
    /// type sets it apart from a plain TrackListItem.
    /// </summary>
    public class QobuzPlayTrackListItem : TrackListItem
    {
        /// <summary>
        /// checkOneCommand and rightClickPlayCommand default to null; QobuzPlaylistMenuItem passes
        /// null for the first and its RightClickPlayCommand for the second.
        /// </summary>
        public QobuzPlayTrackListItem(XElement item, ICommand itemSelectCommand, ICommand checkOneCommand = null, ICommand rightClickPlayCommand = null)
            : base(item, itemSelectCommand, checkOneCommand, rightClickPlayCommand)
        {
        }
    }
}
