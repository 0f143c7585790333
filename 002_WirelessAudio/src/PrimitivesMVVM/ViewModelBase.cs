using System.ComponentModel;
using System.Runtime.Serialization;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// Base class of the view models: raises PropertyChanged and holds the group and surround
    /// flags that every player view model shows. A data contract, so that the playlists derived
    /// from it can be saved.
    /// </summary>
    [DataContract]
    public class ViewModelBase : INotifyPropertyChanged
    {
        public enum SearchWindowState
        {
            Queue,
            GlobalSearch
        }

        private bool _isGroupVisible;
        private bool _isSurroundStatus;
        private bool _isSurroundVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsGroupVisible
        {
            get { return _isGroupVisible; }
            set { _isGroupVisible = value; OnPropertyChanged("IsGroupVisible"); }
        }

        public bool IsSurroundStatus
        {
            get { return _isSurroundStatus; }
            set { _isSurroundStatus = value; OnPropertyChanged("IsSurroundStatus"); }
        }

        public bool IsSurroundVisible
        {
            get { return _isSurroundVisible; }
            set { _isSurroundVisible = value; OnPropertyChanged("IsSurroundVisible"); }
        }
    }
}
