/*
 * A preset station read from XML that is tagged TuneInKind.Speaker. It also keeps the raw
 * contentid text, exposed read-only through Contentid, beside the integer Id that the base
 * constructor reads from the same element.
 */
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services.TuneIn.Models
{
    public class SpeakerFavoriteRadioStation : FavoriteRadioStation
    {
        private string _contentid = string.Empty;

        public SpeakerFavoriteRadioStation(XElement element, ICommand command)
            : base(element, command)
        {
            this.Kind = TuneInKind.Speaker;
            _contentid = XmlServiceHelper.GetElementValue(element, "contentid");
        }

        public string Contentid
        {
            get { return _contentid; }
        }
    }
}
