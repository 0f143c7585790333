/*
 * Wraps a PasswordBox so its text can be bound through the PasswordText dependency property. On
 * Loaded, the bound value is copied into the box, and only after that is PasswordChanged
 * subscribed, so the initial copy does not write back. From then on, each edit copies the password
 * into PasswordText. Later changes to PasswordText are not pushed back into the box. Dispose
 * removes the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Services.MyPC.Controls
{
    /// <summary>
    /// Interaction logic for BindiblePasswordBox.xaml
    /// </summary>
    public partial class BindiblePasswordBox : UserControl, IDisposable
    {
        /// <summary>
        /// Defaults to an empty string, so the box starts blank when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty PasswordTextProperty = DependencyProperty.Register(
            "PasswordText", typeof(string), typeof(BindiblePasswordBox), new PropertyMetadata(string.Empty));

        public BindiblePasswordBox()
        {
            this.InitializeComponent();
            // Waits until Loaded, when the bound PasswordText value is available to copy in.
            this.Loaded += BindiblePasswordBox_Loaded;
        }

        public void Dispose()
        {
            this.passwordbox.PasswordChanged -= this.OnPasswordChanged;
        }

        private void BindiblePasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.passwordbox.Password = PasswordText;
            this.passwordbox.PasswordChanged += this.OnPasswordChanged;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordText = this.passwordbox.Password;
        }

        public string PasswordText
        {
            get
            {
                return (string)GetValue(PasswordTextProperty);
            }
            set
            {
                SetValue(PasswordTextProperty, value);
            }
        }

    }
}
