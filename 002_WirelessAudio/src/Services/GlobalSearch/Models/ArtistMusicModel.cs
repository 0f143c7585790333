/*
 * An artist found by the global search on another media server: the music element of the
 * server's reply, kept to build the artist's song row when the user opens it.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class ArtistMusicModel : BaseListItem
    {
        private readonly XElement _xml;
        private readonly string _parentId;
        private ICommand _newPlayCommand;

        public ArtistMusicModel(XElement xml, string parentId, ServiceBaseViewModel serviceBaseViewModel)
        {
            _xml = xml;
            _parentId = parentId;
            _title = XmlServiceHelper.GetElementValue(xml, "artist");
        }

        public XElement _xml_MusicModelObj
        {
            get { return _xml; }
        }

        public string ParentID
        {
            get { return _parentId; }
        }

        public ICommand NewPlayCommand
        {
            get { return _newPlayCommand; }
            set
            {
                _newPlayCommand = value;
                OnPropertyChanged("NewPlayCommand");
            }
        }
    }
}
