/*
 * Dialog window owned by the application's main window. It exposes a bindable CloseCommand that
 * closes the dialog by default.
 */
namespace WirelessAudio.Services._ServiceBase
{
    using System.Windows;
    using System.Windows.Input;
    using WirelessAudio.PrimitivesMVVM;

    public partial class ServiceDialogWindow : Window
    {
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty
                .Register("CloseCommand", typeof(ICommand), typeof(ServiceDialogWindow));

        public ServiceDialogWindow()
        {
            InitializeComponent();
            // An owned window stays above its owner and closes when the owner closes.
            Owner = Application.Current.MainWindow;
            // Set per instance, so every dialog closes itself; the property setter can replace the
            // command.
            SetValue(CloseCommandProperty, new RelayCommand(p => Close()));
        }

        public ICommand CloseCommand
        {
            get
            {
                return (ICommand)GetValue(CloseCommandProperty);
            }

            set
            {
                SetValue(CloseCommandProperty, value);
            }
        }
    }
}
