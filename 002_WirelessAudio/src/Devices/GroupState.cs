/*
 * Three group states. None is 0 and is therefore the default.
 */
namespace WirelessAudio.Devices
{
    public enum GroupState
    {
        None,
        IsBusy,
        LostMaster
    }
}
