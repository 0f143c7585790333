/*
 * Search menu item for the Deezer service that wraps each search result in a list item matching
 * its type and sets flags from the resulting list. addItem tags tracks, artists and albums with a
 * category and gives every item the current search string as Highlight. After the base processing,
 * ProcessListResponce reads _listItems to set IsPlayList, HasTracks and UseGroups.
 */
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Deezer.ViewModels
{
   public class DeezerSearchMenuItem : SearchMenuItem
   {
      #region DeezerSearchMenuItem Implementation
      public DeezerSearchMenuItem(IServiceBase service, int id, string name) : base(service, id, name){}

      public override void ProcessListResponce(XElement root)
      {
         base.ProcessListResponce(root);
         if (_listItems.Count > 0)
         {
            // IsPlayList depends only on whether the first item is a track; HasTracks is true when
            // the list does not start with a track but holds one further on.
            IsPlayList = _listItems.First() is TrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is TrackListItem);
         }
         // Decides wether we should use a grouping or not
         if (_listItems.Count > 1)
         {
            // Grouping is chosen from the second item's Category; a list with zero or one item
            // leaves UseGroups as it was.
            UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
         }
      }

      protected override void addItem(XElement item, int itemType)
      {
         DefaultListItem defaultListItem;
         switch (itemType)
         {
            case (int)Service.ListItemTypes.Track:
            {
               defaultListItem = new TrackListItem(item, SetPlaySelectCommand)
               {
                  Category = "Tracks"
               };
            }
            break;

            case (int)Service.ListItemTypes.Artist:
            {
               defaultListItem = new ArtistListItem(item, GetSelectRadioListCommand)
               {
                  Category = "Artists"
               };
            }
            break;

            case (int)Service.ListItemTypes.Album:
            {
               defaultListItem = new AlbumListItem(item, GetSelectRadioListCommand)
               {
                  Category = "Albums"
               };
            }
            break;

            default:
            {
               defaultListItem = new DefaultListItem(item, GetSelectRadioListCommand);
            }
            break;
         }
         defaultListItem.Highlight = _searchString;
         _listItems.Add(defaultListItem);
      }

      // Called when the service menu item gets focus
      public override void Activate()
      {
         // Both flags are cleared before base activation, so they only reflect a list processed
         // after this point.
         IsPlayList = false;
         HasTracks = false;
         base.Activate();
      }
      #endregion  
   }
}
