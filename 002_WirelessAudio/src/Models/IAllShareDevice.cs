/*
 * Settable Uuid and Name, with change notification through IModelBase.ModelPropertyChanged.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models
{
    public interface IAllShareDevice : IModelBase
    {
        string Uuid { get; set; }
        string Name { get; set; }
    }
}
