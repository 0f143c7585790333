/*
 * Drives the Deezer "What's Hot" menu list and an album header shown above track lists. addItem
 * turns each response element into a list item by type code, or by title for folder entries, and
 * for every track element also rebuilds DeezerAlbumTagListItemObject from that element. Setting
 * that object raises change notices for the two Visibility properties, which are computed from it
 * on each read, so the header grid and the text block swap whenever it turns null or non-null.
 * ProcessListResponce derives grouping and track flags after the base processing, and the check
 * commands keep DeezerTrackListItem selection and IsAllSelected in step.
 */
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Deezer.Models;

namespace WirelessAudio.Services.Deezer.ViewModels
{
    public class DeezerWhatsHotMenuItem : BaseMenuItem
    {
        private bool _hasTracks;
        private bool _isPlayList;
        /// <summary>
        /// These fields only hold the last value their getters computed; the getters never read
        /// them back.
        /// </summary>
        private Visibility _isTextBlockVisible;
        private Visibility _isGridVisible;
        private DeezerAlbumTagListItem _DeezerAlbumTagListItemObject;

        public DeezerWhatsHotMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        /// <summary>
        /// Going back clears the header object; the setter's notices then hide the grid and show
        /// the text block again.
        /// </summary>
        public override void CleanSelectedItemOnBackButton()
        {
            DeezerAlbumTagListItemObject = null;
        }

        public bool HasTracks
        {
            get
            {
                return _hasTracks;
            }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        public bool IsPlayList
        {
            get
            {
                return _isPlayList;
            }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

          /// <summary>
          /// Recomputed from the header object on every read, so exactly one of this and
          /// IsGridVisible is Visible at any time.
          /// </summary>
          public Visibility IsTextBlockVisible
        {
            get
            {
                _isTextBlockVisible = _DeezerAlbumTagListItemObject != null ? Visibility.Collapsed : Visibility.Visible;
                return _isTextBlockVisible;
            }
        }

        public Visibility IsGridVisible
        {
            get
            {
                _isGridVisible = _DeezerAlbumTagListItemObject != null ? Visibility.Visible : Visibility.Collapsed;
                return _isGridVisible;
            }
        }

        public DeezerAlbumTagListItem DeezerAlbumTagListItemObject
        {
            get
            {
                return _DeezerAlbumTagListItemObject;
            }
            // The two Visibility properties have no setters and depend only on this field, so
            // their change notices must be raised here or bound views keep the old layout.
            set
            {
                _DeezerAlbumTagListItemObject = value;
                OnPropertyChanged("DeezerAlbumTagListItemObject");
                OnPropertyChanged("IsGridVisible");
                OnPropertyChanged("IsTextBlockVisible");
            }
        }

        public override void ProcessListResponce(XElement root)
        {
            base.ProcessListResponce(root);
            // The second item alone decides grouping, and only with two or more items; otherwise
            // UseGroups is left as it was.
            if (_listItems.Count > 1)
            {
                UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
            }
            // An empty list gives null from FirstOrDefault, so IsPlayList is false. HasTracks
            // counts only DeezerTrackListItem entries and only when the first item is not a
            // TrackListItem.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is DeezerTrackListItem);
        }


        protected override void addItem(XElement item, int itemType)
        {
            // Cleared on every added item so a new list starts with the select-all box unticked.
            IsAllSelected = false;
            string url;
            switch (itemType)
            {
                // Unlisted type codes are folder entries; the exact "title" text selects the item
                // class, with DefaultListItem for any other title.
                default:
                    url = XmlServiceHelper.GetElementValue(item, "title");
                    switch (url)
                    {
                        case "Recommended":
                            _listItems.Add(new RecommendedListItem(item, GetSelectRadioListCommand));
                            break;
                        case "Charts":
                            _listItems.Add(new ChartsListItem(item, GetSelectRadioListCommand));
                            break;
                        case "Selection of the week":
                            _listItems.Add(new SelectionWeekListItem(item, GetSelectRadioListCommand));
                            break;
                        default:
                            _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                            break;
                    }
                    break;
                    
				case 1:
                    // Each track element replaces the header object, so after a run of tracks it
                    // is built from the last one. Example: three track elements leave the header
                    // made from the third.
                    DeezerAlbumTagListItemObject = new DeezerAlbumTagListItem(item);
                    _listItems.Add(new DeezerTrackListItem(item, SetPlaySelectCommand, RightClickPlayCommand, CheckOneCommand));
                    break;
                case 2:
                    // Radio items get CheckOneCommand as well, so ticking one re-evaluates
                    // IsAllSelected from the track items.
                    _listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand, CheckOneCommand));
                    break;
                case 3:
                    _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
                    break;
                case 4:
                    // Album numbering is on only when the current Category is listed in
                    // _albumNumeration.
                    _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand){ShowNumber=_albumNumeration.Contains(Category)});
                    break;
                case 7:
                    // Type 7 entries use the What's Hot playlist item class rather than the
                    // generic PlaylistItem.
                    _listItems.Add(new DeezerWhatsHotPlaylistsListItem(item, GetSelectRadioListCommand));
                    break;
            }


        }


        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get
            {
                return _isAllSelected;

            }

            set
            {
                _isAllSelected = value;
                OnPropertyChanged("IsAllSelected");
            }
        }

        private RelayCommand _checkAllCommand;
        /// <summary>
        /// Built lazily on first read and kept; the setter may swap in another command.
        /// </summary>
        public RelayCommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null)
                {
                    _checkAllCommand = new RelayCommand(OnCheckAll);
                }
                return _checkAllCommand;
            }
            set
            {
                _checkAllCommand = value;
            }
        }
        private void OnCheckAll(object param)
        {
            // The command parameter has to be a boxed bool; anything else makes the cast throw.
            bool isChecked = (bool)param;
            if (isChecked)
            {
                int itemCount = _listItems.Count();

                for (int i = 0; i < itemCount; i++)
                {

                    // Selection is pushed only to DeezerTrackListItem entries; every other item
                    // keeps its state.
                    if (_listItems[i] is DeezerTrackListItem)
                    {
                        _listItems[i].IsSelected = true;
                    }
                }

                // Raised on the menu item itself, not on the individual list items.
                OnPropertyChanged("IsSelected");
            }

            if (!isChecked)
            {
                int itemCount = _listItems.Count();

                for (int i = 0; i < itemCount; i++)
                {
                    if (_listItems[i] is DeezerTrackListItem)
                    {
                        _listItems[i].IsSelected = false;
                    }
                }

                OnPropertyChanged("IsSelected");
            }

        }


        private RelayCommand _checkOneCommand;
        /// <summary>
        /// Read while building track and radio items in addItem, which is where it normally gets
        /// created.
        /// </summary>
        public RelayCommand CheckOneCommand
        {
            get
            {
                if (_checkOneCommand == null)
                {
                    _checkOneCommand = new RelayCommand(OnCheckOne);
                }
                return _checkOneCommand;
            }
            set
            {
                _checkOneCommand = value;
            }
        }

        /// <summary>
        /// Ignores param. The result is true exactly when every DeezerTrackListItem is selected,
        /// including when there are none, since All on an empty sequence is true. Example: 4 tracks
        /// with 1 ticked: both All checks fail, the Any check passes, IsAllSelected becomes false.
        /// </summary>
        private void OnCheckOne(object param)
        {
            if (_listItems.OfType<DeezerTrackListItem>().All(x => x.IsSelected == true))
            {
                IsAllSelected = true;
            }
            else if (_listItems.OfType<DeezerTrackListItem>().All(x => x.IsSelected != true))
            {
                IsAllSelected = false;
            }
            else if (_listItems.OfType<DeezerTrackListItem>().Any(x => x.IsSelected != true))
            {
                IsAllSelected = false;
            }
        }
        

        
    }
}
