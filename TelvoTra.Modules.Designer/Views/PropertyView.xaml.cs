using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// The properties tab of the property pane: the selected form's controls to pick from, and the
    /// region that shows the properties of whatever is selected.
    /// </summary>
    public partial class PropertyView : UserControl
    {
        public PropertyView()
        {
            InitializeComponent();
        }
    }
}
