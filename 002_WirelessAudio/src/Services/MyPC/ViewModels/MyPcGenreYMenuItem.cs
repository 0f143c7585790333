/*
 * Filters the PC music library by a genre and a year at once. First activation resets both pickers
 * to a single "All" entry, fills them from the DMS server's genre and year lists, and then fetches
 * matching tracks through one mixed browse. Any later change to either selection runs that browse
 * again. Tracks whose parent id holds both parent ids get a command that requests multi-parent
 * playback. Back navigation outside search, and refresh, also re-run the browse with the current
 * selections.
 */
using System;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.DMS.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services.MyPC.Models;
using DMSLibWrapper;
using WirelessAudio.Services._ServiceBase;
using System.Collections.ObjectModel;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcGenreYMenuItem : MyPcBaseMenuItem
    {
        #region Fields

        /// <summary>
        /// Backs NoResultsFound; it is only updated when a mixed browse returns a container.
        /// </summary>
        private bool _noResultsFound;

        /// <summary>
        /// Current filter values, sent by ObjectID to the mixed browse; both start on their "All"
        /// entry. If either is null, browsing and UpdateMusicList do nothing.
        /// </summary>
        private WheelListBoxItem _selectedGenre;
        private WheelListBoxItem _selectedYear;
        #endregion
        
        #region Constructors

        public MyPcGenreYMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            : base(serviceBaseViewModel, dmsUid, displayName) 
        {
            // Each picker starts with one "All" entry; its ObjectID is what the mixed browse
            // receives while that entry stays selected.
            _genres = new ObservableCollection<WheelListBoxItem>{new WheelListBoxItem("genre", "All")};
            _years = new ObservableCollection<WheelListBoxItem> { new WheelListBoxItem("year", "All") };
            _selectedGenre = _genres[0];
            _selectedYear = _years[0];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends each container from the server's genre list (offset 0, up to int.MaxValue
        /// entries) to Genres after "All", with browseID as ObjectID and title as text. Other entry
        /// types are skipped, and a null result adds nothing. Repeated calls without ClearAll would
        /// add the entries again.
        /// </summary>
        private void GetGenresList()
        {
            var container = DmsServerController.Instance.LMC_GetGenreList(0, int.MaxValue);
            if(container != null)
            {
                foreach(LMC_ObjectInfo listItem in container.lmcList)
                {
                    if(listItem.type == (int)LMC_objType.OBJECT_TYPE_CONTAINER)
                    {
                        var song = (LMC_ContainerInfo)listItem.@object;
                        Genres.Add(new WheelListBoxItem(song.browseID, song.title));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as GetGenresList, filling Years from the server's year list.
        /// </summary>
        private void GetYearsList()
        {
            var container = DmsServerController.Instance.LMC_GetYearList(0, int.MaxValue);
            if (container != null)
            {
                foreach (LMC_ObjectInfo listItem in container.lmcList)
                {
                    if (listItem.type == (int)LMC_objType.OBJECT_TYPE_CONTAINER)
                    {
                        var song = (LMC_ContainerInfo)listItem.@object;
                        Years.Add(new WheelListBoxItem(song.browseID, song.title));
                    }
                }
            }
        }

        /// <summary>
        /// Clears and refills ListItems with the item entries matching both selections, numbering
        /// them with i as play indexes in list order. A parentID such as "g3+y7" splits on '+' into
        /// ParentId1 "g3" and ParentId2 "y7", and that track gets a multi-parent playback command.
        /// Any other split count leaves the track without it. A null container changes neither
        /// ListItems nor NoResultsFound.
        /// </summary>
        private void GetMusicByMultiId()
        {
            if (_selectedGenre != null && _selectedYear != null)
            {
                LMC_Info container = DmsServerController.Instance.LMC_BrowseMixed(_selectedGenre.ObjectID, _selectedYear.ObjectID, 0, Int32.MaxValue);
                if (container != null)
                {
                    ListItems.Clear();
                    int i = 0;
                    foreach (LMC_ObjectInfo listItem in container.lmcList)
                    {
                        if (listItem.type == (int)LMC_objType.OBJECT_TYPE_ITEM)
                        {
                            var song = (LMC_ItemInfo)listItem.@object;
                            var localSong = ParseMusicObject(song, i);
                            string[] ids = song.parentID.Split(new char[] { '+' });
                            if (ids.Length == 2)
                            {
                                localSong.ParentId1 = ids[0];
                                localSong.ParentId2 = ids[1];
                                // localSong is captured by the lambda, so selecting the row sends
                                // that track's own ids and play index.
                                localSong.ItemSelectCommand = new RelayCommand((e) =>
                                {

                                    _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetMultiPlaybackControl(localSong.ObjectID, _dmsUid, localSong.PlayIndex, localSong.ParentId1, localSong.ParentId2, ""),
                                                               ActionPriority.Normal, false);
                                });
                            }
                            i++;
                            ListItems.Add(localSong);
                        }
                    }
                    // Set true when no item entries were returned, even if containers were.
                    NoResultsFound = ListItems.Count == 0;

                }
            }
        }

        /// <summary>
        /// Called from both selection setters: it drops search mode, marks the view as root and
        /// reloads tracks for the new genre and year pair.
        /// </summary>
        private void UpdateMusicList()
        {
            if (_selectedGenre != null && _selectedYear != null)
            {
                IsSearching = false;
                IsRoot = true;
                ListItems.Clear();
                GetMusicByMultiId();
            }
        }

        /// <summary>
        /// Assigns fields rather than properties so no browse starts during the reset. The
        /// notifications let bindings attach to the new collection instances and selections.
        /// </summary>
        private void ClearAll()
        {
            _genres = new ObservableCollection<WheelListBoxItem> { new WheelListBoxItem("genre", "All") };
            _years = new ObservableCollection<WheelListBoxItem> { new WheelListBoxItem("year", "All") };
            _selectedGenre = _genres[0];
            _selectedYear = _years[0];
            OnPropertyChanged("Genres");
            OnPropertyChanged("Years");
            OnPropertyChanged("SelectedGenre");
            OnPropertyChanged("SelectedYear");
            _listItems.Clear();
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// During a search, back is handled by the base search logic; otherwise the current genre
        /// and year browse is run again.
        /// </summary>
        protected override void GetUpperExecute()
        {
            if(IsSearching)
            {
                base.SearchExecute();
                return;
            }
            GetMusicByMultiId();
        }

        protected override void SearchExecute()
        {
            base.SearchExecute();
        }

        protected override void RefreshMusicListExecute()
        {
            GetMusicByMultiId();
        }

        #endregion

        #region Interface

        /// <summary>
        /// Virtual method to be called by both HasDown || HasLeftRight handlers when activated for the first time
        ///  Example: LoadVolumes, LoadFolders etc..
        /// </summary>
        public override void Activate()
        {
            // Base activation runs each time, but _isLoaded limits the load to the first call.
            // ClearAll has to run before the list fetches, which append to the collections it
            // creates.
            base.Activate();
            if (!_isLoaded)
            {
                _isLoaded = true;
                ClearAll();
                GetYearsList();
                GetGenresList();
                GetMusicByMultiId();
            }
        }

        #endregion   
     
        #region Properties

        public bool NoResultsFound
        {
            get
            {
                return _noResultsFound;
            }
            set
            {
                _noResultsFound = value;
                OnPropertyChanged("NoResultsFound");
            }
        }

        /// <summary>
        /// Each assignment triggers a reload, even for the same item. Null is stored, but no reload
        /// happens.
        /// </summary>
        public WheelListBoxItem SelectedGenre
        {
            get
            {
                return _selectedGenre;
            }
            set
            {
                _selectedGenre = value;
                UpdateMusicList();
                OnPropertyChanged("SelectedGenre");
            }
        }

        /// <summary>
        /// Replaced in the constructor by a collection holding the "All" entry.
        /// </summary>
        private ObservableCollection<WheelListBoxItem> _genres = new ObservableCollection<WheelListBoxItem>(); 
        public ObservableCollection<WheelListBoxItem> Genres
        {
            get
            {
                return _genres;
            }
        }

        /// <summary>
        /// Each assignment triggers a reload, even for the same item. Null is stored, but no reload
        /// happens.
        /// </summary>
        public WheelListBoxItem SelectedYear
        {
            get
            {
                return _selectedYear;
            }
            set
            {
                _selectedYear = value;
                UpdateMusicList();
                OnPropertyChanged("SelectedYear");
            }
        }
        private ObservableCollection<WheelListBoxItem> _years = new ObservableCollection<WheelListBoxItem>();
        public ObservableCollection<WheelListBoxItem> Years
        {
            get
            {
                return _years;
            }
        }

        #endregion
    }
}
