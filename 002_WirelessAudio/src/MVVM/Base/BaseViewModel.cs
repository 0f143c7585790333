namespace MVVM.Base
{
    /// <summary>
    /// INotifyPropertyChanged base of the media-server view models.
    /// </summary>
    public class BaseViewModel : BaseModel
    {
    }
}
