// Test-side form of the WPF alarm model (Models/AlarmModel.cs): only the values RequestsFactoryUic.SetAlarmInfo reads.
namespace WirelessAudio.Models
{
    public class AlarmModel
    {
        public int Id { get; set; }
        public int Hour { get; set; }
        public int Min { get; set; }
        public string Week { get; set; }
        public int Volume { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        public string StationUrl { get; set; }
    }
}
