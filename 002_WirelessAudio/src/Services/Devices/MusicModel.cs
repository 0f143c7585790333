/*
 * Builds a fixed music or folder entry from one XML element of a device's list response. It copies
 * the element's attribute and child texts into readonly string fields, which the getters expose.
 * Two values are tidied for display: a blank genre becomes "<unknown>", and a time length that
 * parses is reformatted.
 */
using System;
using System.Xml.Linq;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.Devices
{
    /// <summary>
    /// might be one of them 
    /// container, music, librarymusic, playlists, playlist, recentlyaddedmusic_playlist, listener_playlist
    /// cdmusic
    /// </summary>
    public class MusicModel : BaseDeviceModel
    {
        private readonly string object_id = "";

        private readonly string type = "";

        private readonly string genre = "";

        private readonly string playindex = "";
        
        private readonly string name = "";

        private readonly string title = "";

        private readonly string artist = "";

        private readonly string album = "";

        private readonly string thumbnail = "";

        private readonly string timelength = "";

        public MusicModel(XElement xml_PCMusicList_music)
        {
            // A null element leaves every field as its empty-string initializer, including genre,
            // which then also skips the "<unknown>" fallback.
            if (xml_PCMusicList_music == null)
                return;

            // These reads take for granted that the attribute and each element exist; if one is
            // missing, .Value throws out of the constructor.
            object_id = xml_PCMusicList_music.Attribute("object_id").Value;
            type = xml_PCMusicList_music.Element("type").Value;
            playindex = xml_PCMusicList_music.Element("playindex").Value;
            name = xml_PCMusicList_music.Element("name").Value;
            title = xml_PCMusicList_music.Element("title").Value;
            artist = xml_PCMusicList_music.Element("artist").Value;
            album = xml_PCMusicList_music.Element("album").Value;
            thumbnail = xml_PCMusicList_music.Element("thumbnail").Value;

            // Genre is optional: if the element is missing, the exception is caught and ignored,
            // and the empty field then gets "<unknown>" from the next check.
            try
            {
                genre = xml_PCMusicList_music.Element("genre").Value;
            }
            catch (Exception) { }

            if (String.IsNullOrWhiteSpace(genre))
                genre = "<unknown>";

            // The explicit cast gives null instead of throwing when the element is absent.
            String time = (string)xml_PCMusicList_music.Element("timelength");
            DateTime parsedTime;
            // Hours appear only when nonzero, so "0:03:25" becomes "03:25" while "1:02:03" stays
            // "1:02:03". A missing or unparseable value gives "0".
            timelength = !String.IsNullOrEmpty(time) && DateTime.TryParse(time, out parsedTime) ? parsedTime.ToString(parsedTime.Hour > 0 ? "H:mm:ss" : "mm:ss") : "0";
        }

        #region Properties

        public String ObjectID
        {
            get
            {
                return object_id;
            }
        }

        public String Type
        {
            get
            {
                return type;
            }
        }

        public String Genre
        {
            get
            {
                return genre;
            }
        }

        public String PlayIndex
        {
            get
            {
                return playindex;
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public String Title
        {
            get
            {
                return title;
            }
        }

        public String Artist
        {
            get
            {
                return artist;
            }
        }

        public String Album
        {
            get
            {
                return album;
            }
        }

        public String Thumbnail
        {
            get
            {
                return thumbnail;
            }
        }


        public String Timelength
        {
            get
            {
                return timelength;
            }
        }

        #endregion
    }
}
