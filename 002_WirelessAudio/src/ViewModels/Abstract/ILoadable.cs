/*
 * Lets callers switch an object into or out of a busy state.
 */
namespace WirelessAudio.ViewModels.Abstract
{
    public interface ILoadable
    {
        void Busy(bool isBusy);
    }
}
