/*
 * Lets a PasswordBox's Password, which is not a dependency property, be data-bound through the
 * attached BoundPassword property. Setting BindPassword true subscribes HandlePasswordChanged to
 * the box's PasswordChanged event, so typing copies Password into BoundPassword; a new
 * BoundPassword value is written back into Password while binding is on.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.PrimitivesMVVM
{
    public static class PasswordHelper
    {
        public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordHelper), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));
        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, OnBindPasswordChanged));
        private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false));
        /// <summary>
        /// Has no change callback, so setting it does nothing in this class; its value is only
        /// stored and read.
        /// </summary>
        public static readonly DependencyProperty IsUnmasked = DependencyProperty.RegisterAttached("IsUnmasked", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false));

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox; if (box == null) { return; }
            if (d == null || !GetBindPassword(d)) { return; }
            // Detaching the handler before writing Password keeps that write from raising
            // PasswordChanged into HandlePasswordChanged; re-adding it afterwards leaves the box
            // subscribed as before.
            box.PasswordChanged -= HandlePasswordChanged;
            var newPassword = (string)e.NewValue;
            // Skipped when the change came from the box itself, so typing does not reassign the
            // same text.
            if (!GetUpdatingPassword(box)) { box.Password = newPassword; }
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var box = dp as PasswordBox; if (box == null) { return; }
            var wasBound = (bool)e.OldValue;
            var needToBind = (bool)e.NewValue;
            // Old and new values are handled separately, so going from false to true only
            // subscribes and going from true to false only unsubscribes.
            if (wasBound) { box.PasswordChanged -= HandlePasswordChanged; }
            if (needToBind) { box.PasswordChanged += HandlePasswordChanged; }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox; if (box == null) { return; }
            // The flag is raised around SetBoundPassword because that call runs
            // OnBoundPasswordChanged synchronously, and the callback checks the flag.
            SetUpdatingPassword(box, true);
            SetBoundPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        // Attached dependency properties, control binding and bound support.
        public static void SetBindPassword(DependencyObject dp, bool value) { dp.SetValue(BindPassword, value); }
        
        public static bool GetBindPassword(DependencyObject dp) { return (bool)dp.GetValue(BindPassword); }
        
        public static string GetBoundPassword(DependencyObject dp) { return (string)dp.GetValue(BoundPassword); }
        
        public static void SetBoundPassword(DependencyObject dp, string value) { if (dp != null) { dp.SetValue(BoundPassword, value); } }
        
        private static bool GetUpdatingPassword(DependencyObject dp) { return (bool)dp.GetValue(UpdatingPassword); }
        
        private static void SetUpdatingPassword(DependencyObject dp, bool value) { dp.SetValue(UpdatingPassword, value); }
        
        public static bool GetIsUnmasked(DependencyObject dp) { return (bool)dp.GetValue(IsUnmasked); }
        
        public static void SetIsUnmasked(DependencyObject dp, bool value) { dp.SetValue(IsUnmasked, value); }
    }
}
