using System.Windows.Controls;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// The version dialog over VersionFormViewModel.
    /// </summary>
    public partial class VersionFormView : UserControl
    {
        public VersionFormView()
        {
            InitializeComponent();
        }
    }
}
