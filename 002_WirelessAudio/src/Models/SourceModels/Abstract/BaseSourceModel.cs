/*
 * Base for source models. The source id, display name and image path are fixed by the constructor
 * in readonly fields. Sign status, index, enabled and signed-in state can change and raise model
 * change events. Only Enabled skips the event when the value is unchanged; the others raise it on
 * every assignment.
 */
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.Abstract
{
    public abstract class BaseSourceModel : ModelBase, ISourceModel
    {
        private readonly string _displayName;
        private readonly string _imagePath;
        private readonly ESourceId _sourceId;
        private bool _enabled;

        private ESignStatus _signStatus;
        private int _index;
        private bool _isSignIn;



        /// <summary>
        /// Subclasses must pass all four values. The enabled value given here raises no event,
        /// since the field is set directly rather than through the Enabled setter.
        /// </summary>
        protected BaseSourceModel(ESourceId sourceId, string displayName, string imagePath, bool enabled)
        {
            _displayName = displayName;
            _sourceId = sourceId;
            _enabled = enabled;
            _imagePath = imagePath;
        }

        public ESignStatus SignStatus
        {
            get { return _signStatus; }
            set
            {
                _signStatus = value;
                OnModelPropertyChanged("SignStatus");
            }
        }

        /// <summary>
        /// Has no setter, so a source's displayed name stays fixed after creation.
        /// </summary>
        public string DispalyName
        {
            get { return _displayName; }
        }

        public string DispalyImage
        {
            get { return _imagePath; }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnModelPropertyChanged("Index");
            }
        }

        public ESourceId SourceId
        {
            get { return _sourceId; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                OnModelPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// ServiceId raises no change event.
        /// </summary>
        public int ServiceId { get; set; }

        public bool IsSignIn
        {
            get
            {
                return _isSignIn;
            }
            set
            {
                _isSignIn = value;
                OnModelPropertyChanged("IsSignIn");
            }
        }
    }
}
