namespace WirelessAudio.Views.SetupWizards
{
     public enum EWizardNavigateRequest
     {   /// <summary>Navigation request for go to main app.</summary>
         GoToApp,
         GoToDMS,
         SpeakerFound
     }
}
