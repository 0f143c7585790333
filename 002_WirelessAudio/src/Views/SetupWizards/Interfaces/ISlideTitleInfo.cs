/*
 * Title data for a wizard slide: section title, progress circle count and the selected circle.
 */
namespace WirelessAudio.Views.SetupWizards.Interfaces
{
    public interface ISlideTitleInfo
    {
        int IndexOfSelectedCircle { get; }
        int NumberOfCirclesInProgressbar { get; }
        string SectionTitle { get; }

        bool ShowSecondaryTitle { get; }
    }
}
