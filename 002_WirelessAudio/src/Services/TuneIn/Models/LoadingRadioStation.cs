/*
 * A bare IRadioStation with plain auto-properties and no change notification. The browser view
 * model appends one shared instance as a placeholder row while a further page is requested, and
 * removes it when the reply arrives.
 */
namespace WirelessAudio.Services.TuneIn.Models
{
    using WirelessAudio.Models.Enums;
    using System.Windows.Input;

    public class LoadingRadioStation : IRadioStation
    {
        public int Id { get; set; }

        public string MediaId { get; set; }

        public string Thumbnail { get; set; }

        public string StationName { get; set; }

        public string MusicGenre { get; set; }

        public string MenuItemType { get; set; }

        public TuneInKind Kind { get; set; }

        public bool IsPlaying { get; set; }

        public bool IsRootFolder { get; set; }

        public bool IsFavorite { get; set; }

        public ICommand ItemSelectCommand { get; private set; }

        public bool IsSelected { get; set; }
    }
}
