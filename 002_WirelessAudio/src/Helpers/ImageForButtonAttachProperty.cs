/*
 * Declares three attached ImageSource properties, ImageNor, ImageOver and ImagePressed, that can
 * be set on any element with the usual static getter and setter pairs. The class only stores the
 * values; nothing here reacts when they change, so templates or styles that read them decide how
 * they are shown.
 */
using System.Windows;
using System.Windows.Media;

namespace WirelessAudio.Helpers
{
    public class ImageForButtonAttachProperty
    {
        /// <summary>
        /// Registered without metadata, so the default is null and setting it runs no callback.
        /// </summary>
        public static readonly DependencyProperty ImageNorProperty =
            DependencyProperty.RegisterAttached("ImageNor", typeof(ImageSource), typeof(ImageForButtonAttachProperty));

        public static readonly DependencyProperty ImageOverProperty =
            DependencyProperty.RegisterAttached("ImageOver", typeof(ImageSource), typeof(ImageForButtonAttachProperty));

        public static readonly DependencyProperty ImagePressedProperty =
            DependencyProperty.RegisterAttached("ImagePressed", typeof(ImageSource), typeof(ImageForButtonAttachProperty));

        public static ImageSource GetImageNor(DependencyObject obj)
        {
            // The value is returned as null when the property has not been set on obj.
            return (ImageSource)obj.GetValue(ImageNorProperty);
        }

        public static void SetImageNor(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageNorProperty, value);
        }

        public static ImageSource GetImageOver(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageOverProperty);
        }

        public static void SetImageOver(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageOverProperty, value);
        }

        public static ImageSource GetImagePressed(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImagePressedProperty);
        }

        public static void SetImagePressed(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImagePressedProperty, value);
        }
    }
}
