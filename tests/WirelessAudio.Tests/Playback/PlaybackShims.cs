using System;
using System.Windows.Input;

// What the linked playback sources name from app areas the tests don't compile.
namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>The reply command BasePlaylistViewModel (and the Explore tab) registers; the app's one hands on to the UI thread and shows errors.</summary>
    public class XSTARelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        public XSTARelayCommand(Action<object> execute) { _execute = execute; }
        public XSTARelayCommand(Action<System.Xml.Linq.XElement> execute, Predicate<object> canExecute = null) { _execute = p => execute((System.Xml.Linq.XElement)p); }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
    }
}

// What UsbPlayerViewModel.IsPlayListVisible names (the queue pane of the current speaker); the tests never set it.
namespace WirelessAudio
{
    public static class ApplicationResources
    {
        public static object FindResource(this System.Windows.Application application, object key) => null;
    }
}

namespace WirelessAudio.Helpers
{
    public class SpeakerLocator
    {
        public object CurrentSpeaker { get; set; }
    }
}

namespace WirelessAudio.Devices
{
    public class BaseSpeakerViewModel
    {
        public void ChangeQueueVisibility() { }
    }
}
