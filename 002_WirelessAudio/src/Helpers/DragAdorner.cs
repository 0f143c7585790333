/*
 * Provides a drag image drawn above an element in its adorner layer. The image is a
 * non-hit-testable rectangle that becomes the adorner's only visual child. It is filled with a
 * bitmap of the nearest ancestor marked as a preview source, or else with a live brush of the
 * element itself. Callers move it by setting offsets, which GetDesiredTransform applies as a
 * translation. When dragging ends, Destroy removes it and restores the preview source's opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WirelessAudio.Helpers
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    internal class DragAdorner : Adorner
    {
        /// <summary>
        /// The single visual child; measure and arrange pass straight through to it.
        /// </summary>
        private readonly Shape child;
        /// <summary>
        /// Translation applied in GetDesiredTransform; setting it only takes effect after the layer
        /// is updated.
        /// </summary>
        private double offsetLeft = 0;
        private double offsetTop = 0;
        /// <summary>
        /// Base offsets added by SetPoition; they stay zero unless a preview source was found.
        /// </summary>
        private double _dOffsetLeft;
        private double _dOffsetTop;
        /// <summary>
        /// Only the element-based constructor assigns this, so an adorner built from size and brush
        /// is never added here and UpdatePosition and Destroy do nothing with it.
        /// </summary>
        private AdornerLayer _adornerLayer;
        private FrameworkElement fill;

        /// <summary>
        /// Builds a plain rectangle of the given size and brush, but does not add itself to any
        /// adorner layer.
        /// </summary>
        public DragAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            var rect = new Rectangle();
            rect.Fill = brush;
            rect.Width = size.Width;
            rect.Height = size.Height;
            rect.IsHitTestVisible = false;
            child = rect;

        }

        public DragAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            var rect = new Rectangle();
            // The search starts at the parent, so the adorned element's own IsPreviewSource value
            // is never checked.
            fill = TryFindPreviewSource(adornedElement);

            if(fill != null)
            {
                // Graphics from a null window handle reports the screen DPI, so the bitmap has
                // enough pixels to stay sharp. For example, a 200-unit-wide source at 144 DPI
                // gives Ceiling(200*144/96) = 300 pixels.
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    int dpiX = (int)g.DpiX;
                    int dpiY = (int)g.DpiY;
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)Math.Ceiling(fill.ActualWidth * dpiX / 96.0),
                                                                   (int)Math.Ceiling(fill.ActualHeight * dpiY / 96.0),
                                                                   dpiX,
                                                                   dpiY,
                                                                   PixelFormats.Pbgra32);
                    bmp.Render(fill);
                    rect.Fill = new ImageBrush(bmp); 
                }
            
            }
            else
                rect.Fill = new VisualBrush(adornedElement);

            // Sizes are in device-independent units, so the bitmap drawn at higher DPI still fills
            // exactly the source's footprint.
            rect.Width = fill != null ? fill.ActualWidth : adornedElement.ActualWidth;
            rect.Height = fill != null ? fill.ActualHeight : adornedElement.ActualHeight;

            if(fill != null)
            {
                // This centres the image horizontally on the pointer and lifts it 10 units. A
                // source 120 wide gives -60, so SetPoition(300, 50) yields offsets (240, 40).
                _dOffsetLeft = -fill.ActualWidth / 2.0;
                _dOffsetTop = -10.0;
                // The source stays in the layout but is nearly invisible while dragging; Destroy
                // sets it back to 1.
                fill.Opacity = 0.01;
            }
            
            rect.IsHitTestVisible = false;
            child = rect;

            if (_adornerLayer != null)
            {
                // Adding must come first, because updating the layer has no effect on an adorner
                // it does not yet hold.
                _adornerLayer.Add(this);
                UpdatePosition();
            }
        }

        

        /// <summary>
        /// Walks up the visual tree recursively and returns the first ancestor whose
        /// IsPreviewSource value is boxed true. It returns null once the root is passed.
        /// </summary>
        private FrameworkElement TryFindPreviewSource(DependencyObject dependencyObject)
        {
            var parent = VisualTreeHelper.GetParent(dependencyObject);

            if(parent != null)
            {
                return parent.GetValue(DragDropHelper.IsPreviewSourceProperty) is bool && (bool)parent.GetValue(DragDropHelper.IsPreviewSourceProperty) 
                    ? (parent as FrameworkElement) : TryFindPreviewSource(parent);
            }
            

           return null;
            
        }


        /// <summary>
        /// The base transform comes first, so the translation is measured from the adorned
        /// element's position.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));
            return result;
        }

        public double OffsetLeft
        {
            get { return offsetLeft; }
            set
            {
                offsetLeft = value;
                UpdateLocation();
            }
        }

        /// <summary>
        /// Unlike SetPoition, this ignores the base offsets and refreshes through Parent.
        /// </summary>
        public void SetOffsets(double left, double top)
        {
            offsetLeft = left;
            offsetTop = top;
            UpdateLocation();
        }

        public void SetPoition(double left, double top)
        {
            offsetLeft = _dOffsetLeft + left;
            offsetTop = _dOffsetTop + top;
            UpdatePosition();
        }

        public double OffsetTop
        {
            get { return offsetTop; }
            set
            {
                offsetTop = value;
                UpdateLocation();
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Parent is set only while the adorner sits in a layer, so before it is added or after it
        /// is removed this does nothing.
        /// </summary>
        private void UpdateLocation()
        {
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }

        private void UpdatePosition()
        {
            if(_adornerLayer != null)
            {
                _adornerLayer.Update(AdornedElement);
            }
        }

        /// <summary>
        /// Removal happens only when the element-based constructor found a layer; opacity is
        /// restored only if a preview source was dimmed.
        /// </summary>
        public void Destroy()
        {
            if (_adornerLayer != null)
                _adornerLayer.Remove(this);

            if(fill != null)
            {
                fill.Opacity = 1;
            }
        }
    }
}
