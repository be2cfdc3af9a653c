using System.Windows.Controls;
using TelvoTra.Infrastructure.ViewModels;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// The new-project dialog over NewProjectViewModel, shown for the start page's new-project
    /// request.
    /// </summary>
    public partial class NewProjectView : UserControl
    {
        public NewProjectView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards every selection change to the view model. Nothing runs while DataContext is not
        /// a NewProjectViewModel.
        /// </summary>
        private void TargetDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as NewProjectViewModel)?.TargetDeviceSelectionChangeCommand.Execute();
        }

        /// <summary>
        /// Same forwarding for the theme list.
        /// </summary>
        private void Theme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as NewProjectViewModel)?.ThemeSelectionChangeCommand.Execute();
        }
    }
}
