using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Models.Enums;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.UserControls.Player
{
    /// <summary>
    ///     This interface allow to control different view and viewmodel to be control with commons methods even when they are different
    /// </summary>
    public interface ICommonPlayer
    {
        /// <summary>
        ///     This method is used to update player info.
        /// </summary>
        /// <param name="data"></param>
        void GetPlayerInfo(XElement data);
        ICommand PlayCommand { get; }

        string ServiceName { get; }

        /// <summary>
        ///     PlayStatus property.
        /// </summary>
        PlayStatuses PlayStatus { get; set; }

        /// <summary>
        ///     Title property.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        ///     Artist property.
        /// </summary>
        string Artist { get; set; }

        /// <summary>
        ///     TrackPosition property.
        /// </summary>
        int TrackPosition { get; set; }

        /// <summary>
        ///     VolumeViewModel property.
        /// </summary>
        IVolumeViewModel VolumeViewModel { get; set; }

        PlayStatuses TargetPlayStatus { get; }


        bool IsBusy { get; set; }
        bool IsSurroundStatus { get; set; }
        bool IsSurroundVisible { get; set; }
        bool IsGroupVisible { get; set; }
        bool IsGrouped { get; set; }

        bool IsPlayListVisible { get; set; }
    }
}
