/*
 * A WPF user control that holds an integer Value kept between Minimum and Maximum, with handlers
 * that step it up or down by one. Each property has a coerce callback that clamps it against the
 * others, and changing either bound re-coerces Value. A Maximum of zero or less is treated as no
 * upper limit. Any change to the coerced Value raises TextChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvaRel.UserControls {
    /// <summary>
    /// NumericUpDown.xaml 的互動邏輯
    /// </summary>
    public partial class NumericUpDown : UserControl {
        /// <summary>
        /// Registered two-way by default, so a plain binding writes stepped values back to its
        /// source; coercion runs before the change callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnValuablePropertyChanged), new CoerceValueCallback(CoerceValue)));

        public NumericUpDown() {
            InitializeComponent();
        }

        public int Value {

            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the coerced value differs from the old one, so clamped writes
        /// that leave Value unchanged raise nothing.
        /// </summary>
        private static void OnValuablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericUpDown sliderValues = d as NumericUpDown;

            if (sliderValues != null && sliderValues.TextChanged != null)
                sliderValues.TextChanged(sliderValues, null);
        }

        /// <summary>
        /// With Minimum 2 and Maximum 10, 15 becomes 10 and 0 becomes 2; with Maximum 0, 15 stays
        /// 15.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object baseValue) {
            NumericUpDown obj = d as NumericUpDown;
            int newValue = (int)baseValue;

            if (newValue >= obj.Maximum && obj.Maximum > 0)
                newValue = obj.Maximum;
            if (newValue <= obj.Minimum)
                newValue = obj.Minimum;

            return newValue;
        }

        public int Minimum {

            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Re-runs Value's coercion so it stays inside the new range.
        /// </summary>
        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            d.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// A positive Maximum caps the minimum: with Maximum 5, setting 8 yields 5.
        /// </summary>
        private static object CoerceMinimumValue(DependencyObject d, object baseValue) {
            NumericUpDown obj = d as NumericUpDown;
            int newValue = (int)baseValue;

            if (newValue > obj.Maximum && obj.Maximum > 0)
                newValue = obj.Maximum;

            return newValue;
        }

        public int Maximum {

            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            d.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// With Minimum 3, setting 0 or 1 yields 3, so Maximum is unbounded only while Minimum is
        /// zero or less.
        /// </summary>
        private static object CoerceMaximumValue(DependencyObject d, object baseValue) {
            NumericUpDown obj = d as NumericUpDown;
            int newValue = (int)baseValue;

            if (newValue < obj.Minimum)
                newValue = obj.Minimum;

            return newValue;
        }

        /// <summary>
        /// Both bounds default to 0, which gives no upper limit and no values below zero.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(int), typeof(NumericUpDown),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnMinimumPropertyChanged), new CoerceValueCallback(CoerceMinimumValue)));

        public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(int), typeof(NumericUpDown),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnMaximumPropertyChanged), new CoerceValueCallback(CoerceMaximumValue)));

        /// <summary>
        /// Raised with null event arguments.
        /// </summary>
        public event System.EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// The Value setter still coerces, so this check only avoids a no-op write.
        /// </summary>
        private void ValuePlus(object sender, RoutedEventArgs e) {
            if (Value < Maximum || Maximum <= 0)
                Value++;
        }

        private void ValueMinus(object sender, RoutedEventArgs e) {
            if (Value > Minimum)
                Value--;
        }
    }
}
