/*
 * Holds what a pop-up shows (model, type, the buttons that close it) and the actions its buttons
 * run; a button without an action only closes the pop-up (as its close flags say).
 */
using System;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Controllers.PopUp
{
    /// <summary>
    /// Each button method runs its action only when one was supplied; closing the pop-up is left to
    /// whoever reads CloseFlags.
    /// </summary>
    public class PopUpController : IPopUpController
    {
        private readonly Action _okAction;
        private readonly Action _cancelAction;
        private readonly Action _yesAction;
        private readonly Action _noAction;
        private readonly Action _saveAction;

        /// <summary>
        /// These are set only by the constructor, so a controller stays fixed to one pop-up's
        /// content, type and close buttons.
        /// </summary>
        public IPopUpModel Data { get; private set; }
        public EPopUpType PopUpType { get; private set; }
        public EPopUpActions CloseFlags { get; private set; }

        /// <summary>
        /// Every action defaults to null, so a caller passes only the buttons its pop-up type
        /// shows.
        /// </summary>
        public PopUpController(IPopUpModel data, EPopUpType popUpType, EPopUpActions closeFlags, Action okAction = null,
            Action cancelAction = null, Action yesAction = null, Action noAction = null, Action saveAction = null)
        {
            Data = data;
            PopUpType = popUpType;
            CloseFlags = closeFlags;
            _okAction = okAction;
            _cancelAction = cancelAction;
            _yesAction = yesAction;
            _noAction = noAction;
            _saveAction = saveAction;
        }

        /// <summary>
        /// The action runs synchronously on the caller's thread, so any exception it throws reaches
        /// the caller.
        /// </summary>
        public void OkAction()
        {
            if (_okAction != null) _okAction();
        }

        public void CancelAction()
        {
            if (_cancelAction != null) _cancelAction();
        }

        public void SaveAction()
        {
            if (_saveAction != null) _saveAction();
        }

        public void YesAction()
        {
            if (_yesAction != null) _yesAction();
        }

        public void NoAction()
        {
            if (_noAction != null) _noAction();
        }
    }
}
