/*
 * JukeAlbumTagListItem is an ArtistListItem that also reads the artist, thumbnail and title from
 * the item XML. It exposes the artist as a read-only Artist and adds a ShowNumber flag that raises
 * change notification on every set.
 */
#region using

using System;
using System.Xml.Linq;
using System.Windows.Input;
using WirelessAudio.Services.JUKE.ViewModels;
using WirelessAudio.Resources;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._Helpers;

#endregion

namespace WirelessAudio.Services.JUKE.Models
{
    public class JukeAlbumTagListItem : ArtistListItem
    {
        private string _thumbnail;
        private bool _showNumber;

        private string _artist = string.Empty;
        #region Constructor

        public JukeAlbumTagListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            // An exception while reading is caught and discarded, leaving fields unread. _artist
            // then stays empty and _thumbnail stays null. The title element overwrites the
            // inherited _title.
            try
            {
                _artist = XmlServiceHelper.GetElementValue(item, "artist");
                _thumbnail = XmlServiceHelper.GetElementValue(item, "thumbnail");
                _title = XmlServiceHelper.GetElementValue(item, "title");
            }
            catch (Exception ex)
            {
                string r = ex.Message;
            }
        }
        #endregion
        public string Artist
        {
            get
            {
                return _artist;
            }
        }
        /// <summary>Gets or sets a value indicating whether [show number].</summary>
        public bool ShowNumber
        {
            get
            {
                return _showNumber;
            }
            set
            {
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                _showNumber = value;
                OnPropertyChanged("ShowNumber");
            }
        }
    }
}
