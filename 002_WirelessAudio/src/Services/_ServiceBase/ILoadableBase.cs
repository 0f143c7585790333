/*
 * One settable IsBusy flag, which IServiceBase inherits.
 */
namespace WirelessAudio.Services._ServiceBase
{
    public interface ILoadableBase
    {
        bool IsBusy { get; set; }
    }
}
