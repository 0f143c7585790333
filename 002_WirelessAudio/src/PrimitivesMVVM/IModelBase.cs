/*
 * Base change event. Handlers receive a single string argument.
 */
using System;

namespace WirelessAudio.PrimitivesMVVM
{
    public interface IModelBase
    {
        event Action<string> ModelPropertyChanged;
    }
}
