/*
 * Text box that exposes two visibility properties and a clear command for its template to bind to.
 * On each TextChanged, an empty text shows the watermark and collapses the clear button, and any
 * other text does the reverse. XCommand empties the text, which raises TextChanged and brings back
 * the empty state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.Amazon.Controls
{
   class BlackWatermarkTextBox : TextBox, System.IDisposable
   {
      /// <summary>
      /// The defaults match an empty box: the watermark is shown and the clear button is collapsed.
      /// </summary>
      public static readonly DependencyProperty IsWatermarkVisibleProperty = DependencyProperty.Register("IsWatermarkVisible", typeof(Visibility), typeof(BlackWatermarkTextBox), new PropertyMetadata(Visibility.Visible));
      public static readonly DependencyProperty IsXButtonVisibleProperty = DependencyProperty.Register("IsXButtonVisible", typeof(Visibility), typeof(BlackWatermarkTextBox), new PropertyMetadata(Visibility.Collapsed));
      public static readonly DependencyProperty XCommandProperty = DependencyProperty.Register("XCommand", typeof(ICommand), typeof(BlackWatermarkTextBox), new PropertyMetadata(null));
      
      /// <summary>
      /// Empty constructor
      /// </summary>
      public BlackWatermarkTextBox() : base() 
      {
         this.TextChanged += OnTextChanged;
         // The command can always execute, and its parameter is ignored.
         XCommand = new RelayCommand((e) => XCommandExecute(e), (e) => true);
      }

      /// <summary>
      /// Dispose method
      /// </summary>
      public void Dispose()
      {
         // Only detaches the TextChanged handler, so after this the visibilities stop following
         // the text.
         this.TextChanged -= OnTextChanged;
      }
      
      void OnTextChanged(object sender, TextChangedEventArgs e)
      {
         // The two properties are always opposite: for example, "abc" gives Collapsed and Visible,
         // and an empty text gives Visible and Collapsed.
         IsWatermarkVisible = this.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
         IsXButtonVisible = this.Text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
      }

      public Visibility IsWatermarkVisible 
      {
         get 
         {
            return (Visibility)GetValue(IsWatermarkVisibleProperty);
         }
         set 
         {
            SetValue(IsWatermarkVisibleProperty, value);
         }
      }
      public Visibility IsXButtonVisible 
      {
         get
         {
            return (Visibility)GetValue(IsXButtonVisibleProperty);
         }
         set 
         {
            SetValue(IsXButtonVisibleProperty, value);
         }
      }

      void XCommandExecute(object parameter)
      {
         this.Text = string.Empty;
      }

      public ICommand XCommand
      {
         get
         {
            return (ICommand)GetValue(XCommandProperty);
         }
         set
         {
            SetValue(XCommandProperty, value);
         }
      }
   }
}
