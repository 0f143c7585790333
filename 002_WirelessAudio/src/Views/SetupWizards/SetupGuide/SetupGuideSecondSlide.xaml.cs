/*
 * Code-behind for the second setup-guide slide; it loads its XAML layout and reports its place in
 * a three-circle progress bar through ISlideTitleInfo.
 */
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SetupGuide
{
	/// <summary>
	///     Логика взаимодействия для SetupGuideSecondSlide.xaml
	/// </summary>
	public partial class SetupGuideSecondSlide 
        : ISlideTitleInfo
    {
		public SetupGuideSecondSlide()
		{
			InitializeComponent();
		}
	    /// <summary>
	    /// Indexes are zero-based: 1 marks the second of the three circles, and the third slide
	    /// reports 2.
	    /// </summary>
	    public int IndexOfSelectedCircle
	    {
	        get
	        {
	            return 1;
	        }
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
