/*
 * A Qobuz track row (menuitem type 1) of the Recommendation and Purchases menus.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Qobuz.Models
{
    public class QobuzTrackListItem : TrackListItem
    {
        public QobuzTrackListItem(XElement item, ICommand itemSelectCommand, ICommand checkOneCommand = null, ICommand rightClickPlayCommand = null)
            : base(item, itemSelectCommand, checkOneCommand, rightClickPlayCommand)
        {
        }
    }
}
