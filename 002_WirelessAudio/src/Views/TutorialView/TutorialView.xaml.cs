/*
 * A tutorial window that loads its markup, takes the main window as owner, and uses a view model
 * that is given this window.
 */
namespace WirelessAudio.Views.TutorialView
{
    #region usings
    using System.Windows;
    using ViewModels;

    #endregion

    public partial class TutorialView
    {

        public TutorialView()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;

            DataContext = new TutorialViewModel(this);
        }

    }
}
