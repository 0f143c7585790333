using System.Windows;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// Handles watermark attached property
    /// </summary>
    public class Watermark
    {
        /// <summary>
        /// Dependency property to control the watermark value in all the views
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(Watermark));
        
         /// <summary>
         /// Gets watermark value.
         /// </summary>
         /// <param name="obj">Dependency object</param>
         /// <returns>Watermark</returns>
         public static string GetWatermark(DependencyObject obj) { return (string)obj.GetValue(WatermarkProperty); }

         /// <summary>
         /// Sets watermark value.
         /// </summary>
         /// <param name="obj">Dependency object</param>
         /// <param name="value">Value to set.</param>
         public static void SetWatermark(DependencyObject obj, string value) { obj.SetValue(WatermarkProperty, value); }
    }

}
