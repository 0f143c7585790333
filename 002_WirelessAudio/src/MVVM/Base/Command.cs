using System;
using WirelessAudio.PrimitivesMVVM;

namespace MVVM.Base
{
    /// <summary>
    /// The command of the media-server views: a RelayCommand under the name they use.
    /// </summary>
    public class Command : RelayCommand
    {
        public Command(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
