using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelvoTra.Modules.Transition.Controls;
using TelvoTra.Modules.Transition.ViewModels;

namespace TelvoTra.Modules.Transition.Views
{
    /// <summary>
    /// The transition editor: selects the items that are clicked, and makes what the toolbox
    /// drops on the canvas.
    /// </summary>
    public partial class TransitionView : UserControl
    {
        public TransitionView()
        {
            InitializeComponent();
        }

        private TransitionControlViewModel TransitionControl => (DataContext as TransitionViewModel)?.TransitionControl;

        private void Item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs before the DragThumb takes the mouse, so a drag moves what this click selected.
            TransitionControl?.Select((sender as FrameworkElement)?.DataContext as TransitionItemViewModelBase,
                Keyboard.Modifiers.HasFlag(ModifierKeys.Control));
        }

        private void DesignCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == DesignCanvas)
            {
                TransitionControl?.Select(null, false);
            }
        }

        private void ToolBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ToolBoxData data)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, new DragObject { ContentType = data.Type }, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Makes the dragged toolbox type where it is dropped; a callout gets a text box to write
        /// in.
        /// </summary>
        private void DesignCanvas_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(DragObject)) is DragObject dragged && Activator.CreateInstance(dragged.ContentType) is FrameworkElement element)
            {
                if (dragged.DesiredSize.HasValue)
                {
                    element.Width = dragged.DesiredSize.Value.Width;
                    element.Height = dragged.DesiredSize.Value.Height;
                }
                if (element is ContentControl content)
                {
                    content.Content = new TextBox { BorderThickness = new Thickness(0), Background = null, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true };
                }
                var position = e.GetPosition(DesignCanvas);
                Canvas.SetLeft(element, position.X);
                Canvas.SetTop(element, position.Y);
                DesignCanvas.Children.Add(element);
                e.Handled = true;
            }
        }
    }
}
