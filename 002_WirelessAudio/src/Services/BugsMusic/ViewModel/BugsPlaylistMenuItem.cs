/*
 * A menu of Bugs whose lists hold Bugs tracks.
 */
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.BugsMusic.Model;

namespace WirelessAudio.Services.BugsMusic.ViewModel
{
    public class BugsPlaylistMenuItem : PlaylistMenuItem
    {
        public BugsPlaylistMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        /// <summary>
        /// Track rows (type 1) become BugsTrackListItem; the other types are built as in any menu.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            if (itemType == 1)
            {
                _listItems.Add(new BugsTrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
                return;
            }
            base.addItem(item, itemType);
        }
    }
}
