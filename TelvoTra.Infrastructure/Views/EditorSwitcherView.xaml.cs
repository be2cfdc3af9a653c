using System.Windows.Controls;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// Switches between the business, transition and design editors through
    /// EditorSwitcherViewModel.NavigateCommand.
    /// </summary>
    public partial class EditorSwitcherView : UserControl
    {
        public EditorSwitcherView()
        {
            InitializeComponent();
        }
    }
}
