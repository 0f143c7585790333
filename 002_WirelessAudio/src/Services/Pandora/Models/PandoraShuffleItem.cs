/*
 * A Pandora menu entry with a thumbnail, whose command asks the service to play the item
 * identified by its content id.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models
{
    public class PandoraShuffleItem : PandoraBaseItem
    {
        private ICommand _shuffleCommand;
        private string _thumbnailSource = string.Empty;

        public PandoraShuffleItem(IServiceBase service, string title, string imgSource, string contentId) :
            base(service, title, contentId)
        {
            _thumbnailSource = imgSource;
        }

        private void ShuffleExecute()
        {
            // The content id must parse as an integer, or int.Parse throws when the command runs;
            // for example, "42" sends SetPlaySelect(42).
            _service.SendRequest(RequestsFactoryPandora.SetPlaySelect(int.Parse(_contentId)));
        }

        public string Thumbnail
        {
            get { return _thumbnailSource; }
        }

        public ICommand ShuffleCommand
        {
            get
            {
                // Built once on first read; the command parameter is ignored.
                return _shuffleCommand ?? (_shuffleCommand = new RelayCommand(e => ShuffleExecute()));
            }
        }
    }
}
