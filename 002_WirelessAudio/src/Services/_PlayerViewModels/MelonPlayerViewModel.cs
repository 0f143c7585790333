/*
 * Extends the Rhapsody player view model so it can handle the device's repeat-mode replies. The
 * constructor registers a lazily created command under the "RepeatMode" key through the inherited
 * RegisterCallBack. On an "ok" result the reply's repeatmode value is copied into the inherited
 * RepeatMode property; otherwise its errmessage is shown in a notice popup.
 */
using System;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    internal class MelonPlayerViewModel : RhapsodyPlayerViewModel
    {
        private ICommand _repeatModeResponseCommand;

        public MelonPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName) : base(volumeViewModel, serviceName)
        {
            // Registering in the constructor lets replies that arrive for this instance reach the
            // handler.
            RegisterCallBack("RepeatMode", RepeatModeResponseCommand);
        }

        public ICommand RepeatModeResponseCommand
        {
            get { return _repeatModeResponseCommand ?? (_repeatModeResponseCommand = new RelayCommand(ExecuteRepeatModeResponseCommand)); }
        }
        private void ExecuteRepeatModeResponseCommand(object obj)
        {
            var element = obj as XElement;

            var response = XmlServiceHelper.GetElementAttrValue(element, "response", "result");

            // The comparison is exact and case-sensitive, so any result other than "ok" takes the
            // error branch.
            if (String.Compare(response, "ok") == 0)
            {
                RepeatMode = XmlServiceHelper.GetIntValue(element, "repeatmode");
            }
            else
            {
                var message = XmlServiceHelper.GetElementValue(element, "errmessage");
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, message));
            }
        }
    }
}
