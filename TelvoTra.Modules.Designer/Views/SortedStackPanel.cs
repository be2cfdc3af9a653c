/*
 * Keeps the panel's children ordered by an attached double SortOrder value: AddChild inserts a new
 * element before the first existing child whose SortOrder is at least its own, or appends it if
 * there is none. RemoveChild removes without reordering, so the ordering holds only for children
 * added through AddChild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Views
{
    public class SortedStackPanel : StackPanel
    {
        public static DependencyProperty SortOrderProperty;

        static SortedStackPanel()
        {
            SortOrderProperty = DependencyProperty.RegisterAttached("SortOrder", typeof(double), typeof(SortedStackPanel));
        }

        public static double GetSortOrder(UIElement elem)
        {
            return (double)elem.GetValue(SortOrderProperty);
        }

        public static void SetSortOrder(UIElement elem, double value)
        {
            elem.SetValue(SortOrderProperty, value);
        }

        public void AddChild(UIElement value)
        {
            double? sort = value.GetValue(SortOrderProperty) as double?;
            // Uses >=, so on a tie the new element goes ahead of existing equal ones: adding
            // SortOrder 2 to children ordered 1, 2, 3 inserts at index 1. The recorded index i is
            // the position passed to Insert.
            var firstGreaterThan = this.
                Children.
                Cast<object>().Select(obj => obj as UIElement).Select((elem, i) => new { i, Elem = elem.GetValue(SortOrderProperty) as double?, elem }).
                Where(obj => obj.Elem >= sort).
                FirstOrDefault();
            if (firstGreaterThan == null)
            {
                Children.Add(value);
            }
            else
            {
                Children.Insert(firstGreaterThan.i, value);
            }
        }

        public void RemoveChild(UIElement elem)
        {
            this.Children.Remove(elem);
        }
    }
}
