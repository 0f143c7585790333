/*
 * Code-behind for a user control that loads its markup and marks preset-list selection changes as
 * handled, so they stop bubbling to its ancestors.
 */
namespace WirelessAudio.Services._ChiefViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TuneInSourceView.xaml
    /// </summary>
    public partial class TuneInSourceView : UserControl
    {
        public TuneInSourceView()
        {
            InitializeComponent();
        }

        private void ListPresets_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
