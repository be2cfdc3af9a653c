using System;
using System.Windows;
using System.Windows.Controls;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// Zoom bar. The slider moves on the logarithm of Zoom, so each step scales by the same factor
    /// at any zoom.
    /// </summary>
    public partial class SliderBarView : UserControl
    {
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(SliderBarView),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, RangeChanged));

        public static readonly DependencyProperty MinZoomProperty =
            DependencyProperty.Register(nameof(MinZoom), typeof(double), typeof(SliderBarView),
                new FrameworkPropertyMetadata(0.05, RangeChanged));

        public static readonly DependencyProperty MaxZoomProperty =
            DependencyProperty.Register(nameof(MaxZoom), typeof(double), typeof(SliderBarView),
                new FrameworkPropertyMetadata(20.0, RangeChanged));

        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        public double MinZoom
        {
            get => (double)GetValue(MinZoomProperty);
            set => SetValue(MinZoomProperty, value);
        }

        public double MaxZoom
        {
            get => (double)GetValue(MaxZoomProperty);
            set => SetValue(MaxZoomProperty, value);
        }

        /// <summary>
        /// Breaks the feedback loop: writing slider.Value raises Slider_ValueChanged, and writing
        /// Zoom raises RangeChanged, which would write the slider again.
        /// </summary>
        private bool updating;

        public SliderBarView()
        {
            InitializeComponent();
            UpdateSlider();
        }

        private static void RangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SliderBarView)d).UpdateSlider();
        }

        private void UpdateSlider()
        {
            // slider is null before InitializeComponent, so earlier property changes are skipped.
            // The constructor calls this again afterwards.
            if (slider == null || updating)
            {
                return;
            }
            updating = true;
            // Math.Log needs positive values; a zoom of 0 gives negative infinity. With the
            // defaults the range is about -3.0 to 3.0, with Zoom 1 at 0.
            slider.Minimum = Math.Log(MinZoom);
            slider.Maximum = Math.Log(MaxZoom);
            // The bounds are set before Value, so Value is clamped to the new range, not the old
            // one.
            slider.Value = Math.Log(Zoom);
            updating = false;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updating)
            {
                updating = true;
                // Inverse of the log mapping: slider value 0 gives Zoom 1, and about 0.69 gives 2.
                Zoom = Math.Exp(e.NewValue);
                updating = false;
            }
        }
    }
}
