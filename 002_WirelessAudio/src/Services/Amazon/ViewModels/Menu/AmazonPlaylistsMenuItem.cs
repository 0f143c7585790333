/*
 * Builds an Amazon playlist browser as a two-page menu. The primary page lists playlists by name,
 * and choosing one loads its songs onto the secondary page. Unlike the genre menu, each page is
 * replaced rather than extended. A response with at least one "menuitem" clears the old entries
 * first. A response with none leaves the previous list as it was. The songs carry no category and
 * never trigger automatic playback.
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
    public class AmazonPlaylistsMenuItem : AmazonBaseMenuItem
    {
        public AmazonPlaylistsMenuItem(ISpeakerCommunicator communicator, string displayName)
            : base(communicator, displayName)
        {
            AmazonItemControl = new Views.Menu.AmazonMenuItemView();
            AmazonItemControl.DataContext = this;
        }

        #region Methods

        public void Dispose()
        {
           base.Dispose();
        }

        /// <summary>
        /// Empties the given list, primary or secondary, before it is refilled with a new
        /// response's entries.
        /// </summary>
        private void correctList(System.Collections.IList list)
        {
            if (list.Count > 0)
                list.Clear();
        }
        
        protected override void FillPrimaryPage(XElement e)
        {
            IEnumerable<XElement> elements = e.Descendants(XName.Get("menuitem")).Select(obj => obj);

            // When nothing matches, the list is not cleared, so an empty response keeps the
            // playlists already shown.
            if (elements.Count() > 0)
            {
                correctList(_primaryItems);

                foreach (var element in elements)
                {
                    var name = element.GetElementValue("title");
                    var contentId = element.GetElementValue("contentid");

                    // Only entries with a non-empty contentid become playlists. A response made
                    // only of such entries still clears the old list.
                    if (!string.IsNullOrEmpty(contentId))
                    {
                        _primaryItems.Add(new PlaylistItem
                        {
                            Name = name,
                            Id = contentId,
                            ItemSelectCommand = GetSecondaryPageCommand
                        });
                    }
                }
            }

            base.FillPrimaryPage(e);
        }

        protected override void FillSecondaryPage(XElement e)
        {
            // The page is marked ready to play before parsing, even if the response yields no
            // songs.
            IsReadyToPlay = true;

            var elements = e.Descendants(XName.Get("menuitem")).Select(obj => obj);

            if (elements.Count() > 0)
            {
                // The songs of a previously opened playlist are dropped only when the new response
                // contains menu items.
                correctList(_secondaryItems);

                foreach (var element in elements)
                {
                    var image = element.GetElementValue("thumbnail");
                    var tittle = element.GetElementValue("title");
                    var artist = element.GetElementValue("artist");
                    var mediaId = element.GetElementValue("mediaid");

                    var contentId = element.GetElementValue("contentid");

                    if (!string.IsNullOrEmpty(contentId))
                    {
                        System.Windows.Media.Imaging.BitmapImage thumbnail = null;
                        if (!string.IsNullOrEmpty(image))
                        {
                            // The thumbnail stays null when the element has no thumbnail value.
                            thumbnail = new BitmapImage(new Uri(image));
                        }

                        _secondaryItems.Add(new SongItem
                        {
                            Thumbnail = thumbnail,
                            Song = tittle,
                            Artist = artist,
                            MediaId = mediaId,
                            Id = contentId,
                            ItemSelectCommand = PlayCommand
                        });
                    }
                }
            }

            base.FillSecondaryPage(e);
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
            // Every item that FillPrimaryPage adds is a PlaylistItem, so the cast relies on the
            // selection coming from that list. The playlist's name becomes the secondary page's
            // category.
            Category = (_primaryCurrentItem as PlaylistItem).Name;

            PlaySearchPanelVisibility = System.Windows.Visibility.Visible;
            BackPanelVisibility = System.Windows.Visibility.Visible;

            base.SetSecondaryPageConfiguration();
        }

        #endregion
    }
}
