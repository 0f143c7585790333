/*
 * The album a Murfie track list belongs to, shown above the tracks.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Murfie.Models
{
    public class MurfieAlbumTagListItem : DefaultListItem
    {
        public MurfieAlbumTagListItem(XElement item)
            : base(item, null)
        {
        }
    }
}
