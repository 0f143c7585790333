/*
 * Base of the entries of a source's menu (the tabs of a service or of My PC): the name shown.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels
{
    public class SourceMenuItem : ViewModelBase
    {
        private readonly string _displayName;

        public SourceMenuItem(string name)
        {
            _displayName = name;
        }

        public string DisplayName
        {
            get { return _displayName; }
        }
    }
}
