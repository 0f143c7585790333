/*
 * Minimal WPF and pop-up types so that the view-model code compiles and runs in tests. Window
 * records a Close call in Closed, which lets a test see that a command closed it. The Dispatcher
 * runs each delegate at once on the calling thread, so work sent to the UI thread finishes before
 * the call returns. The pop-up methods do nothing.
 */
using System;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;

// What EqualizerSpeakerViewModel (and FoldersModel, Anghami's Explore tab, 8tracks' mix row) name from WPF and from the app's pop-ups, which the tests don't compile.
namespace System.Windows
{
    public class Window
    {
        /// <summary>
        /// Only Close sets this, and EqualizerTests checks it after CloseCommand.
        /// </summary>
        public bool Closed { get; private set; }
        public void Close() => Closed = true;
        /// <summary>
        /// Every dialog reads as dismissed.
        /// </summary>
        public bool? ShowDialog() => false;
    }

    public class Application
    {
        public static Application Current { get; } = new Application();
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }
}

namespace System.Windows.Threading
{
    /// <summary>Runs what is handed to it at once, on the caller's thread.</summary>
    public class Dispatcher
    {
        /// <summary>
        /// DynamicInvoke runs the delegate synchronously, and any exception it throws comes out
        /// wrapped in a TargetInvocationException.
        /// </summary>
        public object BeginInvoke(Delegate method, params object[] args) => method.DynamicInvoke(args);
        public object Invoke(DispatcherPriority priority, Delegate method) => method.DynamicInvoke();
        public object BeginInvoke(DispatcherPriority priority, Delegate method) => method.DynamicInvoke();
    }

    public enum DispatcherPriority { Normal = 9, Send = 10 }
}

namespace WirelessAudio.Views.PopUp
{
    public class AddEqualizer : System.Windows.Window
    {
        public AddEqualizer(int presetlistcount, int addEqCount, string title, ISpeakerCommunicator communicator) { }
    }
}

namespace WirelessAudio.Models
{
    public class PopUpModel
    {
        public PopUpModel(string title, string content) { }
    }
}

namespace WirelessAudio.Helpers
{
    public static class PopUpFactory
    {
        public static void CreateQuestionDialogPopUp(PopUpModel model, EPopUpActions actions, Action onOk, Action onCancel) { }
        public static void CreateMessagePopUp(PopUpModel model, EPopUpActions actions, Action okAction = null) { }
        public static void ToastMessage(string message, int TimeOut = 6000, int h = 440, int w = 160) { }
    }
}
