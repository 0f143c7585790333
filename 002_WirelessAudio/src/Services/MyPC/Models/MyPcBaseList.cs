/*
 * Models rows of the PC music library. MyPcBaseListItem holds only an object id.
 * MyPcBaseMusicListItem adds display metadata, selection and playing flags, and a command that
 * asks the service view model to start folder playback at this item. Selection has a short lock:
 * SetParentTrue forces IsSelected on and starts a 200 ms timer, during which writes through the
 * IsSelected setter are dropped. The timer's tick then releases the lock. Construction resolves
 * the server id and marks the item as playing when it matches the current player's object.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;
using System.Timers;


namespace WirelessAudio.Services.MyPC.Models
{
    /// <summary>
    /// Base row whose object id is fixed in the constructor.
    /// </summary>
    public class MyPcBaseListItem : ViewModelBase
    {
        protected string _objectId = String.Empty;

        public MyPcBaseListItem(string objectId)
        {
            _objectId = objectId;
        }

        public string ObjectID
        {
            get
            {
                return _objectId;
            }
        }
    }

    /// <summary>
    /// Entity object for base music info.
    /// </summary>
    public class MyPcBaseMusicListItem : MyPcBaseListItem, ICloneable
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so selectionreset runs off
        /// the UI thread.
        /// </summary>
        private Timer selectTimer = new Timer();
        private System.Windows.Visibility _lineVisible = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Stored in place of null or empty text fields.
        /// </summary>
        private const string UNKNOWN = "Unknown";

        protected ServiceBaseViewModel _serviceBaseViewModel;
        /// <summary>
        /// Server id used in play requests, taken from the constructor or from DmsHelper.
        /// </summary>
        protected string _dmsUid;
        /// <summary>
        /// Sent as the folder id when this item is played.
        /// </summary>
        private string _parentId1 = String.Empty;
        private string _parentId2 = String.Empty;
        private string _title;
        private string _genre;
        private string _artist;
        private string _album;
        private string _thumbnail;
        private string _timeLength;
        private bool _isSelected;
        /// <summary>
        /// While true, the IsSelected setter ignores writes; only SetParentTrue sets it and the
        /// timer clears it.
        /// </summary>
        private bool _hasParentSet;
        private bool _isPlaying;
        private int _playIndex;
        private CategoryInfo _category;

        public MyPcBaseMusicListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid) :
            base(objectId)
        {
            // A null or empty dmsUid falls back to DmsHelper.DmsUid.
            if (!String.IsNullOrEmpty(dmsUid))
            {
                _dmsUid = dmsUid;
            }
            else
            {
                _dmsUid = DmsHelper.DmsUid;
            }
            _serviceBaseViewModel = serviceBaseViewModel;


            // we set the IsPlaying property here according to current playing item on device,
            // because after navigating back from another service, the IsPlaying property is null
            // we assume that one song cannot be in different directory on the same speaker
            if (Application.Current != null)
            {
                // Only when the located current player is a MyPcPlayerViewModel is IsPlaying set
                // here; otherwise it stays false.
                SpeakerLocator SpeakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                if (SpeakerLocator != null)
                {
                    MyPcPlayerViewModel myPcPlayerVM = SpeakerLocator.CurrentPlayer as MyPcPlayerViewModel;
                    if (myPcPlayerVM != null)
                    {
                        IsPlaying = ObjectID == myPcPlayerVM.CurrentObjectId;
                    }
                }
            }
            selectTimer.Elapsed += new ElapsedEventHandler(selectionreset);
            selectTimer.Interval = 200;
            // Enabling here starts the timer at construction. Its first tick stops it, so it runs
            // again only when SetParentTrue restarts it.
            selectTimer.Enabled = true;
        }

        public string Dmsuid
        {
            get { return _dmsUid; }
        }

        private void selectionreset(object source, ElapsedEventArgs e)
        {
            // Stopping first makes each start produce a single tick.
            selectTimer.Stop();
            _hasParentSet = false;
        }

        public System.Windows.Visibility LineVisible
        {
            get
            {
                return _lineVisible;
            }
            set
            {
                _lineVisible = value;
                OnPropertyChanged("LineVisible");
            }
        }

        private String ValidateValue(string value)
        {

            // For example, null or "" becomes "Unknown", while whitespace is kept as given.
            if (!string.IsNullOrEmpty(value))
                return value;
            return UNKNOWN;
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = ValidateValue(value);
                OnPropertyChanged("Title");
            }
        }

        public string Genre
        {
            get
            {
                return _genre;
            }
            set
            {
                _genre = ValidateValue(value);
                OnPropertyChanged("Genre");
            }
        }


        public string Artist
        {
            get
            {
                return _artist;
            }
            set
            {
                _artist = ValidateValue(value);
                OnPropertyChanged("Artist");
            }
        }


        public string Album
        {
            get
            {
                return _album;
            }
            set
            {
                _album = ValidateValue(value);
                OnPropertyChanged("Album");
            }
        }


        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                // Unlike the text fields, Thumbnail and TimeLength are stored without the
                // "Unknown" substitution.
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public string TimeLength
        {
            get
            {
                return _timeLength;
            }
            set
            {
                _timeLength = value;
                OnPropertyChanged("TimeLength");
            }
        }


        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // During the 200 ms lock, a write such as a list deselecting the row is dropped
                // without notification.
                if (_hasParentSet == false)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }

            }
        }
        public void SetParentTrue()
        {
            _hasParentSet = true;
            // Writes the field directly, so the lock does not block this.
            _isSelected = true;
            OnPropertyChanged("IsSelected");
            selectTimer.Start();
        }
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public int PlayIndex
        {
            get
            {
                return _playIndex;
            }
            set
            {
                _playIndex = value;
                OnPropertyChanged("PlayIndex");
            }
        }

        public string ParentId1
        {
            get
            {
                return _parentId1;
            }
            set
            {
                _parentId1 = value;
                OnPropertyChanged("ParentId1");
            }
        }


        public string ParentId2
        {
            get
            {
                return _parentId2;
            }
            set
            {
                _parentId2 = value;
                OnPropertyChanged("ParentId2");
            }
        }

        public CategoryInfo Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }


        private System.Windows.Input.ICommand _itemSelectCommand;

        /// <summary>
        /// Requests playback of the folder ParentId1, starting at this object and PlayIndex, at
        /// normal priority.
        /// </summary>
        private void PlaySongExecute()
        {
            string req = RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _parentId1, _objectId, PlayIndex);
            _serviceBaseViewModel.SendRequest(req, ActionPriority.Normal, false);
        }

        public virtual System.Windows.Input.ICommand ItemSelectCommand
        {
            get
            {
                return _itemSelectCommand ?? (_itemSelectCommand =
                            new RelayCommand(e =>
                            {
                                PlaySongExecute();

                            },
                            p =>
                            {
                                // The command can run only when a service view model was supplied.
                                return null != _serviceBaseViewModel;
                            }));

            }
            // Lets other code replace the command.
            set { _itemSelectCommand = value; }
        }


        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the timer, the service view model
            // and the Category with the original.
            var clone = (MyPcBaseMusicListItem)MemberwiseClone();
            // The clone gets its own selection timer so its lock is released by its own tick.
            clone.selectTimer = new Timer();
            clone.selectTimer.Elapsed += new ElapsedEventHandler(clone.selectionreset);
            clone.selectTimer.Interval = 200;
            // This goes through the setter, so a lock copied from the original still applies.
            clone.IsSelected = false;
            clone.IsPlaying = false;
            return clone;
        }
    }
}
