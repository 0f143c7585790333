using System.Timers;
using System.Windows;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models.Enums;
using System.Media;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using MVVM.Base;
using IoC;

namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// The model of data describing the represenation of AddSpeakerSlide.xaml
    /// </summary>
    public class AddSpeakerViewModel : BaseSlideViewModel
    {
        /// <summary>
        /// Creates the instance of AddSpeakerViewModel
        /// </summary>
        /// <param name="connectionModel">The object of ConnectionModel</param>
        /// <param name="navigationService">The object of NavigationService</param>
        public AddSpeakerViewModel(ViewModelBase connectionModel, INavigationService navigationService)
            : base(connectionModel, navigationService)
        {
        }

        /// <summary>
        /// Gets or sets WizardSections value
        /// </summary>
        public EWizardSections WizardSections
        {
            get
            {
                return ConnectionModel.WizardSections;
            }
            set
            {
                ConnectionModel.WizardSections = value;
                ConnectionModel.IsHubAvailable = (value != EWizardSections.SingleSpeakerSetup);
            }
        }
    }
}
