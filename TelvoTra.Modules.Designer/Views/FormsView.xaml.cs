/*
 * Code-behind for a WPF view that lists forms, filters them by the chosen group and the search
 * text, and turns mouse and command input into calls on the FormsViewModel held in DataContext.
 * The view never edits forms itself: moves, duplicates, creates and deletes are sent to the view
 * model as a set of UniId values plus a target FormModel and an offset or position flag. The
 * selection in FormList is the shared state behind most handlers, so commands act on every
 * selected form, not only the row that raised them. When the bound list is replaced, TargetUpdated
 * resets the search, group and selection and applies the filter to the new list's view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Modules.Designer.ViewModels;

namespace TelvoTra.Modules.Designer.Views
{
    public partial class FormsView
    {
        /// <summary>
        /// One static routed command per list action, so a single shared instance exists for each;
        /// every one has a matching Executed and CanExecute handler pair further down.
        /// </summary>
        public static ICommand MoveBeforeCommand { get; } = new RoutedCommand();
        public static ICommand MoveAfterCommand { get; } = new RoutedCommand();
        public static ICommand DuplicateBeforeCommand { get; } = new RoutedCommand();
        public static ICommand DuplicateAfterCommand { get; } = new RoutedCommand();
        public static ICommand CreateBeforeCommand { get; } = new RoutedCommand();
        public static ICommand CreateAfterCommand { get; } = new RoutedCommand();
        public static ICommand CreateLastCommand { get; } = new RoutedCommand();
        public static ICommand DeleteCommand { get; } = new RoutedCommand();
        
        public FormsView()
        {
            InitializeComponent();
        }

        //
        // Group Boxes
        //
        private void GroupName_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateFormFilter();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFormFilter();
        }

        /// <summary>
        /// The filter lambda captures the group key and search text as they are when this runs, so
        /// it has to be rebuilt whenever either input changes; that is why both change handlers
        /// call it.
        /// </summary>
        private void UpdateFormFilter()
        {
            // Change handlers can fire while InitializeComponent is still building the tree,
            // before FormList has been assigned.
            if (FormList == null)
                return;

            var view = CollectionViewSource.GetDefaultView(FormList.ItemsSource);
            if(view != null)
            {
                // With no group selected (the chosen group lost its last form) every group shows.
                var groupName = (GroupList.SelectedItem as KeyValuePair<string, string>?)?.Key;
                var formName = SearchBox.Text;
                // A form passes only if both tests hold; string.Contains is ordinal, so the search
                // is case-sensitive, and a form with no name fails whenever search text is set.
                view.Filter = x =>
                    (groupName == null || groupName == (x as FormModel)?.Form?.Value?.GroupName) &&
                    (formName == null || (x as FormModel)?.Form?.Value?.Name?.Contains(formName) == true);
            }
        }

        //
        // Form Items
        //
        private void FormList_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (FormList == null)
                return;

            // With several rows selected the view model gets the whole set; with one or none it
            // gets the single item, which is null when the selection is empty.
            if (FormList.SelectedItems.Count > 1)
            {
                var forms = FormList.SelectedItems.OfType<FormModel>();
                (DataContext as FormsViewModel)?.OnFormsSelected(forms);
            }
            else
            {
                (DataContext as FormsViewModel)?.OnFormSelected(FormList.SelectedItem as FormModel);
            }
        }

        private void FormItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            if (grid?.DataContext is FormModel form)
            {
                // The dragged FormModel itself is the drag payload, which the DragOver and Drop
                // handlers read back by type.
                DragDrop.DoDragDrop(grid, form, DragDropEffects.Move);
            }
        }

        private void FormItem_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(FormModel)))
            {
                var form = e.Data.GetData(typeof(FormModel)) as FormModel;
                var item = (sender as Grid)?.DataContext as FormModel;

                // Dropping a form onto its own row is refused by comparing UniId values.
                if (form == null || item == null || form.Form.Value.UniId == item.Form.Value.UniId)
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                }

                // The event is marked handled in both branches so the chosen effect is not
                // overridden by other handling.
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void FormItem_Drop(object sender, DragEventArgs e)
        {
            var grid = sender as Grid;
            var item = grid?.DataContext as FormModel;
            if (item != null && e.Data.GetDataPresent(typeof(FormModel)))
            {
                var form = e.Data.GetData(typeof(FormModel)) as FormModel;
                if (form == null || form.Form.Value.UniId == item.Form.Value.UniId)
                {
                    return;
                }

                // The dragged form is added to the selected ones, so dragging an unselected row
                // still moves it along with the current selection.
                var formSet = new HashSet<long>(FormList.SelectedItems.OfType<FormModel>().Select(f => f.Form.Value.UniId));
                formSet.Add(form.Form.Value.UniId);

                // Example: on a row 40 units high, a drop at Y = 15 is above the midpoint of 20
                // and yields 0; a drop at Y = 25 yields 1.
                int beforeAfter = e.GetPosition(grid).Y < grid.ActualHeight / 2 ? 0 : 1;
                (DataContext as FormsViewModel)?.MoveFormsAt(formSet, item, beforeAfter, false);
                e.Handled = true;
            }
        }

        //
        // Commands
        //
        private void ExecutedMoveBeforeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // This repeats the CanExecute rule, so nothing is sent when the first listed item
                // is part of the selection.
                if (FormList.Items.Count == 0 || FormList.SelectedItems.Contains(FormList.Items[0]))
                {
                    return;
                }

                HashSet<long> formSet = new HashSet<long>(FormList.SelectedItems.OfType<FormModel>().Select(f => f.Form.Value.UniId));
                // Move-before passes an offset of -1 with clone off, measured against the row that
                // raised the command.
                if (formSet.Count == 0)
                {
                    return;
                }

                (DataContext as FormsViewModel)?.MoveFormsAt(formSet, item, offset: -1, clone: false);
            }
        }

        private void CanExecuteMoveBeforeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled when the list or selection is empty or when the first item is already
            // selected.
            e.CanExecute = FormList.Items.Count > 0 && FormList.SelectedItems.Count > 0 && !FormList.SelectedItems.Contains(FormList.Items[0]);
        }

        private void ExecutedMoveAfterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // Move-after passes an offset of 2 with clone off.
                HashSet<long> formSet = new HashSet<long>(FormList.SelectedItems.OfType<FormModel>().Select(f => f.Form.Value.UniId));
                if (formSet.Count == 0)
                {
                    return;
                }

                (DataContext as FormsViewModel)?.MoveFormsAt(formSet, item, offset: 2, clone: false);
            }
        }

        private void CanExecuteMoveAfterCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled when the list or selection is empty or when the last item is selected.
            e.CanExecute = FormList.Items.Count > 0 && FormList.SelectedItems.Count > 0 && !FormList.SelectedItems.Contains(FormList.Items[FormList.Items.Count - 1]);
        }

        private void ExecutedDuplicateBeforeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // Duplicate-before passes an offset of 0 with clone on, so the selected forms are
                // copied rather than moved.
                HashSet<long> formSet = new HashSet<long>(FormList.SelectedItems.OfType<FormModel>().Select(f => f.Form.Value.UniId));
                if (formSet.Count == 0)
                {
                    return;
                }

                (DataContext as FormsViewModel)?.MoveFormsAt(formSet, item, offset: 0, clone: true);
            }
        }

        private void CanExecuteDuplicateBeforeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormList.SelectedItems.Count > 0;
        }

        private void ExecutedDuplicateAfterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // Duplicate-after passes an offset of 1 with clone on.
                HashSet<long> formSet = new HashSet<long>(FormList.SelectedItems.OfType<FormModel>().Select(f => f.Form.Value.UniId));
                if (formSet.Count == 0)
                {
                    return;
                }

                (DataContext as FormsViewModel)?.MoveFormsAt(formSet, item, offset: 1, clone: true);
            }
        }

        private void CanExecuteDuplicateAfterCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormList.SelectedItems.Count > 0;
        }

        private void ExecutedCreateBeforeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // The new form is given the key of the selected group, which is null when no group
                // is chosen.
                var groupName = (GroupList.SelectedItem as KeyValuePair<string, string>?)?.Key;
                var newForm = (DataContext as FormsViewModel)?.CreateFormAt(item, 0, groupName);
                if (newForm != null)
                {
                    // Selecting the new form raises SelectionChanged, which in turn reports it to
                    // the view model.
                    FormList.SelectedItem = newForm;
                    FormList.ScrollIntoView(newForm);
                }
            }
        }

        private void CanExecuteCreateBeforeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExecutedCreateAfterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                var groupName = (GroupList.SelectedItem as KeyValuePair<string, string>?)?.Key;
                var newForm = (DataContext as FormsViewModel)?.CreateFormAt(item, 1, groupName);
                if (newForm != null)
                {
                    FormList.SelectedItem = newForm;
                    FormList.ScrollIntoView(newForm);
                }
            }
        }

        private void CanExecuteCreateAfterCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExecutedCreateLastCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var groupName = (GroupList.SelectedItem as KeyValuePair<string, string>?)?.Key;
            // With no row supplied, a null item and an offset of 0 go to CreateFormAt.
            var newForm = (DataContext as FormsViewModel)?.CreateFormAt(null, 0, groupName);
            if (newForm != null)
            {
                FormList.SelectedItem = newForm;
                FormList.ScrollIntoView(newForm);
            }
        }

        private void CanExecuteCreateLastCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExecutedDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as ListViewItem)?.DataContext as FormModel;
            if (item != null)
            {
                // Every selected form is deleted, not only the row the command came from.
                var forms = FormList.SelectedItems.OfType<FormModel>();
                (DataContext as FormsViewModel)?.DeleteForms(forms);
            }
        }

        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormList.SelectedItems.Count > 0;
        }

        private void FormList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The hit test runs against the whole view at the pointer position, not just the list.
            var hit = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            // Any click whose hit element is not exactly a ListBoxItem clears the selection.
            if(hit.VisualHit.GetType() != typeof(ListBoxItem))
            {
                var selected = FormList.SelectedItems.Count > 0;
                FormList.UnselectAll();
                // When nothing was selected, UnselectAll changes nothing and raises no
                // SelectionChanged, so the view model is told directly that there is no selection.
                if(!selected) (DataContext as FormsViewModel)?.OnFormSelected(null);
            }
        }

        private void FormList_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // When the bound list is replaced, the filter and selection are reset: the search is
            // cleared, the first group is chosen, the new list's view gets the filter, and the first
            // form is selected.
            SearchBox.Text = null;
            // Choosing the first group and filtering before the selection is set means the first
            // row selected is the first form that passes the new filter.
            GroupList.SelectedIndex = 0;
            UpdateFormFilter();
            FormList.SelectedIndex = 0;
        }

    }
}
