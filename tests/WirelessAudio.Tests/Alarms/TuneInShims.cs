using System;
using WirelessAudio.PrimitivesMVVM;

// What the linked TuneIn browser names from areas the tests don't compile (the UI-thread command; BaseMenuItem is linked by Links.Streaming.props).
namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>The app's STARelayCommand runs on the UI thread; there is none here.</summary>
    public class STARelayCommand : RelayCommand
    {
        public STARelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute) { }
    }
}

namespace WirelessAudio.Views.TutorialView
{
    /// <summary>The tutorial's WPF window; its view model only closes it.</summary>
    public class TutorialView
    {
        public void Close() { }
    }
}
