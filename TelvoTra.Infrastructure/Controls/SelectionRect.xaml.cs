/*
 * A selection rectangle placed on a Canvas, whose dependency properties forward their values to
 * the named child elements BorderLine, Fill and Transform. Left and Top become the attached
 * Canvas.Left and Canvas.Top values, and Angle rotates the content through Transform. When Left or
 * Top moves, Transform's center is moved the opposite way, so the rotation center stays put in
 * canvas coordinates. RotCenterX and RotCenterY read and write that center in canvas coordinates
 * rather than relative to the control. Every change callback uses the named children, which exist
 * only once the constructor's InitializeComponent has run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelvoTra.Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for SelectionRect.xaml
    /// </summary>
    public partial class SelectionRect : UserControl
    {
        public Point InitialPosition { get; set; }


        #region Dependency properties
        static SelectionRect()
        {
            // The inherited Control properties get new metadata here, so that setting
            // BorderThickness or BorderBrush on this control copies the value onto BorderLine.
            BorderThicknessProperty.OverrideMetadata(typeof(SelectionRect),
                new FrameworkPropertyMetadata(OnBorderThicknessChanged));


            BorderBrushProperty.OverrideMetadata(typeof(SelectionRect),
                new FrameworkPropertyMetadata(OnBorderBrushChanged));
        }

        private static void OnBorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;
            if (rect != null)
            {
                rect.BorderLine.BorderThickness = rect.BorderThickness;
            }
        }

        private static void OnBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;
            if (rect != null)
            {
                rect.BorderLine.BorderBrush = rect.BorderBrush;
            }
        }

        /// <summary>
        /// Identifies the <see cref="FillBrush"/> dependency property.
        /// </summary>
        public static DependencyProperty FillBrushProperty = DependencyProperty
            .Register("FillBrush", typeof(Brush), typeof(SelectionRect),
            new FrameworkPropertyMetadata(OnFillBrushChanged)
        );

        public Brush FillBrush
        {
            get { return (Brush)GetValue(FillBrushProperty); }
            set { SetValue(FillBrushProperty, value); }
        }

        private static void OnFillBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;

            if (rect != null)
            {
                // The brush goes to the Fill property of the child element that is itself named
                // Fill.
                rect.Fill.Fill = rect.FillBrush;
            }
        }


        /// <summary>
        /// No default is given, so Left starts at 0.0, and the first change has a double OldValue
        /// to cast.
        /// </summary>
        public static DependencyProperty LeftProperty = DependencyProperty
            .Register("Left", typeof(double), typeof(SelectionRect),
            new FrameworkPropertyMetadata(OnLeftChanged)
        );

        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        private static void OnLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;
            if (rect != null)
            {
                rect.SetValue(Canvas.LeftProperty, rect.Left);
                // Shifting the local center by the opposite of the move keeps RotCenterX fixed: if
                // Left goes from 10 to 25, CenterX drops by 15, and CenterX plus Left is
                // unchanged.
                rect.Transform.CenterX -= rect.Left - (double)e.OldValue;
            }
        }


        public static DependencyProperty TopProperty = DependencyProperty
            .Register("Top", typeof(double), typeof(SelectionRect),
            new FrameworkPropertyMetadata(OnTopChanged)
        );

        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); ; }
        }

        private static void OnTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;
            if (rect != null)
            {
                rect.SetValue(Canvas.TopProperty, rect.Top);
                // Does the same for the vertical axis as OnLeftChanged does for the horizontal
                // one, keeping RotCenterY constant while Top changes.
                rect.Transform.CenterY -= rect.Top - (double)e.OldValue;
            }
        }

        public double RotCenterX
        {
            // Converts the local rotation center to canvas coordinates: with Left 50 and CenterX
            // 20 the result is 70, and setting 70 back stores CenterX 20.
            get { return Transform.CenterX + Left; }
            set { Transform.CenterX = value - Left; }
        }

        public double RotCenterY
        {
            get { return Transform.CenterY + Top; }
            set { Transform.CenterY = value - Top; }
        }

        /// <summary>
        /// The angle starts at 0.0 and is copied to Transform only when it changes.
        /// </summary>
        public static DependencyProperty AngleProperty = DependencyProperty
            .Register("Angle", typeof(double), typeof(SelectionRect),
            new FrameworkPropertyMetadata(0.0, OnAngleChanged)
        );

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); ; }
        }

        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectionRect rect = d as SelectionRect;
            if (rect != null)
            {
                rect.Transform.Angle = rect.Angle;

            }
        }

        #endregion

        public SelectionRect()
        {
            // Creates the named BorderLine, Fill and Transform elements that all the change
            // callbacks above depend on.
            InitializeComponent();
        }

    }
}
