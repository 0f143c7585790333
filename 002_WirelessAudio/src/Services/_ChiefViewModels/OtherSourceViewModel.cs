/*
 * Holds a pseudo-service entry for other music sources. It has no communicator and no service id.
 * It wraps a SourceSpeakerViewModel and exposes one lazily created select command, which opens
 * that speaker's input-source window.
 */
using System.Windows.Input;

using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.ViewModels;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class OtherSourceViewModel : ServiceBaseViewModel
    {
        private SourceSpeakerViewModel _srcSpkVM;
        private ICommand _itemSelectCommand;

        public OtherSourceViewModel(SourceSpeakerViewModel srcSpkVM)
            : base(null, 0)
        {
            _srcSpkVM = srcSpkVM;
            // Name and title both come from the same localized resource string.
            _serviceName = Common.HTS_SID_OTHER_MUSIC_SOURCES;
            _serviceTitle = Common.HTS_SID_OTHER_MUSIC_SOURCES;
        }
        public SourceSpeakerViewModel SourceSpkViewModel
        {
            get { return _srcSpkVM; }
        }
        public ICommand ItemSelectCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                return _itemSelectCommand ?? (_itemSelectCommand = new RelayCommand(p =>
                     OnCollapsed()));
            }
        }
        private void OnCollapsed()
        {
            _srcSpkVM.ShowSourceWindow();
        }


    }
}
