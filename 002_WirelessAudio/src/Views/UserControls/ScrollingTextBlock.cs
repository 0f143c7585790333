/*
 * Scrolls a TextBlock that sits in a Canvas sideways, like a marquee, when its text is wider than
 * its parent. Text, data context, render size and Loaded events each call StartScrolling, which
 * measures the text and then either starts a 30 ms timer or stops it and resets the left offset to
 * 0. Each tick is posted to the UI dispatcher and moves the block one pixel left, wrapping it to
 * the parent's right edge once it has fully left view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WirelessAudio.Views.UserControls
{
    public class ScrollingTextBlock : TextBlock
    {
        /// <summary>
        /// With movePixel at 1, a 30 ms interval moves the text about 33 pixels per second.
        /// </summary>
        private const int pollFrequency = 30; // in miliseconds
        private const double movePixel = 1; // move speed in pixels per tick
        private System.Timers.Timer timer = new System.Timers.Timer();
        private System.Windows.Media.Typeface _typeface;

        static ScrollingTextBlock()
        {
            // Overriding the Text metadata for this type adds a callback, so every text change
            // checks again whether scrolling is needed.
            TextProperty.OverrideMetadata(typeof(ScrollingTextBlock), new FrameworkPropertyMetadata(TextPropertyChanged));
        }

        public ScrollingTextBlock()
        {
            _typeface = new System.Windows.Media.Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch, this.FontFamily);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            this.Loaded += (s, e) => StartScrolling();
            this.Unloaded += (s, e) => timer.Stop();
        }

        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ScrollingTextBlock tb = sender as ScrollingTextBlock;
            if (tb != null)
                tb.StartScrolling();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StartScrolling();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            StartScrolling();
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Does nothing unless the parent is a FrameworkElement; a parent whose Width is NaN (auto)
        /// is measured by its ActualWidth instead.
        /// </summary>
        private void StartScrolling()
        {
            FrameworkElement Parent = this.Parent as FrameworkElement;

            if (Parent != null)
            {

                System.Windows.Media.Typeface Typeface = new System.Windows.Media.Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

                // TextBlock width can only be calculated if its container/parent is Initialized.
                // Hence this check is required here
                var text = new System.Windows.Media.FormattedText(
                    this.Text,                        // text to render
                    System.Globalization.CultureInfo.CurrentCulture, // culture
                    FlowDirection.LeftToRight,  // Left to Right Or Right to Left
                    Typeface,                            // font-family, style, stretch
                    this.FontSize,                      // font-size
                    System.Windows.Media.Brushes.Black);

                double Width = Double.IsNaN(Parent.Width) ? Parent.ActualWidth : Parent.Width;

                // The handler is removed before it is added again, so repeated calls never attach
                // OnTimerElapsed twice, and the offset goes back to 0 so scrolling restarts from
                // the left.
                if (text.Width > Width)
                {
                    timer.Stop();
                    timer.Elapsed -= OnTimerElapsed;
                    Canvas.SetLeft(this, 0);

                    // set properties
                    timer.Interval = pollFrequency;
                    // add event handler
                    timer.Elapsed += OnTimerElapsed;
                    //start
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                    Canvas.SetLeft(this, 0);
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the move is posted to the
        /// parent's Dispatcher at Background priority rather than touching the element here.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Canvas Parent = this.Parent as Canvas;

            Parent.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback((object state) =>
                {
                    ScrollingTextBlock tb = this;
                    double Width = Double.IsNaN(tb.Width) ? tb.ActualWidth : tb.Width;
                    double ParentWidth = Double.IsNaN(Parent.Width) ? Parent.ActualWidth : Parent.Width;

                    if (ParentWidth > Width)
                    {
                        Canvas.SetLeft(this, 0);
                        return null;
                    }

                    double TempPos = Canvas.GetLeft(tb) - movePixel;

                    // Wraps once the block is entirely past the left edge: with Width 200 and
                    // ParentWidth 150, left runs 0, -1, ... -200, then -201 is below -200 and
                    // becomes 150, so the text re-enters from the right.
                    if (TempPos < (-1) * Width)
                    {
                        TempPos = ParentWidth;
                    }

                    Canvas.SetLeft(tb, TempPos);

                    return null;
                }), null);
        }
    }
}
