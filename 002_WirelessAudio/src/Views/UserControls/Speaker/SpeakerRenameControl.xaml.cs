/*
 * Lets the user rename a speaker inside a popup and pick one of several preset icons, whose
 * default name is copied into the text box. Saving forwards the typed name to RenameSpeakerCommand
 * and then an icon index to ChangeSpeakerIconCommand, both supplied from outside. Every exit path
 * ends in Clear, which deselects the preset, closes the popup and rebinds SpeakerName to the data
 * context: save, cancel, or the popup closing by itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.UserControls.Speaker
{
    /// <summary>
    /// Interaction logic for SpeakerRenameControl.xaml
    /// </summary>
    public partial class SpeakerRenameControl : UserControl
    {
        public static readonly DependencyProperty SpeakerNameProperty =
             DependencyProperty.Register("SpeakerName", typeof(string), typeof(SpeakerRenameControl), new PropertyMetadata(null));

        public static readonly DependencyProperty RenameSpeakerCommandProperty =
             DependencyProperty.Register("RenameSpeakerCommand", typeof(ICommand), typeof(SpeakerRenameControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ChangeSpeakerIconCommandProperty =
             DependencyProperty.Register("ChangeSpeakerIconCommand", typeof(ICommand), typeof(SpeakerRenameControl), new PropertyMetadata(null));

        private ICommand _saveSpaekerNameCommand;

        public SpeakerRenameControl()
        {
            // Must run before Popup, Box and DefaultSpaekerInfolist are used, since those elements
            // are created from the markup here.
            InitializeComponent();

            // We can get notified when the popup is closed: 
            // See the following event: 
            // http://msdn.microsoft.com/en-us/library/system.windows.controls.primitives.popup.closed(v=VS.110).aspx
            Popup.Closed += (s, e) => Clear();
        }

        /// <summary>
        /// Runs on every visibility change, when hiding as well as when showing, and focuses the
        /// box with its whole text selected so typing replaces the old name.
        /// </summary>
        private void EditSpeakerNameTextBoxOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            textBox.Focus();
            textBox.SelectAll();
        }

        // A chosen icon brings its default name, which is how Save knows to send that icon.
        private void DefaultSpaekerInfolist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When Clear resets the selection, SelectedItem becomes null, so the text is left as
            // it is.
            var selectedItem = DefaultSpaekerInfolist.SelectedItem as SpeakerInfo;
            if (selectedItem != null)
            {
                Box.Text = selectedItem.DefaultSpeakerName;
            }
        }

        public string SpeakerName
        {
            get { return (string)GetValue(SpeakerNameProperty); }
            set { SetValue(SpeakerNameProperty, value); }
        }

        public ICommand RenameSpeakerCommand
        {
            get { return (ICommand)GetValue(RenameSpeakerCommandProperty); }
            set { SetValue(RenameSpeakerCommandProperty, value); }
        }

        public ICommand ChangeSpeakerIconCommand
        {
            get { return (ICommand)GetValue(ChangeSpeakerIconCommandProperty); }
            set { SetValue(ChangeSpeakerIconCommandProperty, value); }
        }

        /// <summary>
        /// Created on first read and then cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand SaveSpaekerNameCommand
        {
            get
            {
                return
                    _saveSpaekerNameCommand ??
                    (_saveSpaekerNameCommand = new RelayCommand(ExecuteSaveSpaekerNameCommand));
            }
        }

        private void ExecuteSaveSpaekerNameCommand(object parameter)
        {
            // Each outside command is optional and a missing one just skips its step; the rename
            // always runs before the icon change.
            if (RenameSpeakerCommand != null)
            {
                var speakerName = Box.Text;
                RenameSpeakerCommand.Execute(speakerName);
            }

            if (ChangeSpeakerIconCommand != null)
            {
                var selectedItem = DefaultSpaekerInfolist.SelectedItem as SpeakerInfo;
                // The preset's icon is sent only while the text still equals its default name.
                // Example: pick a preset named "Kitchen", then type "Kitchen 2"; the names differ,
                // so index 9 is sent instead.
                if (selectedItem != null && selectedItem.DefaultSpeakerName == Box.Text)
                {
                    ChangeSpeakerIconCommand.Execute(selectedItem.IconIndex);
                }
                else
                {
                    ChangeSpeakerIconCommand.Execute(9); // DEFAULT ICON
                }
            }

            // Closing the popup inside Clear raises Popup.Closed, which runs Clear once more on
            // state that is already reset.
            Clear();
        }

        private ICommand _clearTextBoxCommand;

        public ICommand ClearTextBoxCommand
        {
            get { return _clearTextBoxCommand ?? (_clearTextBoxCommand = new RelayCommand(ExecuteClearTextBoxCommand)); }
        }

        /// <summary>
        /// Expects the text box itself as the command parameter and ignores anything else.
        /// </summary>
        private void ExecuteClearTextBoxCommand(object parameter)
        {
            var textBox = parameter as TextBox;
            if (textBox == null)
            {
                return;
            }
            textBox.Clear();
        }

        private ICommand _canselRenameSpeakerCommand;

        public ICommand CanselRenameSpeakerCommand
        {
            get
            {
                return
                    _canselRenameSpeakerCommand ??
                    (_canselRenameSpeakerCommand = new RelayCommand(o => Clear()));
            }
        }

        /// <summary>
        /// Shared reset for save, cancel and popup close.
        /// </summary>
        private void Clear()
        {
            DefaultSpaekerInfolist.SelectedIndex = -1;
            Popup.IsOpen = false;
            // Replaces any value or binding set on SpeakerName with a binding to the SpeakerName
            // path of the current data context.
            this.SetBinding(SpeakerNameProperty, new System.Windows.Data.Binding("SpeakerName"));
        }
    }
}
