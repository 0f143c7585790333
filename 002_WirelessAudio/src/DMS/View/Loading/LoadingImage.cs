/*
 * An Image with an IsLoading dependency property, true by default. Every change is reported
 * through one static PropertyChanged event with the changed control as sender, so one listener
 * hears about all instances.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace WirelessAudio.DMS.View.Loading
{
    public class LoadingImage : Image
    {
        public static event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(LoadingImage),
           new FrameworkPropertyMetadata(true, OnLoading));

        /// <summary>
        /// Runs only when the value actually changes, so setting true on the default raises
        /// nothing.
        /// </summary>
        public static void OnLoading(DependencyObject box, DependencyPropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(box, new PropertyChangedEventArgs("IsLoading"));
            }
        }
    }
}
