/*
 * Title info that WizardNavigationService builds for pages that do not implement ISlideTitleInfo;
 * it carries only the page title.
 */
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards
{
    public class SlideTitleInfo : ISlideTitleInfo
    {
        #region Private Fields

        private string _sectionTitle = "";

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Reports no progress circles and no secondary title, so only SectionTitle varies; it
        /// starts as an empty string rather than null.
        /// </summary>
        public int IndexOfSelectedCircle
        {
            get { return 0; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 0; }
        }

        public string SectionTitle
        {
            get
            {
                return _sectionTitle;
            }

            set
            {
                _sectionTitle = value;
            }
        }

        public bool ShowSecondaryTitle
        {
            get { return false; }
        }

        #endregion Public Properties
    }
}
