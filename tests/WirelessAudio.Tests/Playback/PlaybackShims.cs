using System;
using System.Windows.Input;

// What the linked playback sources name from app areas the tests don't compile.
namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>The reply command BasePlaylistViewModel registers; the app's one hands on to the UI thread and shows errors.</summary>
    public class XSTARelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        public XSTARelayCommand(Action<object> execute) { _execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
    }
}
