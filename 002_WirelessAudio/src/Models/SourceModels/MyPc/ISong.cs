/*
 * Song item with settable metadata strings, selection and playing flags, and a read-only
 * IsUrlValid. Length is a string, not a number.
 */
using System.ComponentModel;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    public interface ISong : INotifyPropertyChanged
    {
        string ObjectID { get; set; }
        string Name { get; set; }
        bool IsSelected { get; set; }
        string MenuItemType { get; set; }
        string Title { get; set; }
        string Thumbnail { get; set; }
        string ContentId { get; set; }
        string Artist { get; set; }
        string Album { get; set; }

        string Description { get; set; }
        string Length { get; set; }

        bool IsPlaying { get; set; }

        bool IsUrlValid { get; }
    }
}
