// What the linked Explore tab names from the app's playlist windows (WPF), which the tests don't compile.
namespace WirelessAudio.Views.PlayListWindow
{
    /// <summary>The playlist picker: Explore shows it bound to itself, and its OK passes it back with the playlist chosen.</summary>
    public class _7DigitalPlayListWindow : System.Windows.Window
    {
        public object DataContext { get; set; }
    }

    /// <summary>The new-playlist window, shown the same way.</summary>
    public class CreatePlayListWindow : System.Windows.Window
    {
        public object DataContext { get; set; }
    }
}
