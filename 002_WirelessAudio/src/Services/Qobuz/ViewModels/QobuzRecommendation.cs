/*
 * The "Recommendation" menu of Qobuz.
 */
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Qobuz.Models;

namespace WirelessAudio.Services.Qobuz.ViewModels
{
    public class QobuzRecommendation : PlaylistMenuItem
    {
        public QobuzRecommendation(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        /// <summary>
        /// Track rows (type 1) become QobuzTrackListItem; the other types are built as in any menu.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            if (itemType == 1)
            {
                _listItems.Add(new QobuzTrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
                return;
            }
            base.addItem(item, itemType);
        }
    }
}
