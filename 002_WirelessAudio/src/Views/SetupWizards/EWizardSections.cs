using System;

namespace WirelessAudio.Views.SetupWizards
{
    public enum EWizardSections
    {
        /// <summary>New Speaker</summary>
        NewSpeaker,
        /// <summary>Existing Speaker</summary>
        ExistingSpeaker,
        /// <summary>Single Speaker Setup</summary>
        SingleSpeakerSetup
    }
}
