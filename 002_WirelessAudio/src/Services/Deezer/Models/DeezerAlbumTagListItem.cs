/*
 * The album a Deezer track list belongs to, shown above the tracks.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class DeezerAlbumTagListItem : DefaultListItem
    {
        public DeezerAlbumTagListItem(XElement item)
            : base(item, null)
        {
        }
    }
}
