/*
 * Base menu entry for Pandora items. It keeps the service that subclasses send requests through,
 * the title (also passed to SourceMenuItem) and a content id.
 */
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Pandora.Models
{
    public class PandoraBaseItem : WirelessAudio.Models.SourceModels.SourceMenuItem
    {
        /// <summary>
        /// Protected so subclasses can send requests through it.
        /// </summary>
        protected IServiceBase _service;

        protected string _title;
        protected string _contentId;
        private string _highlight = string.Empty;

        public PandoraBaseItem(IServiceBase service, string title, string contentId): base(title)
        {
            _service = service;
            _title = title;
            _contentId = contentId;
        }

        public string Title { get { return _title; } }

        public string Highlight
        {
            get { return _highlight; }
            // Only stores the value and raises no change notification.
            set{ _highlight = value; }
        }

        public string ContentId { get { return _contentId; } }
    }
}
