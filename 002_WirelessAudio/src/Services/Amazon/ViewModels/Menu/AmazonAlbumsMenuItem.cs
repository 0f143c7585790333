/*
 * Shows an album browser for the Amazon service. The primary page lists albums grouped by a lead
 * character of each title, and picking one loads that album's songs into the secondary page. Each
 * fill method turns the "menuitem" elements of a reply into model items, then calls the base fill,
 * which selects the first entry and records the loaded count. The base class sends the requests
 * and routes each reply here according to the current page type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Amazon.Models;
using WirelessAudio.Services.Amazon.Types;
using WirelessAudio.Services.Amazon.Views.Menu;

namespace WirelessAudio.Services.Amazon.ViewModels.Menu
{
	public class AmazonAlbumsMenuItem : AmazonBaseMenuItem
	{
		public AmazonAlbumsMenuItem(ISpeakerCommunicator communicator, string displayName) : base(communicator, displayName)
		{
			// Each menu builds its own item view and binds it to itself, so the view's bindings
			// resolve against this instance.
			AmazonItemControl = new AmazonMenuItemView();
			AmazonItemControl.DataContext = this;
		}
		public new void Dispose()
		{
			base.Dispose();
		}

		protected override void FillPrimaryPage(XElement e)
		{
			IsGroup = true;
			var items = e.Descendants("menuitem").Select(obj => obj);
			foreach (var item in items)
			{
				string title = XmlServiceHelper.GetElementValue(item, "title");
				string artist = XmlServiceHelper.GetElementValue(item, "artist");
				string songsCount = XmlServiceHelper.GetElementValue(item, "totallistcount");
				string contentID = XmlServiceHelper.GetElementValue(item, "contentid");

				// Elements without a contentid are dropped, so the list can hold fewer entries
				// than the reply has menuitems.
				if (!string.IsNullOrEmpty(contentID))
				{
					// GroupName is rewritten for every item, so after the loop it holds the group
					// of the last album added; each item keeps its own copy in Category.
					GroupName = title.Length > 0 ? ServiceHelper.GetLeadCharFromWord(title) : string.Empty;
					// Selecting an album opens its song page. The internal command opens the same
					// page and starts playback once the songs arrive.
					_primaryItems.Add(new AlbumItem { Album = title, Artist = artist, SongsCount = songsCount, Id = contentID, Category = GroupName, ItemSelectCommand = GetSecondaryPageCommand, InternalItemSelectCommand = PlayAllInternalCommand });
				}
			}
			base.FillPrimaryPage(e);
		}

		protected override void FillSecondaryPage(XElement e)
		{
			IsReadyToPlay = true;
			// Later pages append to the list, so comparing against this count shows whether this
			// reply added any songs.
			int countBefore = _secondaryItems.Count;
			var items = e.Descendants("menuitem").Select(obj => obj);
			foreach (var item in items)
			{
				string image = XmlServiceHelper.GetElementValue(item, "thumbnail");
				string song = XmlServiceHelper.GetElementValue(item, "title");
				string album = XmlServiceHelper.GetElementValue(item, "album");
				string artist = XmlServiceHelper.GetElementValue(item, "artist");
				string mediaId = XmlServiceHelper.GetElementValue(item, "mediaid");
				string contentID = XmlServiceHelper.GetElementValue(item, "contentid");

				if (!string.IsNullOrEmpty(contentID))
				{
					BitmapImage thumbnail = null;
					if (!string.IsNullOrEmpty(image))
					{
						// System.Uri throws on a string that is not an absolute URI, and that
						// stops filling the rest of this page.
						thumbnail = new BitmapImage(new System.Uri(image));
					}
					_secondaryItems.Add(new SongItem { Thumbnail = thumbnail, Song = song, Artist = artist, MediaId = mediaId, Id = contentID, ItemSelectCommand = PlayCommand });
				}
			}
			// The base fill must run first because it makes the first song current, and that is
			// the song PlayCommandExecute plays.
			base.FillSecondaryPage(e);
			if (IsPlayAll)
			{
				if (_secondaryItems.Count > countBefore) PlayCommandExecute(null);
				// The flag is cleared even when nothing was added, so a later page never starts
				// playback.
				IsPlayAll = false;
			}
		}

		protected override void SetPrimaryPageConfiguration()
		{
			PlayPanelVisibility = Visibility.Collapsed;
			BackPanelVisibility = Visibility.Collapsed;
			base.SetPrimaryPageConfiguration();
		}
		protected override void SetSecondaryPageConfiguration()
		{
			// Expects the selected primary item to be an AlbumItem; its album title becomes the
			// page heading.
			Category = (_primaryCurrentItem as AlbumItem).Album;
			PlayPanelVisibility = Visibility.Visible;
			BackPanelVisibility = Visibility.Visible;
			base.SetSecondaryPageConfiguration();
		}

		protected override void SearchContentCommandExecute(object parameter)
		{
			// The parameter is ignored; a search from this menu always uses the album category.
			base.SearchContentCommandExecute("album");
		}
	}
}
