using System.Windows;
using System.Windows.Controls;
using TelvoTra.Infrastructure.ViewModels;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// The project-setting dialog over FlowPropertyViewModel. Closing it lets the view model roll
    /// back what a cancelled edit changed.
    /// </summary>
    public partial class FlowPropertyView : UserControl
    {
        public FlowPropertyView()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as FlowPropertyViewModel)?.Unloaded();
        }
    }
}
