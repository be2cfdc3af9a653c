/*
 * Draws four half-transparent red circles with white outlines at the corners of an element's
 * desired-size rectangle, on that element's adorner layer. The constructor adds the adorner to the
 * layer straight away, so it shows from creation. Update asks the layer to re-render and makes the
 * adorner visible again, while Remove only hides it and leaves it in the layer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TelvoTra.Infrastructure.Behaviors
{
    internal class FrameworkElementAdorner : Adorner
    {
        private AdornerLayer adornerLayer;

        public FrameworkElementAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // GetAdornerLayer returns null when no AdornerLayer exists above the element, and the
            // following Add then throws, so the element must sit inside one.
            this.adornerLayer = AdornerLayer.GetAdornerLayer(this.AdornedElement);
            this.adornerLayer.Add(this);
        }

        internal void Update()
        {
            this.adornerLayer.Update(this.AdornedElement);
            this.Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            this.Visibility = Visibility.Hidden;
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            // DesiredSize is the size measured at layout, so the corners are (0,0), (w,0), (0,h)
            // and (w,h) in the element's own coordinates; a 100x40 element gets radius-5 circles
            // centred on points such as (100,40).
            Rect rect = new Rect(this.AdornedElement.DesiredSize);
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.Red);
            renderBrush.Opacity = 0.5;
            Pen renderPen = new Pen(new SolidColorBrush(Colors.White), 1.5);
            double renderRadius = 5.0;

            // Top-left
            drawingContext.DrawEllipse(renderBrush, renderPen, rect.TopLeft, renderRadius, renderRadius);
            // Top-right
            drawingContext.DrawEllipse(renderBrush, renderPen, rect.TopRight, renderRadius, renderRadius);
            // Bottom-left
            drawingContext.DrawEllipse(renderBrush, renderPen, rect.BottomLeft, renderRadius, renderRadius);
            // Bottom-right
            drawingContext.DrawEllipse(renderBrush, renderPen, rect.BottomRight, renderRadius, renderRadius);
        }
    }
}
