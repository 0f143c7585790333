using System;

// What the linked discovery sources name from WPF or from app areas the tests don't compile.
namespace System.Windows.Input
{
    /// <summary>RelayCommand hooks its CanExecuteChanged here; nothing requeries in the tests.</summary>
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;
        public static void InvalidateRequerySuggested() { }
    }
}

namespace System.Windows.Controls { }
namespace WirelessAudio.Devices { }
namespace WirelessAudio.Services._ServiceBase { }
namespace WirelessAudio.ViewModels { }
namespace WirelessAudio.Services._Helpers { }
