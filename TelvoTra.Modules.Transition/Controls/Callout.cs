/*
 * Draws a speech-bubble outline with rounded corners and a pointer at the lower left. The outline
 * is filled with Background and stroked with BorderBrush, and the content sits inside the body
 * above the pointer. Layout and drawing both read the Width and Height properties, which the
 * constructor sets to 100 by 60, rather than the arranged size. Any property change, including
 * CornerRadius, triggers a redraw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace TelvoTra.Modules.Transition.Controls
{
    public class Callout : ContentControl
    {
        /// <summary>
        /// ARROWLENGTH is the pointer's height below the body and also the x position of its tip
        /// and back edge; MAXRADIUS is the space layout reserves for the corners.
        /// </summary>
        private const double ARROWLENGTH = 20;
        private const double MAXRADIUS = 10;
        /// <summary>
        /// Plain CLR property rather than a dependency property, so its setter redraws itself; it
        /// is the corner arcs' radius and how far each straight edge stops short of a corner.
        /// </summary>
        public double CornerRadius
        {
            get { return FCornerRadius; }
            set { FCornerRadius = value; InvalidateVisual(); }
        }
        private double FCornerRadius;

        /// <summary>
        /// These defaults keep every Callout out of keyboard focus and tab navigation.
        /// </summary>
        static Callout()
        {
            FocusableProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(false));
            IsTabStopProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(false));
        }

        public Callout()
        {
            Width = 100;
            Height = 60;
            Background = Brushes.GhostWhite;
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(1);
            FCornerRadius = 6;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // With the 100 by 60 defaults the content gets 90 by 30 at (5,5), so it ends at y=35,
            // five units above the body's bottom at y=40 where the pointer begins.
            Size lContentAvailableSize = new Size(Width - MAXRADIUS, Height - ARROWLENGTH - MAXRADIUS);
            UIElement lContent = null;

            if (VisualChildrenCount > 0)
            {
                lContent = GetVisualChild(0) as UIElement;
            }

            if (lContent != null)
            {
                lContent.Arrange(new Rect(5, 5, lContentAvailableSize.Width, lContentAvailableSize.Height));
            }
            // The whole offered size is reported as used, whatever the content's size.
            return arrangeBounds;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // BorderThickness is made uniform because OnRender strokes with one pen width taken
            // from Left: (3,1,1,1) becomes 3 on every side, and a zero Left becomes 1.
            if (e.Property == BorderThicknessProperty)
            {
                Thickness lNewValue = (Thickness)e.NewValue;
                if (lNewValue.Left != 0)
                {
                    BorderThickness = new Thickness(lNewValue.Left);
                }
                else
                {
                    BorderThickness = new Thickness(1);
                }
            }
            // Every property change redraws, not only border changes.
            InvalidateVisual();
            base.OnPropertyChanged(e);
        }

        protected override void OnRender(DrawingContext context)
        {
            // The outline is one figure traced clockwise from (R,0), where R is the corner radius.
            // It runs along the top edge, the top-right arc, the right edge and the bottom-right
            // arc. It then goes left along the body's bottom, round the pointer, to the
            // bottom-left arc, and up the left edge and top-left arc back to the start.
            LineSegment lTopLineSegment = new LineSegment(new Point(Width - FCornerRadius, 0), true);
            ArcSegment lTopArcSegment = new ArcSegment();
            // Equal radii of R make each arc a quarter circle joining edge ends that lie R units
            // either side of a corner.
            lTopArcSegment.Size = new Size(FCornerRadius, FCornerRadius);
            lTopArcSegment.RotationAngle = 90;
            lTopArcSegment.IsLargeArc = false;
            lTopArcSegment.SweepDirection = SweepDirection.Clockwise;
            lTopArcSegment.Point = new Point(Width, FCornerRadius);
            LineSegment lRightLineSegment = new LineSegment(new Point(Width, Height - ARROWLENGTH - FCornerRadius), true);
            ArcSegment lBottomArcSegment = new ArcSegment();
            lBottomArcSegment.Size = new Size(FCornerRadius, FCornerRadius);
            lBottomArcSegment.RotationAngle = 90;
            lBottomArcSegment.IsLargeArc = false;
            lBottomArcSegment.SweepDirection = SweepDirection.Clockwise;
            lBottomArcSegment.Point = new Point(Width - FCornerRadius, Height - ARROWLENGTH);
            // With W=100, H=60 and R=6, the body's bottom is y=40; the pointer leaves it at x=40,
            // reaches its tip at (20,60) and returns straight up to (20,40).
            LineSegment lBottomLineSegment1 = new LineSegment(new Point(40, Height - ARROWLENGTH), true);
            LineSegment lBottomLineSegment2 = new LineSegment(new Point(ARROWLENGTH, Height), true);
            LineSegment lBottomLineSegment3 = new LineSegment(new Point(ARROWLENGTH, Height - ARROWLENGTH), true);
            LineSegment lBottomLineSegment4 = new LineSegment(new Point(FCornerRadius, Height - ARROWLENGTH), true);
            ArcSegment lLeftArcSegment = new ArcSegment();
            lLeftArcSegment.Size = new Size(FCornerRadius, FCornerRadius);
            lLeftArcSegment.RotationAngle = 90;
            lLeftArcSegment.IsLargeArc = false;
            lLeftArcSegment.SweepDirection = SweepDirection.Clockwise;
            lLeftArcSegment.Point = new Point(0, Height - ARROWLENGTH - FCornerRadius);
            LineSegment lLeftLineSegment = new LineSegment(new Point(0, FCornerRadius), true);
            ArcSegment lLeftTopArcSegment = new ArcSegment();
            lLeftTopArcSegment.Size = new Size(FCornerRadius, FCornerRadius);
            lLeftTopArcSegment.RotationAngle = 90;
            lLeftTopArcSegment.IsLargeArc = false;
            lLeftTopArcSegment.SweepDirection = SweepDirection.Clockwise;
            lLeftTopArcSegment.Point = new Point(FCornerRadius, 0);
            PathSegmentCollection lPathSegmentCollection = new PathSegmentCollection();
            lPathSegmentCollection.Add(lTopLineSegment);
            lPathSegmentCollection.Add(lTopArcSegment);
            lPathSegmentCollection.Add(lRightLineSegment);
            lPathSegmentCollection.Add(lBottomArcSegment);
            lPathSegmentCollection.Add(lBottomLineSegment1);
            lPathSegmentCollection.Add(lBottomLineSegment2);
            lPathSegmentCollection.Add(lBottomLineSegment3);
            lPathSegmentCollection.Add(lBottomLineSegment4);
            lPathSegmentCollection.Add(lLeftArcSegment);
            lPathSegmentCollection.Add(lLeftLineSegment);
            lPathSegmentCollection.Add(lLeftTopArcSegment);
            PathFigure lPathFigure = new PathFigure();
            lPathFigure.StartPoint = new Point(FCornerRadius, 0);
            lPathFigure.Segments = lPathSegmentCollection;
            PathFigureCollection lPathFigureCollection = new PathFigureCollection();
            lPathFigureCollection.Add(lPathFigure);
            PathGeometry lPathGeometry = new PathGeometry(lPathFigureCollection);
            Pen lPen = new Pen(this.BorderBrush, this.BorderThickness.Left);
            context.DrawGeometry(Background, lPen, lPathGeometry);
        }
    }
}
