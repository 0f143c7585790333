/*
 * A playlist of the user at a service (an item of a GetMyPlaylists reply: title and contentid),
 * or a new one whose name the user types.
 */
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Models
{
    public class _7DigitalPlaylist : BasePlaylist
    {
        public _7DigitalPlaylist()
        {
        }

        public _7DigitalPlaylist(XElement item)
        {
            PlaylistName = XmlServiceHelper.GetElementValue(item, "title");
            ContentId = XmlServiceHelper.GetElementValue(item, "contentid");
        }

        public string ContentId { get; set; }
    }
}
