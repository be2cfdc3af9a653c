/*
 * Code-behind for the designer view. It sends undo and redo commands to the rollbacker of the
 * project held by the DesignerViewModel in DataContext. It starts copy drag-and-drop from palette
 * images and forwards layout selection to the central design view. The resource list and property
 * expanders are moved between their own grids and the right-side expander list as they open and
 * close. Each column width is stored on collapse and read back on the next expand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using Microsoft.Win32;
using Prism.Regions;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Views;
using TelvoTra.Modules.Designer.ViewModels;
using static TelvoTra.Modules.Designer.Views.CentralDesignView;
using SyvaRel;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// Designer.xaml の相互作用ロジック
    /// </summary>
    public partial class Designer : UserControl
    {
        public const string FormListRegion = "FormListRegion";
        public const string CentralRegion = "DesignCentralRegion";
        public const string ResourceListRegion = "ResourceListRegion";
        public const string PropertyRegion = "PropertyRegion";

        public Designer()
        {
            InitializeComponent();
            // The resource list starts collapsed, and ResourceList_ExpandedChanged keeps its
            // placement, splitter and column width in step with that state whenever it changes.
            ResourceListExpander.IsExpanded = false;
        }

        private void CanExecuteUndoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every step of the chain is null-conditional, so a missing view model, project or
            // rollbacker disables Undo instead of throwing.
            e.CanExecute = (this.DataContext as DesignerViewModel)?.Project?.Value?.Rollbacker?.CanUndo == true;
        }

        private void ExecutedUndoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var rollbacker = (this.DataContext as DesignerViewModel)?.Project?.Value?.Rollbacker;
            // CanUndo is checked again here, so an execute that arrives after the undo history has
            // emptied does nothing.
            if (rollbacker?.CanUndo == true)
            {
                rollbacker.Undo();
            }
        }

        private void CanExecuteRedoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same null-safe chain as for Undo, so Redo is enabled only when a rollbacker exists
            // and reports CanRedo.
            e.CanExecute = (this.DataContext as DesignerViewModel)?.Project?.Value?.Rollbacker?.CanRedo == true;
        }

        private void ExecutedRedoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The rollbacker is fetched once and CanRedo is checked again before Redo runs, as in
            // the undo handler.
            var rollbacker = (this.DataContext as DesignerViewModel)?.Project?.Value?.Rollbacker;
            if (rollbacker?.CanRedo == true)
            {
                rollbacker.Redo();
            }
        }


        /// <summary>
        /// Maps the pressed palette image to its control type by reference comparison, where the
        /// enum name can differ from the palette name: TablePalette gives GRID, and
        /// WeeklyDetailCalendarPalette gives CALENDAR_WEEK2.
        /// </summary>
        void ControlPalette_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // UNKNOWN means the sender is not one of the listed palette images, and then no drag
            // starts.
            CONTROL_TYPE controlType = CONTROL_TYPE.UNKNOWN;

            if (sender == ButtonPalette)
            {
                controlType = CONTROL_TYPE.BUTTON;
            }
            else if (sender == LabelPalette)
            {
                controlType = CONTROL_TYPE.LABEL;
            }
            else if (sender == TablePalette)
            {
                controlType = CONTROL_TYPE.GRID;
            }
            else if (sender == TextBoxPalette)
            {
                controlType = CONTROL_TYPE.TEXT;
            }
            else if (sender == CheckBoxPalette)
            {
                controlType = CONTROL_TYPE.CHECK;
            }
            else if (sender == RadioButtonPalette)
            {
                controlType = CONTROL_TYPE.RADIO;
            }
            else if (sender == SliderPalette)
            {
                controlType = CONTROL_TYPE.SLIDER;
            }
            else if (sender == ComboBoxPalette)
            {
                controlType = CONTROL_TYPE.COMBO;
            }
            else if (sender == MonthlyCalendarPalette)
            {
                controlType = CONTROL_TYPE.CALENDAR_MONTH;
            }
            else if (sender == WeeklyCalendarPalette)
            {
                controlType = CONTROL_TYPE.CALENDAR_WEEK;
            }
            else if (sender == WeeklyDetailCalendarPalette)
            {
                controlType = CONTROL_TYPE.CALENDAR_WEEK2;
            }
            else if (sender == DailyCalendarPalette)
            {
                controlType = CONTROL_TYPE.CALENDAR_DAY;
            }
            else if (sender == ScheduleCalendarPalette)
            {
                controlType = CONTROL_TYPE.CALENDAR_RESERVE;
            }
            else if (sender == WebViewPalette)
            {
                controlType = CONTROL_TYPE.WEBVIEW;
            }
            else if (sender == DrawViewPalette)
            {
                controlType = CONTROL_TYPE.DRAWVIEW;
            }
            if (controlType != CONTROL_TYPE.UNKNOWN)
            {
                // DoDragDrop does not return until the drag ends. The type is wrapped in
                // DragAndDropItem<CONTROL_TYPE> so a drop target can tell it from a memo drag,
                // which carries DragAndDropItem<MemoItem>, and only Copy is offered.
                DragDrop.DoDragDrop(sender as DependencyObject, new DragAndDropItem<CONTROL_TYPE> { Value = controlType }, DragDropEffects.Copy);
            }
        }
        void MemoPalette_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == MemoPalette)
            {
                // A new MemoItem is created for every drag, so drags from the memo palette never
                // share one instance.
                DragDrop.DoDragDrop(sender as DependencyObject, new DragAndDropItem<MemoItem> { Value = new MemoItem() }, DragDropEffects.Copy);
            }
        }
        /// <summary>
        /// Forwarded only when the central region currently holds a CentralDesignView; any other
        /// content makes the selection a no-op.
        /// </summary>
        void Layout_Selected(object sender, RoutedEventArgs e)
        {
            (DesignCentralRegion.Content as CentralDesignView)?.Layout_Selected(sender, e);
        }

        /// <summary>
        /// Widths stored when a pane collapses, and kept at their default value until the first
        /// collapse.
        /// </summary>
        GridLength PrevResourceListWidth { get; set; }
        GridLength PrevPropertyWidth { get; set; }

        /// <summary>
        /// Runs three steps on each change: it moves the expander between ResourceGrid and
        /// RightPaneExpanderList, shows or hides the splitter, and then stores or restores the
        /// column width. The Contains checks stop the expander from being added to a panel that
        /// already holds it.
        /// </summary>
        void ResourceList_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (ResourceListExpander != null)
            {
                if (ResourceListExpander.IsExpanded)
                {
                    RightPaneExpanderList?.RemoveChild(ResourceListExpander);
                    if (this.ResourceGrid?.Children?.Contains(ResourceListExpander) == false)
                    {
                        this.ResourceGrid.Children.Add(ResourceListExpander);
                    }
                }
                else
                {
                    ResourceGrid?.Children?.Remove(ResourceListExpander);
                    // If RightPaneExpanderList is null, the comparison is null == false, which is
                    // false, so nothing is added.
                    if (RightPaneExpanderList?.Children.Contains(ResourceListExpander) == false)
                    {
                        RightPaneExpanderList.AddChild(ResourceListExpander);
                    }
                }
            }


            if (ResourceListExpander != null && DesignResourceSplitter != null)
            {
                if (ResourceListExpander.IsExpanded)
                {
                    DesignResourceSplitter.Visibility = Visibility.Visible;
                    DesignResourceSplitter.IsEnabled = true;
                }
                else
                {
                    // Hidden keeps the splitter's layout space, unlike Collapsed, and IsEnabled
                    // false stops it from being dragged while the list is closed.
                    DesignResourceSplitter.Visibility = Visibility.Hidden;
                    DesignResourceSplitter.IsEnabled = false;
                }
            }

            if (ResourceListExpander != null)
            {
                if (ResourceListExpander.IsExpanded)
                {
                    // 復元
                    if (PrevResourceListWidth != default(GridLength) && ResourceListColumnDefinition != null)
                    {
                        // Restored only once a collapse has stored a width. For example, a
                        // 250-pixel column collapses to Auto with 250 stored, and the next expand
                        // sets it back to 250.
                        ResourceListColumnDefinition.Width = PrevResourceListWidth;
                    }
                }
                else
                {
                    // 自動幅に変更
                    if (ResourceListColumnDefinition != null)
                    {
                        // The width is saved before the switch to Auto, because after that line
                        // only the Auto value would be left to read.
                        PrevResourceListWidth = ResourceListColumnDefinition.Width;
                        // Auto lets the column shrink to the collapsed expander's size instead of
                        // keeping the empty space.
                        ResourceListColumnDefinition.Width = GridLength.Auto;
                    }
                }
            }
        }

        /// <summary>
        /// Same three steps as ResourceList_ExpandedChanged, here for PropertyExpander,
        /// PropertyGrid, ResourcePropertySplitter and PropertyColumnDefinition.
        /// </summary>
        void Property_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (PropertyExpander != null)
            {
                if (PropertyExpander.IsExpanded)
                {
                    RightPaneExpanderList?.RemoveChild(PropertyExpander);
                    if (this.PropertyGrid?.Children?.Contains(PropertyExpander) == false)
                    {
                        this.PropertyGrid.Children.Add(PropertyExpander);
                    }
                }
                else
                {
                    PropertyGrid?.Children?.Remove(PropertyExpander);
                    // As for the resource list, a null RightPaneExpanderList makes this test
                    // false, so the collapsed expander is only taken out of PropertyGrid.
                    if (RightPaneExpanderList?.Children.Contains(PropertyExpander) == false)
                    {
                        RightPaneExpanderList.AddChild(PropertyExpander);
                    }
                }
            }
            if (PropertyExpander != null && ResourcePropertySplitter != null)
            {
                if (PropertyExpander.IsExpanded)
                {
                    ResourcePropertySplitter.Visibility = Visibility.Visible;
                    ResourcePropertySplitter.IsEnabled = true;
                }
                else
                {
                    ResourcePropertySplitter.Visibility = Visibility.Hidden;
                    ResourcePropertySplitter.IsEnabled = false;
                }
            }
            if (PropertyExpander != null)
            {
                if (PropertyExpander.IsExpanded)
                {
                    // 復元
                    if (PrevPropertyWidth != default(GridLength) && PropertyColumnDefinition != null)
                    {
                        // Skipped until a collapse has stored a width, so the first expand keeps
                        // the column's existing width.
                        PropertyColumnDefinition.Width = PrevPropertyWidth;
                    }
                }
                else
                {
                    // 自動幅に変更
                    if (PropertyColumnDefinition != null)
                    {
                        // Stored before the column becomes Auto, so the user's last width survives
                        // the collapse.
                        PrevPropertyWidth = PropertyColumnDefinition.Width;
                        PropertyColumnDefinition.Width = GridLength.Auto;
                    }
                }
            }
        }
    }
}
