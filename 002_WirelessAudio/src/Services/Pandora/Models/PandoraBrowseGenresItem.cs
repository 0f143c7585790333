/*
 * List item whose command asks the device for genre stations. It marks the service busy, sets
 * IsNotStations on the owning view model, then queues the request at normal priority. The service
 * passed in is expected to be a PandoraSourceViewModel, since the cast result is used directly.
 * The command is created on first access and reused afterwards.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models {
  internal class PandoraBrowseGenresItem : PandoraBaseItem {
    #region CommandProperty
    private ICommand _getGenresListCommand;

    public PandoraBrowseGenresItem(IServiceBase service)
      : base(service, string.Empty, string.Empty) {
    }

    private void GetGenresListExecute() {
      _service.IsBusy = true;
      var pandoraVm = _service as PandoraSourceViewModel;
      pandoraVm.IsNotStations = true;
      _service.SendRequest(RequestsFactoryPandora.GetGenreStations(), ActionPriority.Normal);
    }

    public ICommand GetGenresListCommand {
      get { return _getGenresListCommand ?? (_getGenresListCommand = new STARelayCommand((e) => GetGenresListExecute())); }
    }
    #endregion
  }
}
