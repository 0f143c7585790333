/*
 * Code-behind for a text box whose template puts a clear button beside the text area; handlers
 * wired in the markup forward user actions to three bindable commands. Every text change passes
 * the current text to CustomCommand, a left mouse press invokes StartEditingCommand, and the clear
 * button empties the text and then invokes ClearCommand. Each command is optional: it is skipped
 * when unbound or when CanExecute refuses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WirelessAudio.Views.UserControls
{
    ///  <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        public static readonly DependencyProperty CustomCommandProperty =
            DependencyProperty.Register("CustomCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));
        public static readonly DependencyProperty StartEditingCommandProperty =
            DependencyProperty.Register("StartEditingCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));

        public SearchControl()
        {
            InitializeComponent();
        }

        public ICommand CustomCommand
        {
            get { return (ICommand)GetValue(CustomCommandProperty); }
            set { SetValue(CustomCommandProperty, value); }
        }

        public ICommand StartEditingCommand
        {
            get { return (ICommand)GetValue(StartEditingCommandProperty); }
            set { SetValue(StartEditingCommandProperty, value); }
        }

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Emptying the text raises TextChanged, so CustomCommand receives an empty string
            // before ClearCommand runs.
            SearchText.Text = string.Empty;
            if (ClearCommand != null && ClearCommand.CanExecute(null))
            {
                ClearCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles the tunneling preview event on the whole text box, so a press on the clear
        /// button inside its template also reaches here before the click.
        /// </summary>
        private void OnStartEditing(object sender, MouseButtonEventArgs e)
        {
            if (StartEditingCommand != null && StartEditingCommand.CanExecute(null))
            {
                StartEditingCommand.Execute(null);
            }
        }

        private void SearchText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (CustomCommand != null && CustomCommand.CanExecute(SearchText.Text))
            {
                CustomCommand.Execute(SearchText.Text);
            }
        }
    }
}
