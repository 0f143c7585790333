/*
 * Builds an Amazon genre browser as a two-page menu. The primary page turns each "menuitem" in a
 * response into a genre entry. Choosing a genre opens a secondary page of songs grouped under an
 * album name. The inherited _primaryItems and _secondaryItems collections carry the entries
 * between the two pages. When the base sets IsPlayAll before a genre's songs arrive, the secondary
 * fill starts playback once, and only if that response added songs.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Amazon.Models;

#endregion

namespace WirelessAudio.Services.Amazon.ViewModels.Menu
{
    public class AmazonGenresMenuItem : AmazonBaseMenuItem
    {
        public AmazonGenresMenuItem(ISpeakerCommunicator communicator, string displayName)
            : base(communicator, displayName)
        {
            // The view binds to this instance, so its bindings resolve against the properties and
            // commands set up here and in the base class.
            AmazonItemControl = new Views.Menu.AmazonMenuItemView();
            AmazonItemControl.DataContext = this;
        }

        #region Methods

        public void Dispose()
        {
           base.Dispose();
        }

        protected override void FillPrimaryPage(XElement e)
        {
            // Descendants matches "menuitem" at any depth under the response root, so nested items
            // are also picked up.
            IEnumerable<XElement> elements = e.Descendants(XName.Get("menuitem")).Select(obj => obj);

            foreach (var element in elements)
            {
                var name = element.GetElementValue("title");
                var contentId = element.GetElementValue("contentid");

                // An entry with a null or empty contentid produces no genre; its title is ignored.
                if (!string.IsNullOrEmpty(contentId))
                {
                    // The genre carries two commands. One opens the genre's song page, and the
                    // other is wired to the base's play-all command.
                    _primaryItems.Add(new GenreItem
                    {
                        Genre = name,
                        Id = contentId,
                        ItemSelectCommand = GetSecondaryPageCommand,
                        InternalItemSelectCommand = PlayAllInternalCommand
                    });
                }
            }

            // The base call runs only after all new items are in _primaryItems.
            base.FillPrimaryPage(e);
        }

        protected override void FillSecondaryPage(XElement e)
        {
            IsGroup = true;
            IsReadyToPlay = true;
            // The count is taken before parsing, so the play-all check below can tell whether this
            // response added songs. For example, 10 songs before and 15 after means 15 > 10, so
            // playback starts.
            int countBefore = _secondaryItems.Count;
            
            var elements = e.Descendants(XName.Get("menuitem")).Select(obj => obj);
            
            foreach (var element in elements)
            {
                var image = element.GetElementValue("thumbnail");
                var song = element.GetElementValue("title");
                var album = element.GetElementValue("album");
                var artist = element.GetElementValue("artist");
                var mediaId = element.GetElementValue("mediaid");
                
                var contentId = element.GetElementValue("contentid");

                if (!string.IsNullOrEmpty(contentId))
                {
                    // GroupName is overwritten by each accepted element, but Category is copied
                    // from it straight away. Each song therefore keeps its own element's album,
                    // and GroupName ends up holding the last one.
                    GroupName = album.Length > 0 ? album : string.Empty;

                    BitmapImage thumbnail = null;
                    if (!string.IsNullOrEmpty(image))
                    {
                        thumbnail = new BitmapImage(new Uri(image));
                    }

                    _secondaryItems.Add(new SongItem
                    {
                        Thumbnail = thumbnail,
                        Song = song,
                        Artist = artist,
                        MediaId = mediaId,
                        Id = contentId,
                        Category = GroupName,
                        ItemSelectCommand = PlayCommand
                    });
                }
            }

            base.FillSecondaryPage(e);

            // IsPlayAll is cleared whether or not songs were added, so a later page fill does not
            // start playback again.
            if (IsPlayAll)
            {
                if (_secondaryItems.Count > countBefore)
                    PlayCommandExecute(null);
                IsPlayAll = false;
            }
        }

        protected override void SetPrimaryPageConfiguration()
        {
            PlaySearchPanelVisibility = System.Windows.Visibility.Collapsed;
            SearchPanelVisibility = System.Windows.Visibility.Collapsed;
            BackPanelVisibility = System.Windows.Visibility.Collapsed;

            base.SetPrimaryPageConfiguration();
        }

        protected override void SetSecondaryPageConfiguration()
        {
            // Every item that FillPrimaryPage adds is a GenreItem, so the cast relies on the
            // selected primary item coming from that list.
            Category = (_primaryCurrentItem as GenreItem).Genre;

            PlaySearchPanelVisibility = System.Windows.Visibility.Visible;
            BackPanelVisibility = System.Windows.Visibility.Visible;

            base.SetSecondaryPageConfiguration();
        }

        #endregion
    }
}
