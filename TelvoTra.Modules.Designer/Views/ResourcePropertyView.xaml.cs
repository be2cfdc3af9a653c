using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// The properties of the resource picked in the resource list.
    /// </summary>
    public partial class ResourcePropertyView : UserControl
    {
        public ResourcePropertyView()
        {
            InitializeComponent();
        }
    }
}
