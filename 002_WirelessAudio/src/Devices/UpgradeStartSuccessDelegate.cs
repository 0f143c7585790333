/*
 * Parameterless callback that carries no speaker data and no result data.
 */
namespace WirelessAudio.Devices
{
    public delegate void UpgradeStartSuccessDelegate();
}
