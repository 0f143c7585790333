/*
 * Search result entry that reuses the main station item but behaves differently when selected. It
 * marks the service busy and asks the device to create a new station from its content id instead
 * of playing it. It also keeps the media id and category it was found under, and it is never
 * shared because the base receives 0.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models {
  public class PandoraCategorySubItem : PandoraMainItemModel {
    #region Fields
    private string _mediaId;
    private string _category = string.Empty;
    #endregion

    #region Properties
    public string MediaId {
      get { return _mediaId; }
    }

    public string Category {
      get { return _category; }
    }


    #endregion

    public PandoraCategorySubItem(string title, string thumbnailSource, string contentId, string mediaId, string category, IServiceBase service)
      : base(title, thumbnailSource, 0, contentId, service) {
      _mediaId = mediaId;
      _category = category;
    }

    protected override void PlayExecute() {
      _service.IsBusy = true;
      _service.SendRequest(RequestsFactoryPandora.SetCreateNewStation(int.Parse(ContentId)), ActionPriority.Normal);
    }
  }
}
