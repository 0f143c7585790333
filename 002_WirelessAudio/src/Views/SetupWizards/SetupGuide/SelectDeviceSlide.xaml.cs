/*
 * Code-behind for the device-selection slide of the setup guide; it loads its XAML layout and
 * reports fixed ISlideTitleInfo values, with no progress circles and no secondary title.
 */
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SetupGuide
{
	/// <summary>
	///     Логика взаимодействия для SelectDeviceSlide.xaml
	/// </summary>
	public partial class SelectDeviceSlide 
        : ISlideTitleInfo
    {
	    public SelectDeviceSlide()
		{
			InitializeComponent();
		}
	    /// <summary>
	    /// -1 selects no circle, which matches the empty progress bar below.
	    /// </summary>
	    public int IndexOfSelectedCircle
	    {
	        get
	        {
	            return -1;
	        }
	    }
	    public int NumberOfCirclesInProgressbar
	    {
	        get
	        {
	            return 0;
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
