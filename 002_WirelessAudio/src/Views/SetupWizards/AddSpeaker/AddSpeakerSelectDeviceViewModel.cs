/*
 * Backs the device selection slide of the add-speaker wizard with one command, whose target slide
 * depends on the wizard section held in the connection model.
 */
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;


namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    public class AddSpeakerSelectDeviceViewModel : BaseSlideViewModel
    {
        public AddSpeakerSelectDeviceViewModel(ViewModelBase connectionModel, INavigationService navigationService)
            : base(connectionModel, navigationService)
        {
        }


        #region COMMAND PROPERTIES

        private ICommand _commandResolveNavigate;
        /// <summary>
        /// Command property for resolving the slide's navigation request
        /// </summary>
        public ICommand CommandResolveNavigate
        {
            // Created on first read and reused afterwards.
            get { return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate)); }
        }

        private void OnExecuteCommandResolveNavigate(object obj)
        {
            // NewSpeaker and ExistingSpeaker continue to the add-speaker instructions; any other
            // section goes to the single-speaker connection choice, passing this slide's type as
            // the navigation argument.
            switch (ConnectionModel.WizardSections)
            {
                case EWizardSections.NewSpeaker:
                case EWizardSections.ExistingSpeaker:
                    Navigate(SlideTypes.AddSpeaker_InstructionsSlide);
                    break;

                default:
                    Navigate(SlideTypes.SingleSpeaker_ConnectionChoice, SlideTypes.AddSpeaker_SelectDeviceSlide);
                    break;
            }            
        }

        #endregion
    }
}
