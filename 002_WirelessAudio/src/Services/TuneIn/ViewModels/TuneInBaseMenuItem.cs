namespace WirelessAudio.Services.TuneIn.ViewModels 
{
    using System;
    using System.Xml.Linq;
    using System.Collections.ObjectModel;
    using WirelessAudio.Models.SourceModels;
    using WirelessAudio.Services.TuneIn.Models;

    public abstract class TuneInBaseMenuItem :
        SourceMenuItem,
        IDisposable
    {
        protected ObservableCollection<IRadioStation> _radioStations;

        private IRadioStation _selecteRadioStation;
        private bool _isRoot;
        private int _itemsLoaded;
        private int _totalListCount;
        private string _categoryHeader = string.Empty;
        private int _itemsPerPage = 30;
        
        protected TuneInBaseMenuItem(string displayName)
            : base(displayName)
        {
            _radioStations = new ObservableCollection<IRadioStation>();
        }

        /// <summary>
        /// Gets indicates is item Active
        /// </summary>
        public bool IsServiceItemActive { get; set; }

        /// <summary>
        /// Gets radio stations list
        /// </summary>
        public ObservableCollection<IRadioStation> RadioStations
        {
            get { return _radioStations; }
        }

        /// <summary>
        /// Gets or set selected radio station item
        /// </summary>
        public IRadioStation SelecteRadioStation
        {
            get { return _selecteRadioStation; }
            set
            {
                _selecteRadioStation = value;
                OnPropertyChanged("SelecteRadioStation");
            }
        }

        /// <summary>
        /// Gets or set category header string
        /// </summary>
        public string CategoryHeader
        {
            get { return _categoryHeader; }
            set
            {
                _categoryHeader = value;
                OnPropertyChanged("CategoryHeader");
            }
        }

        /// <summary>
        /// Gets or set is root folder
        /// </summary>
        public bool IsRoot
        {
            get { return _isRoot; }
            set
            {
                _isRoot = value;
                OnPropertyChanged("IsRoot");
            }
        }

        /// <summary>
        /// Gets or set loaded count of items
        /// </summary>
        public int ItemsLoaded
        {
            get { return _itemsLoaded; }
            set
            {
                _itemsLoaded = value;
                OnPropertyChanged("ItemsLoaded");
            }
        }

        /// <summary>
        /// Gets or set total count of items
        /// </summary>
        public int TotalListCount
        {
            get { return _totalListCount; }
            set
            {
                _totalListCount = value;
                OnPropertyChanged("TotalListCount");
            }
        }

        /// <summary>
        /// Gets or set loaded items per page
        /// </summary>
        public int ItemsPerPage
        {
            get { return _itemsPerPage; }
            set
            {
                _itemsPerPage = value;
                OnPropertyChanged("ItemsPerPage");
            }
        }

        public virtual void ProcessListResponce(XElement root)
        {
            
        }

        public virtual void Activate(bool isActive)
        {
            IsServiceItemActive = isActive;
        }

        public void Dispose()
        {
        }
    }
}
