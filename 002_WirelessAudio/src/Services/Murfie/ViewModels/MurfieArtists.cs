/*
 * Manages a Murfie artists menu list with an album header for track lists. addItem maps each
 * element's type code to a list item, overwrites HasTracks from that type as it goes and, for
 * tracks, rebuilds MurfieAlbumTagListItemObject, whose setter refreshes the two computed
 * Visibility properties. ProcessListResponce adds grouping and playlist flags after the base
 * processing. The check-all and check-one commands act only on TrackListItem entries and keep
 * IsAllSelected in step with them.
 */
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Murfie.Models;


namespace WirelessAudio.Services.Murfie.ViewModels
{
    public class MurfieArtists : BaseMenuItem
    {
        private bool _hasTracks;
        private bool _isPlayList;
        private Visibility _isTextBlockVisible;
        private Visibility _isGridVisible;
        private MurfieAlbumTagListItem _MurfieAlbumTagListItemObject;

        public MurfieArtists(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        /// <summary>
        /// Nulling the header object makes the grid collapse and the text block show again through
        /// the setter's notices.
        /// </summary>
        public override void CleanSelectedItemOnBackButton()
        {
            MurfieAlbumTagListItemObject = null;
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
        /// Computed from the header object on each read; the backing field just stores that result.
        /// </summary>
        public Visibility IsTextBlockVisible
        {
            get
            {
                _isTextBlockVisible = _MurfieAlbumTagListItemObject != null ? Visibility.Collapsed : Visibility.Visible;
                return _isTextBlockVisible;
            }
        }

        public Visibility IsGridVisible
        {
            get
            {
                _isGridVisible = _MurfieAlbumTagListItemObject != null ? Visibility.Visible : Visibility.Collapsed;
                return _isGridVisible;
            }
        }

        public MurfieAlbumTagListItem MurfieAlbumTagListItemObject
        {
            get
            {
                return _MurfieAlbumTagListItemObject;
            }
            set
            {
                // The Visibility properties have no setters, so their change notices are raised
                // here whenever the header object changes.
                _MurfieAlbumTagListItemObject = value;
                OnPropertyChanged("MurfieAlbumTagListItemObject");
                OnPropertyChanged("IsGridVisible");
                OnPropertyChanged("IsTextBlockVisible");
            }
        }

        public override void ProcessListResponce(XElement root)
        {
            base.ProcessListResponce(root);
            // With two or more items, the second item's Category decides grouping; with fewer,
            // UseGroups is left unchanged.
            if (_listItems.Count > 1)
            {
                UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
            }
            // An empty list counts as not a playlist. HasTracks is not set here; addItem sets it
            // per item.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
        }

        protected override void addItem(XElement item, int itemType)
        {
            // Cleared on every added item, so a fresh list never starts with select-all ticked.
            IsAllSelected = false;
            switch (itemType)
            {
                default:
                    // HasTracks is overwritten by every item, so once a list is built it reflects
                    // only the last item added. Example: types 1, 1, 3 leave it false; types 3, 1
                    // leave it true.
                    HasTracks = false;
                    _listItems.Add(new DefaultListItem(item,GetSelectRadioListCommand));
                    break;

                case 1:
                    // Each track element replaces the header object, so the last track added
                    // supplies it.
                    MurfieAlbumTagListItemObject = new MurfieAlbumTagListItem(item);
				    HasTracks = true;
                    // This TrackListItem constructor takes CheckOneCommand before
                    // RightClickPlayCommand; ticking a track re-evaluates IsAllSelected.
                    _listItems.Add(new TrackListItem(item, SetPlaySelectCommand, CheckOneCommand, RightClickPlayCommand));
                    break;
                case 2:
                    HasTracks = false;
                    // Radio items receive no CheckOneCommand, so ticking them does not update
                    // IsAllSelected.
                    _listItems.Add(new RadioListItem(item, SetPlaySelectCommand,  RightClickPlayCommand));
                    break;
                case 3:
                    HasTracks = false;
                    _listItems.Add(new ArtistListItem(item,GetSelectRadioListCommand));
                    break;
                case 4:
                    HasTracks = false;
                    // Numbering is shown only when the current Category is in _albumNumeration.
                    _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand){ShowNumber=_albumNumeration.Contains(Category)});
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
        /// Created on first read and reused afterwards; the setter can replace it.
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
            // param must be a boxed bool or the cast throws.
            bool isChecked = (bool)param;
            if (isChecked)
            {
                int itemCount = _listItems.Count();

                for (int i = 0; i < itemCount; i++)
                {

                    // Only TrackListItem entries are changed; folders, radio, artist and album
                    // items keep their selection.
                    if (_listItems[i] is TrackListItem)
                    {
                        _listItems[i].IsSelected = true;
                    }
                }

                // The notice is raised on this menu item rather than on the changed list items.
                OnPropertyChanged("IsSelected");
            }

            if (!isChecked)
            {
                int itemCount = _listItems.Count();

                for (int i = 0; i < itemCount; i++)
                {
                    if (_listItems[i] is TrackListItem)
                    {
                        _listItems[i].IsSelected = false;
                    }
                }

                OnPropertyChanged("IsSelected");
            }
        }


        private RelayCommand _checkOneCommand;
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
        /// param is unused. IsAllSelected becomes true exactly when every TrackListItem is
        /// selected, and also when there are none, because All on an empty sequence is true.
        /// Example: 5 tracks with 3 ticked fail both All checks and pass the Any, giving false.
        /// </summary>
        private void OnCheckOne(object param)
        {
            if (_listItems.OfType<TrackListItem>().All(x => x.IsSelected == true))
            {
                IsAllSelected = true;
            }
            else if (_listItems.OfType<TrackListItem>().All(x => x.IsSelected != true))
            {
                IsAllSelected = false;
            }
            else if (_listItems.OfType<TrackListItem>().Any(x => x.IsSelected != true))
            {
                IsAllSelected = false;
            }
        }
    }
}
