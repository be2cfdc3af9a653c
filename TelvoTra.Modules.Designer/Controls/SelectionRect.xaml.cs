/*
 * Draws a selection rectangle on a Canvas using dependency properties that forward their values to
 * the named inner parts BorderLine, Fill and Transform. Left and Top also set the Canvas attached
 * position. Each time Left or Top moves, the Transform's center is shifted by the opposite amount,
 * so the rotation center stays fixed in canvas coordinates. RotCenterX and RotCenterY read and
 * write that center in canvas coordinates by adding or subtracting Left and Top.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Controls
{
    /// <summary>
    /// SelectionRect.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectionRect : UserControl
    {
        /// <summary>
        /// Runs once per type, so each property is registered exactly once, before any instance
        /// exists.
        /// </summary>
        static SelectionRect()
        {
            // Overriding the inherited metadata adds callbacks that copy the control's own border
            // settings onto BorderLine.
            BorderThicknessProperty.OverrideMetadata(
                typeof(SelectionRect),
                new FrameworkPropertyMetadata(OnBorderThicknessChanged));
            BorderBrushProperty.OverrideMetadata(
                typeof(SelectionRect),
                new FrameworkPropertyMetadata(OnBorderBrushChanged));

            // No default is given, so FillBrush starts as null until set.
            FillBrushProperty = DependencyProperty.Register(
                      "FillBrush",
                      typeof(System.Windows.Media.Brush),
                      typeof(SelectionRect),
                      new FrameworkPropertyMetadata(OnFillBrushChanged));

            // Left and Top have no explicit default, so they start at 0.0; that is the OldValue
            // the first change callback sees.
            LeftProperty = DependencyProperty.Register(
                      "Left",
                      typeof(double),
                      typeof(SelectionRect),
                      new FrameworkPropertyMetadata(OnLeftChanged));
            TopProperty = DependencyProperty.Register(
                      "Top",
                      typeof(double),
                      typeof(SelectionRect),
                      new FrameworkPropertyMetadata(OnTopChanged));
            AngleProperty = DependencyProperty.Register(
                      "Angle",
                      typeof(double),
                      typeof(SelectionRect),
                      new FrameworkPropertyMetadata(0.0, OnAngleChanged));
        }

        private static void OnBorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                ctrl.BorderLine.BorderThickness = ctrl.BorderThickness;
            }
        }

        private static void OnBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                ctrl.BorderLine.BorderBrush = ctrl.BorderBrush;
            }
        }

        #region 描画ブラシ依存関係プロパティ

        public static DependencyProperty FillBrushProperty;
        public System.Windows.Media.Brush FillBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(FillBrushProperty); }
            set { SetValue(FillBrushProperty, value); }
        }
        private static void OnFillBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                ctrl.Fill.Fill = ctrl.FillBrush;
            }
        }
        #endregion

        #region 始点
        /// <summary>
        /// A plain CLR property with no change callback, so it cannot be bound and does not move
        /// the control.
        /// </summary>
        public Point InitialPosition { get; set; }
        #endregion

        #region Left 依存関係プロパティ
        public static DependencyProperty LeftProperty;
        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }
        private static void OnLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                // Sets the Canvas attached property, so position only takes effect when the parent
                // is a Canvas.
                ctrl.SetValue(Canvas.LeftProperty, ctrl.Left);
                // Example: CenterX 50 with Left 10 puts the center at 60 on the canvas; moving
                // Left to 30 makes CenterX 30, and 30+30 is still 60.
                ctrl.Transform.CenterX -= (ctrl.Left - (double)e.OldValue);
            }
        }
        #endregion

        #region Top 依存関係プロパティ
        public static DependencyProperty TopProperty;
        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }
        private static void OnTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                ctrl.SetValue(Canvas.TopProperty, ctrl.Top);
                // Same compensation as Left, applied on the vertical axis.
                ctrl.Transform.CenterY -= (ctrl.Top - (double)e.OldValue);
            }
        }
        #endregion

        #region Angle 依存関係プロパティ
        public static DependencyProperty AngleProperty;
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionRect ctrl)
            {
                // Only the angle changes here; the center set through Left, Top or RotCenter is
                // kept.
                ctrl.Transform.Angle = ctrl.Angle;
            }
        }
        #endregion

        #region 回転中心
        /// <summary>
        /// 回転中心X
        /// </summary>
        public double RotCenterX
        {
            // Converts between the Transform's local center and canvas coordinates; with Left 30,
            // setting RotCenterX to 60 stores CenterX 30.
            get { return Transform.CenterX + Left; }
            set { Transform.CenterX = value - Left; }
        }
        /// <summary>
        /// 回転中心Y
        /// </summary>
        public double RotCenterY
        {
            get { return Transform.CenterY + Top; }
            set { Transform.CenterY = value - Top; }
        }
        #endregion

        public SelectionRect()
        {
            // The change callbacks dereference BorderLine, Fill and Transform, so these properties
            // must not be set before this call creates them.
            this.InitializeComponent();
        }
    }
}
