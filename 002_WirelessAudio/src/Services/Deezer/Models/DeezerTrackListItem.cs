/*
 * A Deezer track row (menuitem type 1).
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    /// <summary>
    /// Declares no members of its own, so Deezer track rows get a distinct type with
    /// TrackListItem's behaviour.
    /// </summary>
    public class DeezerTrackListItem : TrackListItem
    {
        /// <summary>
        /// Takes rightClickPlayCommand before checkOneCommand but forwards them swapped, in the
        /// order the base expects.
        /// </summary>
        public DeezerTrackListItem(XElement item, ICommand itemSelectCommand, ICommand rightClickPlayCommand, ICommand checkOneCommand)
            : base(item, itemSelectCommand, checkOneCommand, rightClickPlayCommand)
        {
        }
    }
}
