/*
 * Popup controller with read-only data, type and CloseFlags, an EPopUpActions flags value, and one
 * void method per button action.
 */
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Controllers.PopUp
{
    public interface IPopUpController
    {
        IPopUpModel Data { get; }
        EPopUpType PopUpType { get; }
        EPopUpActions CloseFlags { get; }

        void OkAction();
        void CancelAction();
        void SaveAction();
        void YesAction();
        void NoAction();
    }
}
