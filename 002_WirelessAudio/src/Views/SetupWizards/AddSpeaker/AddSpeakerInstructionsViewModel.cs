/*
 * Supplies the text and images of the add-speaker instruction slide, plus the command that moves
 * on to the search slide. The constructor reads the wizard section and the speaker type from the
 * shared connection model once. From them it fills four string properties that the slide binds to.
 * The command then navigates forward through the navigation service held by the base class.
 */
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    public class AddSpeakerInstructionsViewModel : BaseSlideViewModel
    {
        public AddSpeakerInstructionsViewModel(ViewModelBase connectionModel, INavigationService navigationService)
            : base(connectionModel, navigationService)
        {
            // Runs during construction so the properties hold their values before the view reads
            // them; they raise no change notification, so later changes to the connection model do
            // not reach the slide.
            InitializeView();
        }

        // Bindable properties that conditionally provide the slide text
        public string LeftParagraph { get; set; }
        /// <summary>
        /// All four text and image properties stay null when the wizard section is neither
        /// NewSpeaker nor ExistingSpeaker.
        /// </summary>
        public string RightParagraph { get; set; }

        // Bindable properties that conditionally provide the slide image
        public string LeftImageResourceKey { get; set; }
        public string RightImageResourceKey { get; set; }

        #region COMMAND PROPERTIES

        private ICommand _commandResolveNavigate;
        /// <summary>
        /// Command property for resolving the slide's navigation request
        /// </summary>
        public ICommand CommandResolveNavigate
        {
            get
            {
                // Built on first read and then reused, so every binding to the command shares one
                // instance.
                return _commandResolveNavigate ?? (_commandResolveNavigate = new Command(OnExecuteCommandResolveNavigate));
            }
        }

        private void OnExecuteCommandResolveNavigate(object obj)
        {
            Navigate(SlideTypes.AddSpeaker_SearchSlide);
        }

        #endregion

        #region VALIDATOR METHODS
        /// <summary>
        /// Get the necessary content for the UI text boxes
        /// </summary>
        private void InitializeView()
        {
            // Only the NewSpeaker and ExistingSpeaker sections are handled here; any other section
            // leaves the slide without text or images.
            if (ConnectionModel.WizardSections == EWizardSections.NewSpeaker)
            {
                // Any speaker type other than Linkmate or Soundbar takes the default case, with
                // the M5M7 texts.
                switch (ConnectionModel.SpeakerType)
                {
                    case ESpeakerType.Linkmate:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_Linkmate_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_Linkmate_P2;
                        this.LeftImageResourceKey = "initialsetup_single_linkmate_11";
                        this.RightImageResourceKey = "initialsetup_guide_linkmate_04";
                        break;
                    case ESpeakerType.Soundbar:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_Soundbar_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_Soundbar_P2;
                        this.LeftImageResourceKey = "initialsetup_guide_soundbar_03";
                        this.RightImageResourceKey = "initialsetup_guide_soundbar_04";
                        break;
                    default:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_M5M7_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_M5M7_P2;
                        this.LeftImageResourceKey = "initialsetup_guide_03";
                        this.RightImageResourceKey = "initialsetup_guide_04";
                        break;
                }
            }
            else if (ConnectionModel.WizardSections == EWizardSections.ExistingSpeaker)
            {
                // Same choice as for a new speaker but with the existing-speaker texts; the
                // Linkmate images match the new-speaker case, while Soundbar and the default case
                // use a different left image.
                switch (ConnectionModel.SpeakerType)
                {
                    case ESpeakerType.Linkmate:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_Existing_Linkmate_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_Existing_Linkmate_P2;
                        this.LeftImageResourceKey = "initialsetup_single_linkmate_11";
                        this.RightImageResourceKey = "initialsetup_guide_linkmate_04";
                        break;
                    case ESpeakerType.Soundbar:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_Existing_Soundbar_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_Existing_Soundbar_P2;
                        this.LeftImageResourceKey = "initialsetup_single_soundbar_11";
                        this.RightImageResourceKey = "initialsetup_guide_soundbar_04";
                        break;
                    default:
                        this.LeftParagraph = Common.InitialSetup_Add_Speaker_Existing_M5M7_P1;
                        this.RightParagraph = Common.InitialSetup_Add_Speaker_Existing_M5M7_P2;
                        this.LeftImageResourceKey = "initialsetup_single_11";
                        this.RightImageResourceKey = "initialsetup_guide_04";
                        break;
                }
            }
        }

        #endregion
    }
}
