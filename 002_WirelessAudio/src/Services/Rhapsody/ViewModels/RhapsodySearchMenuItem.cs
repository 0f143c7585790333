/*
 * Search result menu item that keeps the query shown to the user and builds typed result rows.
 * Tracks, artists and albums each get a fixed category name so results can be grouped. Every row
 * highlights the query text.
 */
namespace WirelessAudio.Services.Rhapsody.ViewModels
{
  using System.Xml.Linq;
  using WirelessAudio.Services._Helpers;
  using WirelessAudio.Services._ServiceBase;
  using WirelessAudio.Services._ServiceBase.ListItemsModels;
  using WirelessAudio.Services._ServiceBase.MenuItems;

  public class RhapsodySearchMenuItem : SearchMenuItem
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RhapsodySearchMenuItem" /> class.
    /// </summary>
    /// <param name="service">The service.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="name">The name.</param>
    public RhapsodySearchMenuItem(IServiceBase service, int id, string name) : base(service, id, name)
    {
    }

    /// <summary>
    /// Processes the list responce.
    /// </summary>
    /// <param name="root">The root.</param>
    public override void ProcessListResponce(XElement root)
    {
      string searchString = XmlServiceHelper.GetElementValue(root, "searchquery");
      // The query from the response is taken only while the current one is empty, so text the user
      // already entered is kept.
      if (this._searchString == string.Empty)
      {
        this._searchString = searchString;
        this.OnPropertyChanged("SearchString");
      }

      base.ProcessListResponce(root);

      // Raised after the base call has built the list, so a NoResults binding sees the new items.
      this.OnPropertyChanged("NoResults");
    }

    /// <summary>
    /// Adds the item.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="itemType">Type of the item.</param>
    protected override void addItem(XElement item, int itemType)
    {
      DefaultListItem lItem;
      // Codes 1, 3 and 4 get fixed category names; code 0, code 2 and unknown codes become plain
      // default rows with no category set here.
      switch (itemType)
      {
        default:
          lItem = new DefaultListItem(item, this.GetSelectRadioListCommand);
          break;
        case 0:
          lItem = new DefaultListItem(item, this.GetSelectRadioListCommand);
          break;
        case 1:
          lItem = new TrackListItem(item, this.SetPlaySelectCommand, null, null);
          lItem.Category = "Tracks";
          break;
        case 3:
          lItem = new ArtistListItem(item, this.GetSelectRadioListCommand);
          lItem.Category = "Artists";
          break;
        case 4:
          lItem = new AlbumListItem(item, this.GetSelectRadioListCommand, null);
          lItem.Category = "Albums";
          break;
      }

      // Every row gets the current query as its highlight text.
      lItem.Highlight = this._searchString;
      this._listItems.Add(lItem);
    }
  }
}
