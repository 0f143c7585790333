/*
 * The music-playlist menu of MelOn; its lists hold MelOn tracks.
 */
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.MelOn.Model;

namespace WirelessAudio.Services.MelOn.ViewModel
{
    public class MelOnMusicPlaylistMenuItem : PlaylistMenuItem
    {
        public MelOnMusicPlaylistMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        /// <summary>
        /// Track rows (type 1) become MelOnTrackListItem; the other types are built as in any menu.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            if (itemType == 1)
            {
                _listItems.Add(new MelOnTrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
                return;
            }
            base.addItem(item, itemType);
        }
    }
}
