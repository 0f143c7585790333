/*
 * Shows Amazon track search results as a single-page menu and plays them. Each "menuitem" becomes
 * a song tagged with the current SearchContent for highlighting. Playback requests go straight to
 * the speaker's request queue as numeric ids. A single selection plays one track, and a checked
 * set plays as a list. The select-all state is recomputed from the items' checked flags.
 */
#region using

using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Amazon.Models;

#endregion

namespace WirelessAudio.Services.Amazon.ViewModels.Menu
{
    public class AmazonSongsMenuItem : AmazonBaseMenuItem
    {
        public AmazonSongsMenuItem(ISpeakerCommunicator communicator, string displayName)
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

        protected override void FillPrimaryPage(XElement e)
        {
            // Unlike the browse menus, the song list is the primary page, so it is marked ready to
            // play here.
            IsReadyToPlay = true;
            
            var elements = e.Descendants(XName.Get("menuitem")).Select(obj => obj);
            
            foreach (var element in elements)
            {
                var image = element.GetElementValue("thumbnail");
                var tittle = element.GetElementValue("title");
                var artist = element.GetElementValue("artist");
                var mediaId = element.GetElementValue("mediaid");
                
                var contentId = element.GetElementValue("contentid");

                if (!string.IsNullOrEmpty(contentId))
                {
                    BitmapImage thumbnail = null;
                    if (!string.IsNullOrEmpty(image))
                    {
                        thumbnail = new BitmapImage(new Uri(image));
                    }

                    _primaryItems.Add(new SongItem
                    {
                        Thumbnail = thumbnail,
                        Song = tittle,
                        Artist = artist,
                        MediaId = mediaId,
                        Id = contentId,
                        ItemSelectCommand = PlayCommand,
                        Highlight = SearchContent
                    });
                }
            }

            base.FillPrimaryPage(e);
        }

        protected override void SetPrimaryPageConfiguration()
        {
            BackPanelVisibility = System.Windows.Visibility.Collapsed;

            base.SetPrimaryPageConfiguration();
        }

		protected override void PlayCommandExecute(object parameter)
		{            
            // The selected item's Id must be a numeric string, for example "42" becomes
            // SetPlaySelect(42). A non-numeric Id makes Convert.ToInt32 throw.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlaySelect(Convert.ToInt32(_primaryCurrentItem.Id)), ActionPriority.Normal, false);
		}

        protected override void PlayListCommandExecute(object parameter)
        {
            // Ids are sent in list order, for example checked items with ids "3" and "7" send
            // SetPlaySelect with [3, 7].
            var checkedPrimaryItems = _primaryItems.Where(obj => obj.IsChecked).ToList();
            _communicator.RequestsQueueManager.EnqueueRequest(
                RequestsFactoryAmazon.SetPlaySelect(checkedPrimaryItems.Select(e => Convert.ToInt32(e.Id)).ToArray()),
                    ActionPriority.Normal, false);
        }

        protected override void PlayListCommandCanExecute(object parameter)
        {
            // The backing field is set directly and the change is raised by name, so the
            // select-all box follows the items. An empty list counts as all checked.
            _selectAllItem = _primaryItems.All(obj => obj.IsChecked);
            OnPropertyChanged("SelectAllItem");
        }
        
        protected override void SelectAllItemCommandExecute(object parameter)
        {
            // The parameter must be a boxed bool; null or another type makes the cast throw.
            foreach (var item in _primaryItems)
                item.IsChecked = (bool)parameter;
        }

        protected override void SearchContentCommandExecute(object parameter)
        {
            // The caller's parameter is replaced, so the base search always runs with "track".
            base.SearchContentCommandExecute("track");
        }

        #endregion
    }
}
