/*
 * A small square handle control meant to sit on a Canvas. Its Size property resizes the inner
 * Handle element. X and Y read and write the handle's centre by offsetting Canvas.Left/Top by half
 * of Size. The Direction given to the constructor picks the matching resize cursor. Because the
 * offset uses the current Size, changing Size after X/Y have been set keeps Left/Top and so moves
 * the centre.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelvoTra.Infrastructure.Controls
{
    /// <summary>
    /// Logique d'interaction pour GrabHandle.xaml
    /// </summary>
    public partial class GrabHandle : UserControl
    {
        /// <summary>
        /// The registered default is 0.0, but the constructor sets 5.0. OnSizeChanged copies every
        /// new value onto the Handle element's Width and Height.
        /// </summary>
        public static DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(GrabHandle), new FrameworkPropertyMetadata(0.0, OnSizeChanged));
        static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GrabHandle t)
            {
                t.Handle.Width = t.Size;
                t.Handle.Height = t.Size;
            }
        }
        public double Size
        {
            get
            {
                return (double)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        /// <summary>
        /// X is the centre, not the left edge. For example, with Size 5, setting X = 100 stores
        /// Canvas.Left = 97.5, and reading it back gives 97.5 + 2.5 = 100. If Canvas.Left was never
        /// set, its default is NaN, so X reads as NaN.
        /// </summary>
        public double X
        {
            get
            {
                return (double)GetValue(Canvas.LeftProperty) + Size / 2;
            }
            set
            {
                SetValue(Canvas.LeftProperty, value - Size / 2);
            }
        }
        public double Y
        {
            get
            {
                return (double)GetValue(Canvas.TopProperty) + Size / 2;
            }
            set
            {
                SetValue(Canvas.TopProperty, value - Size / 2);
            }
        }
        /// <summary>
        /// A snapshot of the centre built from X and Y. Moving the handle needs the X and Y
        /// setters.
        /// </summary>
        public Point Position
        {
            get
            {
                return new Point(X, Y);
            }
        }
        /// <summary>
        /// InitializeComponent must run first, because setting Size fires OnSizeChanged, which
        /// writes to the Handle element that XAML creates.
        /// </summary>
        public GrabHandle(HandlePosition position)
        {
            InitializeComponent();
            Direction = position;
            Size = 5.0;
        }

        public enum HandlePosition
        {
            None,
            LeftTop,
            LeftMiddle,
            LeftBottom,
            MiddleBottom,
            RightBottom,
            RightMiddle,
            RightTop,
            MiddleTop,
        }
        /// <summary>
        /// Write-only. Opposite corners share a diagonal cursor, and opposite edge midpoints share
        /// a horizontal or vertical one. None leaves the cursor unchanged.
        /// </summary>
        public HandlePosition Direction
        {
            set
            {
                switch (value)
                {
                    case HandlePosition.LeftTop:
                    case HandlePosition.RightBottom:
                        Cursor = Cursors.SizeNWSE;
                        break;
                    case HandlePosition.LeftMiddle:
                    case HandlePosition.RightMiddle:
                        Cursor = Cursors.SizeWE;
                        break;
                    case HandlePosition.LeftBottom:
                    case HandlePosition.RightTop:
                        Cursor = Cursors.SizeNESW;
                        break;
                    case HandlePosition.MiddleBottom:
                    case HandlePosition.MiddleTop:
                        Cursor = Cursors.SizeNS;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Passes straight through to the inner Handle element's Fill, so no dependency property or
        /// binding support sits on this control for it.
        /// </summary>
        public Brush Fill { get { return Handle.Fill; } set { Handle.Fill = value; } }
    }
}
