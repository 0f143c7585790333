/*
 * Menu item for browsing a service's listings. Base processing fills _listItems by calling addItem
 * for each XML item, and addItem builds the list-item model that matches the item's type code.
 * After the list is built, the header is set from the category and the artist. A command selects
 * or clears every track row at once.
 */
namespace WirelessAudio.Services.Rhapsody.ViewModels
{
  using System.Xml.Linq;
  using WirelessAudio.PrimitivesMVVM;
  using WirelessAudio.Services._Helpers;
  using WirelessAudio.Services._ServiceBase;
  using WirelessAudio.Services._ServiceBase.ListItemsModels;
  using WirelessAudio.Services._ServiceBase.MenuItems;

  #region Using Directives

  #endregion

  public class RhapsodyNewMenuItem : BaseMenuItem
  {
    /// <summary>
    /// Created on first read of CheckAllCommand unless a caller assigns one first.
    /// </summary>
    private RelayCommand _checkAllCommand = null;

    /// <summary>
    /// The header
    /// </summary>
    private string _header = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="RhapsodyNewMenuItem" /> class.
    /// </summary>
    /// <param name="service">The service.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="name">The name.</param>
    public RhapsodyNewMenuItem(IServiceBase service, int id, string name) : base(service, id, name)
    {
    }

    /// <summary>
    /// Gets or sets the header.
    /// </summary>
    /// <value>
    /// The header.
    /// </value>
    public string Header
    {
      get
      {
        return this._header;
      }

      set
      {
        this._header = value;
        this.OnPropertyChanged("Header");
      }
    }

    /// <summary>
    /// Processes the list responce.
    /// </summary>
    /// <param name="root">The root.</param>
    public override void ProcessListResponce(XElement root)
    {
      base.ProcessListResponce(root);
      // Runs after the base call. For example, a Category of "New" and an artist element "Band"
      // give the header "New / Band".
      this.Header = this.Category + " / " + XmlServiceHelper.GetElementValue(root, "artist");
    }

    /// <summary>
    ///   Gets the check All item clicked.
    /// </summary>
    /// <value>
    ///   The check all clicked.
    /// </value>
    public RelayCommand CheckAllCommand
    {
      get
      {
        return this._checkAllCommand ?? (this._checkAllCommand = new RelayCommand(this.OnCheckAll));
      }

      set
      {
        this._checkAllCommand = value;
      }
    }

    /// <summary>
    /// Adds the item.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="itemType">Type of the item.</param>
    protected override void addItem(XElement item, int itemType)
    {
      // Codes 0, 3 and 4 mark the list as non-track and code 1 marks it as tracks. Code 2 and
      // unknown codes leave IsTrackListItem unchanged, so the flag ends up following the last item
      // that did set it.
      switch (itemType)
      {
        default:
          this._listItems.Add(new DefaultListItem(item, this.GetSelectRadioListCommand));
          break;
        case 0:
          this.IsTrackListItem = false;
          this._listItems.Add(new DefaultListItem(item, this.GetSelectRadioListCommand));
          break;
        case 1:
          this.IsTrackListItem = true;
          this._listItems.Add(new TrackListItem(item, this.SetPlaySelectCommand, null, this.RightClickPlayCommand));
          break;
        case 2:
          this._listItems.Add(new RadioListItem(item, this.SetPlaySelectCommand, this.RightClickPlayCommand, null));
          break;
        case 3:
          this.IsTrackListItem = false;
          this._listItems.Add(new ArtistListItem(item, this.GetSelectRadioListCommand));
          break;
        case 4:
          // Album numbers are shown only when the current Category appears in _albumNumeration.
          this._listItems.Add(new AlbumListItem(item, this.GetSelectRadioListCommand, null) { ShowNumber = this._albumNumeration.Contains(this.Category) });
          this.IsTrackListItem = false;
          break;
      }
    }

    private void OnCheckAll(object param)
    {
      // The parameter must be a boxed bool; a null or any other type makes this cast throw.
      bool isSelect = (bool)param;
      if (isSelect)
      {
        int _listItemsLength = _listItems.Count;
        // Only TrackListItem rows change; rows of any other type keep their selection.
        for (int i = 0; i < _listItemsLength; i++)
        {
          if (this._listItems[i] is TrackListItem)
          {
            this._listItems[i].IsSelected = true;
          }
        }
        // Raised on the menu item itself so bindings to its IsSelected refresh after the bulk
        // change.
        OnPropertyChanged("IsSelected");
      }
      else if (!isSelect)
      {
        int _listItemsLength = _listItems.Count;
        for (int i = 0; i < _listItemsLength; i++)
        {
          if (this._listItems[i] is TrackListItem)
          {
            this._listItems[i].IsSelected = false;
          }
        }
        OnPropertyChanged("IsSelected");
      }
    }
  }
}
