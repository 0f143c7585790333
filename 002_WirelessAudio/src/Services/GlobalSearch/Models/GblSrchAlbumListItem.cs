/*
 * An album found by the global search at a service; browsing it asks the service by its media id.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class GblSrchAlbumListItem : AlbumListItem
    {
        private string _mediaid = string.Empty;

        public GblSrchAlbumListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            _mediaid = XmlServiceHelper.GetElementValue(item, "mediaid");
        }

        public override string Mediaid
        {
            get { return _mediaid; }
        }
    }
}
