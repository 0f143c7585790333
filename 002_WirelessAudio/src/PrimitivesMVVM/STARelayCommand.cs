using System;
using WirelessAudio.Helpers.DispatcherWrapper;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// A RelayCommand that runs on the UI thread: XSTARelayCommand without the xml response check.
    /// </summary>
    public class STARelayCommand : RelayCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="STARelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The status logic.</param>
        /// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
        public STARelayCommand(Action<Object> execute, Predicate<Object> canExecute = null)
            : base(execute, canExecute)
        {
        }

        public override void Execute(object parameter) { _execute.STASyncInvoke(parameter); }
    }
}
