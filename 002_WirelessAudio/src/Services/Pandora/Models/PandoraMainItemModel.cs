/*
 * Station entry for the main list, holding a thumbnail, a shared flag and a selection state.
 * Choosing the entry runs ItemSelectCommand, which sends a play request for its content id.
 * Changing IsSelected raises change notification and then runs the optional check command supplied
 * by the owner, so the owner hears of every selection change.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models {
  public class PandoraMainItemModel : PandoraBaseItem {
    #region Fields
    private string _thumbnailSource = string.Empty;
    private bool _isSelected;
    private ICommand _checkOneCommand;
    #endregion

    #region CommandProperty
    private bool _isSharedStation;
    private ICommand _playCommand;
    #endregion

    /// <summary>
    /// Only shared equal to 1 marks the station as shared; 0 or any other value leaves it false.
    /// </summary>
    public PandoraMainItemModel(string title, string thumbnailSource, int shared, string contentId, IServiceBase service, ICommand CheckOneCommand = null)
      : base(service, title, contentId) {
      _thumbnailSource = thumbnailSource;
      _checkOneCommand = CheckOneCommand;
      if (shared == 1) {
        _isSharedStation = true;
      }
    }

    protected virtual void PlayExecute() {
      _service.SendRequest(RequestsFactoryPandora.SetPlaySelect(int.Parse(_contentId)), ActionPriority.Normal);
    }

    #region Properties
    public string Thumbnail {
      get { return _thumbnailSource; }
    }

    public bool IsSelected {
      get { return _isSelected; }
      // The notification fires even when the value is unchanged. The check command runs after it
      // with a null parameter, so the owner already sees the new value.
      set {
        _isSelected = value;
        OnPropertyChanged("IsSelected");
        if (_checkOneCommand != null) {
          _checkOneCommand.Execute(null);
        }
      }
    }

    public bool IsSharedStation {
      get { return _isSharedStation; }
      set {
        _isSharedStation = value;
        OnPropertyChanged("IsSharedStation");
      }
    }

    /// <summary>
    /// Stored in _playCommand and built on first use. Because PlayExecute is virtual, a subclass
    /// changes what selecting the entry sends.
    /// </summary>
    public ICommand ItemSelectCommand {
      get { return _playCommand ?? (_playCommand = new RelayCommand((e) => PlayExecute())); }
    }
    #endregion
  }
}
