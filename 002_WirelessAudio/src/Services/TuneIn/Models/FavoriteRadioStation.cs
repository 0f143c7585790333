/*
 * Builds preset station models from an XML element: contentid, mediaid, thumbnail, title and
 * description children are read through XmlServiceHelper, and the given command becomes the item's
 * select action. The My subclass then tags the finished station with TuneInKind.My.
 */
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services.TuneIn.Models
{
    public class FavoriteRadioStation : BaseRadioStation
    {
        public FavoriteRadioStation(XElement element, ICommand command)
        {
            ItemSelectCommand = command;
            Id = XmlServiceHelper.GetIntValue(element, "contentid");
            MediaId = XmlServiceHelper.GetElementValue(element, "mediaid");
            Thumbnail = XmlServiceHelper.GetElementValue(element, "thumbnail");
            StationName = XmlServiceHelper.GetElementValue(element, "title");
            MusicGenre = XmlServiceHelper.GetElementValue(element, "description");
        }
    }

    public class MyFavoriteRadioStation : FavoriteRadioStation
    {
        public MyFavoriteRadioStation(XElement element, ICommand command) :
            base(element, command)
        {
            // Runs after the base constructor has filled the XML fields.
            this.Kind = TuneInKind.My;
        }
    }
}
