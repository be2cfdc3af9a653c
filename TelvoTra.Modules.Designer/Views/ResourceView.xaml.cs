using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvaRel;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// The project's resources; an item dragged from here carries its ResourceInfo to the canvas.
    /// </summary>
    public partial class ResourceView : UserControl
    {
        public ResourceView()
        {
            InitializeComponent();
        }

        private void ResourceItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && (sender as FrameworkElement)?.DataContext is ResourceInfo resource)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, resource, DragDropEffects.Copy | DragDropEffects.Link);
            }
        }
    }
}
