/*
 * Tracks mouse button state on elements as inheritable attached flags, so templates and
 * descendants can react to presses. Setting Enabled to true hooks Update to an element's preview
 * mouse down/up, enter and leave events. Update then rewrites the left, middle and right button
 * flags, plus a selected-and-pressed flag for list view items. Setting Enabled back to false
 * unhooks the same four handlers.
 */
namespace WirelessAudio.Helpers
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class MouseExtensions : DependencyObject
    {
        private static PropertyChangedCallback bop;

        /// <summary>
        /// Inherits makes the value flow down the element tree, so children of a tracked element
        /// see the same flag without tracking it themselves.
        /// </summary>
        public static readonly DependencyProperty IsSelectedAndPressedProperty = DependencyProperty.RegisterAttached("IsSelectedAndPressed", typeof(bool), typeof(MouseExtensions), new FrameworkPropertyMetadata { Inherits = true });

        public static readonly DependencyProperty IsMouseLeftButtonDownProperty = DependencyProperty.RegisterAttached("IsMouseLeftButtonDown", typeof(bool), typeof(MouseExtensions), new FrameworkPropertyMetadata { Inherits = true });

        public static readonly DependencyProperty IsMouseMiddleButtonDownProperty = DependencyProperty.RegisterAttached("IsMouseMiddleButtonDown", typeof(bool), typeof(MouseExtensions), new FrameworkPropertyMetadata { Inherits = true });

        public static readonly DependencyProperty IsMouseRightButtonDownProperty = DependencyProperty.RegisterAttached("IsMouseRightButtonDown", typeof(bool), typeof(MouseExtensions), new FrameworkPropertyMetadata { Inherits = true });

        public static readonly DependencyProperty EnabledProperty =
           DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(MouseExtensions),  new PropertyMetadata { PropertyChangedCallback = (obj, e) => 
           {
               // The cast throws if Enabled is set on an object that is not a FrameworkElement.
               var element = (FrameworkElement)obj;

               // Handlers are removed for the old value before being added for the new one, so a
               // true-to-true change cannot leave the element subscribed twice.
               if ((bool)e.OldValue) 
               {
                   element.PreviewMouseDown -= Update;
                   element.PreviewMouseUp -= Update;
                   element.MouseEnter -= Update;
                   element.MouseLeave -= Update;
               }

               if ((bool)e.NewValue) 
               {
                   // Preview events tunnel, so Update sees presses and releases even when a child
                   // element handles the bubbling mouse events.
                   element.PreviewMouseDown += Update;
                   element.PreviewMouseUp += Update;
                   element.MouseEnter += Update;
                   element.MouseLeave += Update;
               }
           }
           });

        public static bool GetIsSelectedAndPressed(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsSelectedAndPressedProperty);
		}

		public static void SetIsSelectedAndPressed(DependencyObject obj, bool value)
		{
			obj.SetValue(IsSelectedAndPressedProperty, value);
		}

        public static bool GetIsMouseLeftButtonDown(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMouseLeftButtonDownProperty);
		}

		public static void SetIsMouseLeftButtonDown(DependencyObject obj, bool value)
		{
			obj.SetValue(IsMouseLeftButtonDownProperty, value);
		}

        public static bool GetIsMouseMiddleButtonDown(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMouseMiddleButtonDownProperty);
		}

		public static void SetIsMouseMiddleButtonDown(DependencyObject obj, bool value)
		{
			obj.SetValue(IsMouseMiddleButtonDownProperty, value);
		}

        public static bool GetIsMouseRightButtonDown(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMouseRightButtonDownProperty);
		}

		public static void SetIsMouseRightButtonDown(DependencyObject obj, bool value)
		{
			obj.SetValue(IsMouseRightButtonDownProperty, value);
		}


        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Every subscribed event recomputes all flags from the button states carried in the event,
        /// rather than from which event fired.
        /// </summary>
        static void Update(object sender, MouseEventArgs e)
        {
            var control = (FrameworkElement)sender;
 
            // On MouseLeave all three button flags are forced false, even if a button is still
            // held.
            var fUpdateIsPressed = !Equals(e.RoutedEvent, Mouse.MouseLeaveEvent);

            var item = control as ListViewItem;
            
            // This flag ignores fUpdateIsPressed. If the mouse leaves a selected item with the
            // left button held, IsSelectedAndPressed stays true while IsMouseLeftButtonDown
            // becomes false.
            if (item != null)
                SetIsSelectedAndPressed(control, item.IsSelected && e.LeftButton == MouseButtonState.Pressed);
 
            SetIsMouseLeftButtonDown(control, fUpdateIsPressed && e.LeftButton == MouseButtonState.Pressed);
            SetIsMouseMiddleButtonDown(control, fUpdateIsPressed && e.MiddleButton == MouseButtonState.Pressed);
            SetIsMouseRightButtonDown(control, fUpdateIsPressed && e.RightButton == MouseButtonState.Pressed);
        }
    }
}
