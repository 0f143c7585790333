/*
 * Menu item that first lets the base class fill its list from an XML response, then derives three
 * display flags from the items. The flags say whether to group rows by category, whether the whole
 * list is a track playlist, and whether tracks appear among other items.
 */
namespace WirelessAudio.Services._ServiceBase.MenuItems
{
  using System.Linq;
  using System.Xml.Linq;
  using WirelessAudio.Services._ServiceBase.ListItemsModels;

  #region Using Directives

  #endregion

  public class PlaylistMenuItem : BaseMenuItem
  {
    /// <summary>
    /// The has tracks
    /// </summary>
    private bool _hasTracks;

    /// <summary>
    /// The is play list
    /// </summary>
    private bool _isPlayList;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlaylistMenuItem" /> class.
    /// </summary>
    /// <param name="service">The service.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="name">
    /// The name.
    /// </param>
    public PlaylistMenuItem(IServiceBase service, int id, string name) : base(service, id, name)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has tracks.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has tracks; otherwise, <c>false</c>.
    /// </value>
    public bool HasTracks
    {
      get
      {
        return this._hasTracks;
      }

      set
      {
        this._hasTracks = value;
        this.OnPropertyChanged("HasTracks");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is play list.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is play list; otherwise, <c>false</c>.
    /// </value>
    public bool IsPlayList
    {
      get
      {
        return this._isPlayList;
      }

      set
      {
        this._isPlayList = value;
        this.OnPropertyChanged("IsPlayList");
      }
    }

    /// <summary>
    /// Processes the list responce.
    /// </summary>
    /// <param name="root">The root.</param>
    public override void ProcessListResponce(XElement root)
    {
      // All flags are reset first, so they never keep values from the previous list.
      this.UseGroups = this.IsPlayList = this.HasTracks = false;

      base.ProcessListResponce(root);
      if (_listItems.Count > 1)
      {
        // Grouping is decided from the second item's Category alone; a non-empty category turns
        // grouping on.
        this.UseGroups = (this._listItems[1] as DefaultListItem).Category != string.Empty;
      }
      // The list counts as a playlist when its first item is a track.
      this.IsPlayList = this._listItems.FirstOrDefault() is TrackListItem;
      // HasTracks is true only for a list that is not a playlist yet still contains a track,
      // such as an album row followed by tracks.
      this.HasTracks = !this.IsPlayList && this._listItems.Any(i => i is TrackListItem);
    }
  }
}
