/*
 * Keeps the player's playlist in step with the speaker. It loads tracks in pages of 30 through
 * GetCpPlayerPlaylist requests and appends a TrackListItem per "menuitem". It keeps asking for the
 * next page until ItemsLoaded reaches TotalListCount. SetCurrent marks the playing track by media
 * id and reloads the list when that id is missing. Deleting removes the selected tracks from view
 * at once and keeps them aside. A null status on the registered delete callback puts them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using System.Windows.Input;

namespace WirelessAudio.Services._ServiceBase.Player
{
    public class BasePlaylistViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// While this placeholder is in the list, SetCurrent leaves the playing flags alone. Each
        /// list response removes it.
        /// </summary>
        protected BaseListItem _loadingItem = new BaseListItem();
        protected ObservableCollection<BaseListItem> _listItems = new ObservableCollection<BaseListItem>();
        ISpeakerCommunicator _communicator;
        private int _totalListCount;
        private int _itemsLoaded;
        private BaseListItem _currentItem;
        string _currentMediaId = String.Empty;

        /// <summary>
        /// Holds the tracks removed by the last deletions until a delete status arrives.
        /// </summary>
        private List<BaseListItem> _deletedItems = new List<BaseListItem>();
        #endregion

        #region constructor

        public BasePlaylistViewModel(string serviceName, ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            // The callback key includes the service name, for example "X" registers
            // "XDeleteStatus", so each service's instance gets its own status.
            _communicator.Register(serviceName + "DeleteStatus", new XSTARelayCommand(p => { deleteStatusResponse((XElement)p); }));
        }	
	
		#endregion
        
        #region properties
        
        public string Title
        {
            // For example, a total of 12 gives "Playlist (12)".
            get { return "Playlist (" + TotalListCount.ToString() + ")"; }
        }

        public int ItemsCount
        {
            // The value is 24 per item plus 62, clamped to 84..338 and negated. For example, 0
            // items gives -84 and 5 gives -182. From 12 items on (12*24+62 = 350) it stays at
            // -338.
            get { return -Math.Min(338, Math.Max(84, ListItems.Count() * 24 + 62)); }
        }

        public int TotalListCount
        {
            get { return _totalListCount; }
            set { _totalListCount = value; OnPropertyChanged("TotalListCount"); }
        }

        public int ItemsLoaded
        {
            get { return _itemsLoaded; }
            set { _itemsLoaded = value; OnPropertyChanged("ItemsLoaded"); }
        }

        public ObservableCollection<BaseListItem> ListItems
        {
            get { return _listItems; }
        }

        public BaseListItem CurrentItem
        {
            get { return _currentItem; }
            set { _currentItem = value; OnPropertyChanged("CurrentItem"); }
        }

        public bool HasPlayList
        {
            get { return _listItems.Count > 0; }
        }

        public string CurrentMediaId
        {
            get { return _currentMediaId; }
            set { _currentMediaId = value; OnPropertyChanged("CurrentMediaId"); }
        }

        #endregion
        
        #region commands

        ICommand _setPlayCPTrackCommand;
        public ICommand SetCPPlaySelectCommand
        {
            get
            {
                return _setPlayCPTrackCommand ?? (_setPlayCPTrackCommand = new RelayCommand(p =>
                { 
                    // CurrentItem must be set before executing, since its ContentID selects the
                    // track.
                    SendRequest(CPMRequestFactory.Get("SetPlayCpPlaylistTrack", CurrentItem.ContentID));
                }));
            }
        }

        ICommand _deleteTracksCommand;
        public ICommand DeleteTracksCommand
        {
            get
            {
                return _deleteTracksCommand ?? (_deleteTracksCommand = new RelayCommand(p =>
                    {
                        deleteTracks(p);
                    },
                    e =>
                    {
                        // The command is enabled only while at least one item is selected.
                        return _listItems.Any(i => i.IsSelected);
                    }));
            }
        }

        #endregion

        #region methods

        void SendRequest(string request)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, ActionPriority.Normal, false); 
        }

        public void ProcessListResponce(XElement root)
        {
            // The placeholder is removed whether the response succeeded or not.
            if (_listItems.Contains(_loadingItem)) _listItems.Remove(_loadingItem);            

            if (XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok")
            {
                int startIndex = XmlServiceHelper.GetIntValue(root, "startindex");
                // Stale pages are dropped. With ItemsLoaded 30, a repeated page at startindex 0
                // fails the check (0 < 29) and is ignored, while startindex 30 is accepted. The
                // early return also skips SetCurrent and the notifications below.
                if (startIndex < _itemsLoaded - 1) return;

                // The counter grows by the response's listcount, not by the number of menu items
                // parsed.
                ItemsLoaded += XmlServiceHelper.GetIntValue(root, "listcount");

                TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");

                foreach (var item in root.Descendants(XName.Get("menuitem")).Select(el => el))
                {                  
                    ListItems.Add(new TrackListItem(item, SetCPPlaySelectCommand, null, null));
                }

                if (ItemsLoaded < TotalListCount)
                {
                    // Each page asks for 30 items from ItemsLoaded onward. A total of 75 loads as
                    // 0, 30 and 60, which is three requests.
                    SendRequest(CPMRequestFactory.Get("GetCpPlayerPlaylist", ItemsLoaded, 30));
                }
            }

            // This runs even after a failed result, so the playing mark is refreshed on every
            // unfiltered response.
            SetCurrent(_currentMediaId);
            OnPropertyChanged("Title");
            OnPropertyChanged("ItemsCount");
            OnPropertyChanged("HasPlayList");
        }

        public bool Activate()
        {
            _listItems.Clear();
            // TotalListCount is left as it was; only the list and the loaded count restart.
            ItemsLoaded = 0;

            OnPropertyChanged("HasPlayList");

            return true;
        }

        public void SetCurrent(string mediaid)
        {
            // The queries below assume every item is a TrackListItem. In the shown code, only
            // ProcessListResponce adds items.
            if (!_listItems.Contains(_loadingItem))
            {
                //del last 
                var currentListItem = (from i in _listItems
                                       where (i as TrackListItem).IsPlaying
                                       select i).FirstOrDefault();
                if(currentListItem is TrackListItem)
                    ((TrackListItem)currentListItem).IsPlaying = false;

                //set new current item
                var newCurItem = (from i in _listItems
                                   where (i as TrackListItem).Mediaid == mediaid
                                   select i).FirstOrDefault();
                if (newCurItem is TrackListItem)
                    ((TrackListItem)newCurItem).IsPlaying = true;
                else if (mediaid != _currentMediaId && (ItemsLoaded == 0 || ItemsLoaded >= TotalListCount))
                    LoadPlaylistList();
            }

            // The id is stored even when no item matches, so a repeat call with the same id does
            // not reload again.
            CurrentMediaId = mediaid;
        }

        public void LoadPlaylistList()
        {
            TotalListCount = 0;
            // Resetting to 0 lets the next response pass the startindex check, since 0 < -1 is
            // false.
            ItemsLoaded = 0;
            _listItems.Clear();

            OnPropertyChanged("Title");
            OnPropertyChanged("ItemsCount");

            SendRequest(CPMRequestFactory.Get("GetCpPlayerPlaylist", ItemsLoaded, 30));
        }

        void deleteTracks(object p)
        {
            var selectedList = _listItems.Where(i => i.IsSelected).ToList();
            // The removed items are kept so that a failed status can restore them.
            _deletedItems.AddRange(selectedList);
            selectedList.ForEach(i => { _listItems.Remove(i); });

            // The total drops right away so the title reflects the deletion before the speaker
            // answers.
            TotalListCount -= selectedList.Count;

            SendRequest(CPMRequestFactory.Get("DeleteTracksFromCpPlaylist", selectedList.Select(n => (object)n.ContentID).ToArray(), "item"));
        }

        void deleteStatusResponse(XElement root)
        {
            // A non-null status counts as success, and the kept items are forgotten.
            if (root != null)
            {
                _deletedItems.Clear();
            }
            else
            {
                _deletedItems.ForEach(i =>
                {
                    // Each item goes back at the index equal to its ContentID, in deletion order.
                    // That index must not exceed the list's count at that moment.
                    _listItems.Insert(i.ContentID, i);
                });

                _deletedItems.Clear();
            }
        }
       
        #endregion
    }
}
