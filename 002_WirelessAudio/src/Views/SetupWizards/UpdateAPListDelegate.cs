namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// Forward declaration of a delegate in which the UI is updated.
    /// </summary>
    /// <remarks>This delegate is the first step done by the SpeakerCommunicator in order to run code in a thread in the UI context.</remarks>
    public delegate void UpdateAPListDelegate();
}
