/*
 * Presents a Qobuz album entry as a list item and builds two display lines from its XML fields.
 * The constructor reads every field once, and the getters only return the stored strings.
 */
using System;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Qobuz.Models
{
    public class QobuzAlbumTagListItem : ArtistListItem
    {
        /// <summary>
        /// Starts empty so Artist shows nothing if parsing fails before it is assigned.
        /// </summary>
        private string _artist = string.Empty;

        private string _thumbnail;

        private string _trackInfo;

        private bool _showNumber;

        /// <summary>
        /// Reads artist, genre, thumbnail, title, media and track counts, and release date from the
        /// XML element.
        /// </summary>
        public QobuzAlbumTagListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            try
            {
                string artist = XmlServiceHelper.GetElementValue(item, "artist");
                string genre = XmlServiceHelper.GetElementValue(item, "genre");
                _thumbnail = XmlServiceHelper.GetElementValue(item, "thumbnail");
                _title = XmlServiceHelper.GetElementValue(item, "title");
                int mediaCount = XmlServiceHelper.GetIntValue(item, "media_count");
                int totallistcount = XmlServiceHelper.GetIntValue(item, "totallistcount");

                // For example, media_count 2 and totallistcount 25 give "2 Disc 25 Tracks".
                _trackInfo = mediaCount + " Disc " + totallistcount + " Tracks";
                _artist = artist + " - " + genre;

                // reldate is read as whole seconds since 1 January 1970. Anything that does not
                // parse as a long leaves Artist without a date.
                string dt = XmlServiceHelper.GetElementValue(item, "reldate");
                long relSeconds;
                if (long.TryParse(dt, out relSeconds))
                {
                    double jsTimeStamp = relSeconds;
                    // The DateTime has unspecified kind, so ToLocalTime treats it as UTC before
                    // shifting it to local time.
                    var orignDate = new DateTime(1970, 1, 1);
                    jsTimeStamp = jsTimeStamp * 1000;
                    orignDate += TimeSpan.FromMilliseconds(jsTimeStamp);
                    // Day and month are not zero-padded. For example, reldate 86400 gives 2/1/1970
                    // before the local shift.
                    string relDate = string.Concat(Convert.ToString(orignDate.ToLocalTime().Day), @"/", Convert.ToString(orignDate.ToLocalTime().Month), @"/", Convert.ToString(orignDate.ToLocalTime().Year));
                    _artist = relDate + " - " + artist + " - " + genre;
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded. Fields assigned before the failure keep their
                // values, and the rest stay at their defaults.
                string msg = ex.Message;
            }
        }

        public string TrackInfo
        {
            get
            {
                return _trackInfo;
            }
        }

        public string Artist
        {
            get
            {
                return _artist;
            }
        }

        /// <summary>
        /// Set by the owner after construction; setting it raises a change notification for the
        /// view.
        /// </summary>
        public bool ShowNumber
        {
            get
            {
                return _showNumber;
            }
            set
            {
                _showNumber = value;
                OnPropertyChanged("ShowNumber");
            }
        }
            
       
    }
}
