/*
 * Animates the height of a separate bound element when this toggle button is checked or unchecked.
 * Checking expands the element to a header, one row per item in a bound collection and a bottom
 * settings area; unchecking collapses it back to the header alone. Both handlers pass a target
 * height to Animation, which builds a one-off storyboard on the element's Height that starts from
 * its current rendered height. The collection callback keeps one change subscription on whichever
 * collection is current, and CollectionChanged re-runs the expand animation while the button is
 * checked, so the element follows the item count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace WirelessAudio.Views.UserControls.Speaker
{
    public class GroupToggleButton : ToggleButton
    {
        /// <summary>
        /// The element whose Height is animated, not this button; Element and Collection are both
        /// read directly by the toggle handlers, so they must be set before the first toggle.
        /// </summary>
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register("Element", typeof(FrameworkElement), typeof(GroupToggleButton), new PropertyMetadata());

        public static readonly DependencyProperty CollectionProperty =
            DependencyProperty.Register("Collection", typeof(IEnumerable<object>), typeof(GroupToggleButton), new PropertyMetadata(CollectionPropertyChangedCallback));

        /// <summary>
        /// Height of each item row in the expanded layout, 64 by default.
        /// </summary>
        public static readonly DependencyProperty SlaveItemHeightProperty =
            DependencyProperty.Register("SlaveItemHeight", typeof(int), typeof(GroupToggleButton), new PropertyMetadata(64));

        public static readonly DependencyProperty BottomSettingButtonHeightProperty =
            DependencyProperty.Register("BottomSettingButtonHeight", typeof(int), typeof(GroupToggleButton), new PropertyMetadata(100));

        /// <summary>
        /// Multiplier on the 300 ms base duration; zero or a negative value keeps the base
        /// duration.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationLengthProperty =
            DependencyProperty.Register("AnimationDurationLength", typeof(int), typeof(GroupToggleButton), new PropertyMetadata(0));

        /// <summary>
        /// Collapsed height, and also the fixed header part of every expanded height.
        /// </summary>
        private const int DEFAULT_HEIGHT = 76;
        private const double ANIMATION_DURATION = 300;

        public GroupToggleButton()
        {
            Checked += MyToggleButton_Checked;
            Unchecked += MyToggleButton_Unchecked;
            IsChecked = false;
        }

        private void MyToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // With the defaults and three items: 64 * 3 + 76 + 100 = 368. Count() enumerates the
            // collection on each call.
            var speakerExpandedHeight = SlaveItemHeight * Collection.Count() + DEFAULT_HEIGHT + BottomSettingButtonHeight;

            // Starting from ActualHeight rather than a stored value lets an interrupted animation
            // continue from wherever the element currently is.
            Animation(Element.ActualHeight, speakerExpandedHeight);
        }

        private void MyToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Animation(Element.ActualHeight, DEFAULT_HEIGHT);
        }

        private void Animation(double from, double to)
        {
            var doubleAnimation = new DoubleAnimation
            {
                From = from,
                To = to
            };

            // Example: a value of 2 gives 300 * 2 = 600 ms.
            if (AnimationDurationLength > 0)
            {
                doubleAnimation.Duration = TimeSpan.FromMilliseconds(ANIMATION_DURATION*AnimationDurationLength);
            }
            else
            {
                doubleAnimation.Duration = TimeSpan.FromMilliseconds(ANIMATION_DURATION);
            }

            Storyboard.SetTarget(doubleAnimation, Element);
            // HeightProperty is the one inherited from FrameworkElement, so it matches Element's
            // Height.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(HeightProperty));

            // A new storyboard on each call; with the default HoldEnd fill, the element's Height
            // stays at the last target until the next animation replaces it.
            var st = new Storyboard();
            st.Children.Add(doubleAnimation);

            st.Begin();
        }

        public FrameworkElement Element
        {
            set { SetValue(ElementProperty, value); }
            get { return (FrameworkElement)GetValue(ElementProperty); }
        }

        public IEnumerable<object> Collection
        {
            set { SetValue(CollectionProperty, value); }
            get { return (IEnumerable<object>)GetValue(CollectionProperty); }
        }

        public int SlaveItemHeight
        {
            set { SetValue(SlaveItemHeightProperty, value); }
            get { return (int)GetValue(SlaveItemHeightProperty); }
        }

        public int BottomSettingButtonHeight
        {
            set { SetValue(BottomSettingButtonHeightProperty, value); }
            get { return (int)GetValue(BottomSettingButtonHeightProperty); }
        }

        public int AnimationDurationLength
        {
            set { SetValue(AnimationDurationLengthProperty, value); }
            get { return (int)GetValue(AnimationDurationLengthProperty); }
        }

        private static void CollectionPropertyChangedCallback
            (DependencyObject dependencyObject,
                DependencyPropertyChangedEventArgs e)
        {
            var groupToggleButton = dependencyObject as GroupToggleButton;
            if (groupToggleButton == null)
            {
                return;
            }
            // Unhooks the previous collection first so that an old collection no longer resizes
            // this button's element.
            var oldObservableCollection = e.OldValue as INotifyCollectionChanged;
            if (oldObservableCollection != null)
            {
                oldObservableCollection.CollectionChanged -=
                    groupToggleButton.CollectionChanged;
            }
            // A null collection leaves the button with no subscription.
            if (e.NewValue == null)
            {
                return;
            }
            // A collection that raises no change notifications is still stored, but the element
            // only resizes for it on the next toggle.
            var observableCollection = e.NewValue as INotifyCollectionChanged;
            if (observableCollection != null)
            {
                observableCollection.CollectionChanged +=
                    groupToggleButton.CollectionChanged;
            }
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var senderGroupCollection = sender as IEnumerable;
            if (senderGroupCollection == null)
            {
                return;
            }

            // A collapsed button ignores item changes, because the next Checked event reads the
            // new count anyway.
            if (!IsChecked.Value)
            {
                return;
            }

            // Same formula as MyToggleButton_Checked; the count comes from Collection, not from
            // the sender.
            var speakerExpandedHeight = SlaveItemHeight * Collection.Count() + DEFAULT_HEIGHT + BottomSettingButtonHeight;
            Animation(Element.ActualHeight, speakerExpandedHeight);
        }
    }
}
