using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TelvoTra.Modules.Designer.Views;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer.Controls
{
    /// <summary>
    /// A memo's marker on the design canvas, placed at the memo's Left/Top in form coordinates.
    /// Zoom scales it (the canvas binds it to 1 / its own zoom), so it keeps its size on screen.
    /// A click selects it and raises Selected.
    /// </summary>
    public class MemoIcon : Border, IDisposable
    {
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom), typeof(double), typeof(MemoIcon),
            new FrameworkPropertyMetadata(1.0, (d, e) => ((MemoIcon)d).RenderTransform = new ScaleTransform((double)e.NewValue, (double)e.NewValue)));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(MemoIcon),
            new FrameworkPropertyMetadata(false, (d, e) => ((MemoIcon)d).BorderBrush = (bool)e.NewValue ? Brushes.Red : Brushes.DarkGoldenrod));

        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public event EventHandler Selected;

        private Canvas ParentCanvas { get; set; }

        public MemoIcon()
        {
            Width = CentralDesignView.MemoIconSize.Width;
            Height = CentralDesignView.MemoIconSize.Height;
            Background = Brushes.Gold;
            BorderBrush = Brushes.DarkGoldenrod;
            BorderThickness = new Thickness(2);
        }

        /// <summary>
        /// Ties the icon to its memo and to the canvas that it leaves on Dispose; the caller adds it
        /// to the canvas.
        /// </summary>
        public void RegisterCanvas(Canvas canvas, FlowMemo memo)
        {
            ParentCanvas = canvas;
            SetBinding(Canvas.LeftProperty, new Binding(nameof(FlowMemo.Left)) { Source = memo });
            SetBinding(Canvas.TopProperty, new Binding(nameof(FlowMemo.Top)) { Source = memo });
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Handled here, so the canvas under the icon does not start a selection of its own.
            IsSelected = true;
            Selected?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
        }

        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);
            ParentCanvas?.Children.Remove(this);
        }
    }
}
