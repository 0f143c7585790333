/*
 * Header row of a category list whose command leaves the current level. It marks the service busy
 * and requests the first page of either the level above or the main browse list. Which of the two
 * it requests depends on the two flags given at construction.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models {
  public class PandoraCategoryHeaderItem : PandoraBaseItem {
    #region CommandProperty
    private ICommand _getUpperRadioListCommand;


    private bool _isRoot;
    private bool _backToRoot;

    /// <summary>
    /// Page size for both requests; each request always starts at index 0.
    /// </summary>
    private const int ITEM_FOR_PAGE = 50;

    public PandoraCategoryHeaderItem(IServiceBase service, string title, bool isRoot, bool backToRoot)
      : base(service, title, string.Empty) {
      _backToRoot = backToRoot;
      _isRoot = isRoot;
    }

    private void GetUpperRadioListExecute() {
      _service.IsBusy = true;
      // Goes up one level only when the header is neither the root nor marked to return to the
      // root. If either flag is set, for example isRoot false and backToRoot true, the main list
      // is requested instead.
      if (!_isRoot && !_backToRoot) {
        _service.SendRequest(RequestsFactoryPandora.GetUpperRadioList(0, ITEM_FOR_PAGE), ActionPriority.Normal);
      } else {
        _service.SendRequest(RequestsFactoryPandora.BrowseMain(0, ITEM_FOR_PAGE), ActionPriority.Normal);
      }
    }

    public ICommand GetUpperRadioListCommand {
      get { return _getUpperRadioListCommand ?? (_getUpperRadioListCommand = new STARelayCommand((e) => GetUpperRadioListExecute())); }
    }
    #endregion
  }
}
