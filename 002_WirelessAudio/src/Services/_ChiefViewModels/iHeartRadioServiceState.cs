/*
 * The same four members in the same order as PandoraServiceState. None is the default.
 */
namespace WirelessAudio.Services._ChiefViewModels
{
    // ReSharper disable once InconsistentNaming
    public enum iHeartRadioServiceState
    {
        None,
        Login,
        Registration,
        ShowContent,
    }
}
