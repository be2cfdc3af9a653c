using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// Fills the property list while nothing is selected.
    /// </summary>
    public partial class EmptyView : UserControl
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
