// Stand-in for the Xceed WPF Toolkit: text and combo boxes with a watermark.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox that shows Watermark (a string or an element) in grey behind its text while the
    /// text is empty.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox),
                new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private Brush ownBackground;
        private bool showing;

        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            var show = string.IsNullOrEmpty(Text) && Watermark != null;
            if (show)
            {
                if (!showing)
                {
                    ownBackground = Background;
                    showing = true;
                }
                var label = new Label
                {
                    Content = Watermark,
                    Foreground = Brushes.Gray,
                    Background = ownBackground ?? Brushes.White,
                    Padding = new Thickness(2, 0, 2, 0),
                };
                Background = new VisualBrush(label) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
            }
            else if (showing)
            {
                Background = ownBackground;
                showing = false;
            }
        }
    }

    public class WatermarkComboBox : ComboBox
    {
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>The program imports this namespace and calls nothing in it.</summary>
    public class PropertyGrid : Control
    {
    }
}
