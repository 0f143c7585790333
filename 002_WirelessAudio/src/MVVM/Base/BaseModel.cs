/*
 * Lets subclasses raise PropertyChanged by name; the handler is copied to a local first, so an
 * unsubscribe between the null check and the call cannot cause a NullReferenceException.
 */
using System.ComponentModel;

namespace MVVM.Base
{
    /// <summary>
    /// INotifyPropertyChanged base of the media-server models.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
