/*
 * None is 0 and is the default. Login, Registration and ShowContent follow as 1 to 3.
 */
namespace WirelessAudio.Services._ChiefViewModels
{
    public enum PandoraServiceState
    {
        None,
        Login,
        Registration,
        ShowContent,
    }
}
