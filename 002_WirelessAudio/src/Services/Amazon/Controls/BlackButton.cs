using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Controls
{
   /// <summary>
   /// Inherits from System.Windows.Controls.Button with black theme
   /// </summary>
   class BlackButton : Button, System.IDisposable
   {
      /// <summary>
      /// Empty constructor
      /// </summary>
      public BlackButton() : base() { }

      /// <summary>
      /// Dispose method
      /// </summary>
      public void Dispose()
      {
      }
   }
}
