/*
 * Settable Title and Content, with change notification from IModelBase.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models
{
    public interface IPopUpModel : IModelBase
    {
        string Title { get; set; }

        string Content { get; set; }
    }
}
