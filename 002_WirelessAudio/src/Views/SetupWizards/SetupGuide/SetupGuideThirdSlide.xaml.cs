/*
 * Code-behind for the third setup-guide slide; it loads its XAML layout and reports the last
 * position in a three-circle progress bar, with its own Title as the section title.
 */
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SetupGuide
{
	/// <summary>
	///     Логика взаимодействия для SetupGuideThirdSlide.xaml
	/// </summary>
	public partial class SetupGuideThirdSlide
        : ISlideTitleInfo
    {
		public SetupGuideThirdSlide()
		{
			InitializeComponent();
		}
	    /// <summary>
	    /// 2 is the last zero-based index when there are 3 circles.
	    /// </summary>
	    public int IndexOfSelectedCircle
	    {
	        get { return 2; }
	    }
	    public int NumberOfCirclesInProgressbar
	    {
	        get
	        {
	            return 3;
	        }
	    }
	    public string SectionTitle
	    {
	        get
	        {
	           return Title;
	        }
	    }
	    public bool ShowSecondaryTitle
	    {
	        get
	        {
	            return false;
	        }
	    }
	}
}
