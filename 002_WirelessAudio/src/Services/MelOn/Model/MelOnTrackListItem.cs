/*
 * A MelOn track row (menuitem type 1).
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.MelOn.Model
{
    /// <summary>
    /// Declares no members of its own; this gives MelOn track rows a type separate from other
    /// services' tracks.
    /// </summary>
    public class MelOnTrackListItem : TrackListItem
    {
        /// <summary>
        /// Forwards all four arguments in the same order; the check and right-click commands
        /// default to null.
        /// </summary>
        public MelOnTrackListItem(XElement item, ICommand itemSelectCommand, ICommand checkOneCommand = null, ICommand rightClickPlayCommand = null)
            : base(item, itemSelectCommand, checkOneCommand, rightClickPlayCommand)
        {
        }
    }
}
