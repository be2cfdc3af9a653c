/*
 * Keeps a bindable SelectedItem dependency property in step with a TreeView's selection, since the
 * TreeView's own SelectedItem is read-only. Attaching subscribes to the tree's SelectedItemChanged
 * event and copies each new selection into the property. Setting the property from a binding
 * reaches back into the tree only when the value is itself a TreeViewItem, which is then marked
 * selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TelvoTra.Infrastructure.Behaviors
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        #region SelectedItem Property

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Data items bound from a view model are not TreeViewItem containers, so for them this
            // cast yields null and the tree's selection is left as it is.
            TreeViewItem item = e.NewValue as TreeViewItem;
            if (item != null)
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Guarded so that detaching when no tree is associated does not throw.
            if (this.AssociatedObject != null)
                this.AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.SelectedItem = e.NewValue;
        }
    }

}
