/*
 * Category list entry with two commands. One plays the entry; the other marks the service busy and
 * requests the first 15 items listed under it. Both parse the stored content id with int.Parse, so
 * a non-numeric id makes the command throw.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models {
  public class PandoraCategoryItem : PandoraBaseItem {
    #region CommandProperty
    private ICommand _playCommand;
    private ICommand _getSelectedRadioListCommand;
    #endregion

    public PandoraCategoryItem(IServiceBase service, string title, string contentId)
      : base(service, title, contentId) {
    }

    /// <summary>
    /// Virtual, so a subclass can replace what playing sends. Unlike browsing, this path leaves
    /// IsBusy unchanged.
    /// </summary>
    protected virtual void PlayExecute() {
      _service.SendRequest(RequestsFactoryPandora.SetPlaySelect(int.Parse(_contentId)), ActionPriority.Normal);
    }

    private void GetSelectedRadioListExecute() {
      _service.IsBusy = true;
      _service.SendRequest(RequestsFactoryPandora.GetSelectRadioList(int.Parse(_contentId), 0, 15), ActionPriority.Normal);

    }

    public ICommand PlayCommand {
      get { return _playCommand ?? (_playCommand = new RelayCommand(e => PlayExecute())); }
    }

    public ICommand GetSelectedRadioListCommand {
      get { return _getSelectedRadioListCommand ?? (_getSelectedRadioListCommand = new STARelayCommand(e => GetSelectedRadioListExecute())); }
    }
  }
}
