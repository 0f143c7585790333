/*
 * My is 0 and Speaker is 1. IRadioStation.Kind uses this type.
 */
namespace WirelessAudio.Models.Enums
{
    public enum TuneInKind
    {        
         My,
         Speaker        
    }
}
