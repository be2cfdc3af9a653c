/*
 * A dialog that renames an XML node: it shows the node's path without the root, and Edit copies
 * the entered text into the node's last attribute before closing with DialogResult true, while
 * Cancel closes with false.
 */
using System.Windows;
using System.Xml.Linq;
using TelvoTra.Infrastructure.Services;
using System.Windows.Controls;
using TelvoTra.Infrastructure.Helpers;
using Prism.Events;
using System.Windows.Media;

namespace TelvoTra.Modules.Business.Views
{
    internal static class Utils
    {
        /// <summary>
        /// Walks up the visual tree starting at obj itself, and returns the first match or null
        /// once the root is passed.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }


    /// <summary>
    /// EditBusinessView.xaml の相互作用ロジック
    /// </summary>
    public partial class EditBusinessView : Window
    {
        private XElement element = null;

        public EditBusinessView(XElement element)
        {
            InitializeComponent();

            // 最初に画面中央に表示
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            this.element = element;
            EditXMLPath.Content = GetPathToNode.GetPathToNodeWithoutRoot(element);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Empty text leaves the attribute unchanged, yet the dialog still reports true.
            if (!string.IsNullOrEmpty(nameTextBox.Text) && element != null)
            {
                element.LastAttribute.Value = nameTextBox.Text;
            }

            this.DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
