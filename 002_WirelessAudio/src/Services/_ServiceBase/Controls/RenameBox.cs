/*
 * Pop-up box for renaming a list entry. When its text box becomes visible, the box is filled from
 * Text, focused and fully selected. A key filter caps the length, the clear button empties the
 * box, and turning the mouse wheel ends editing by setting IsEditing to false. Dispose removes the
 * key handler that the constructor attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WirelessAudio.Services._ServiceBase.Controls
{
    /// <summary>
    /// Interaction logic for RenameBox.xaml
    /// </summary>
    public partial class RenameBox : UserControl, IDisposable
    {
        public RenameBox()
        {
            InitializeComponent();
            PreviewKeyDown += OnPreviewKeyDown;
        }

        public void Dispose()
        {
            PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnTextboxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler is expected to be wired to the text box's IsVisibleChanged, so the new
            // value is a bool.
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                if ((bool)e.NewValue == true)
                {
                    // Copying Text on every show discards leftover edits from the previous
                    // session.
                    tb.Text = Text;
                    tb.Focus();
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// False after creation and after Return, Escape or Back; the first other key after that
        /// resets the flag and is let through without the length check.
        /// </summary>
        private bool hasTextChanged = false;
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape || e.Key == Key.Back)
            {
                hasTextChanged = false;
            }
            if (e.Key != Key.Return && e.Key != Key.Escape && e.Key != Key.Back)
            {
                if (hasTextChanged == false)
                {
                    hasTextChanged = true;
                    return;
                }
                // The check runs before the key's character is added. A box already holding 20 or
                // more characters blocks further keys, so typing stops at 20. For example, at 19
                // characters a key is allowed and the box reaches 20, and the next key is blocked.
                if (_textbox.Text.Length > 19)      
                {
                    e.Handled = true;
                }
            }
        }
        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            _textbox.Text = String.Empty;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling the list underneath would move the entry away from the open box, so
            // editing ends.
            IsEditing = false;
        }

        #region music server list rename attributes

        public static readonly DependencyProperty RenameCommandProperty =
            DependencyProperty.Register("RenameCommand", typeof(ICommand), typeof(RenameBox), new PropertyMetadata((object)null));
        public ICommand RenameCommand
        {
            get { return (ICommand)GetValue(RenameCommandProperty); }
            set { SetValue(RenameCommandProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RenameBox), new PropertyMetadata(string.Empty));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(RenameBox), new PropertyMetadata(false, OnIsEditingPropertyChanged));
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }
        private static void OnIsEditingPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            RenameBox rBox = depObj as RenameBox;
            if (rBox != null)
            {
            }
        }
        #endregion
    }
}
