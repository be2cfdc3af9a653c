/*
 * Moves every selected transition item together while the thumb is dragged, and writes each new
 * position into the parent's XML document. On each DragDelta the horizontal and vertical changes
 * are clamped so that no selected item's Left or Top goes below 0. The clamped change is added to
 * every item, then the matching XML element is updated and the business file saved, once per item
 * per delta. DragCompleted only notifies the parent through DoUniProjectEvent.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Xml.Linq;
using System.Linq;
using TelvoTra.Modules.Transition.ViewModels;

namespace TelvoTra.Modules.Transition.Controls
{
    public class DragThumb : Thumb
    {
        public DragThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.DragThumb_DragDelta);
            this.DragCompleted += new DragCompletedEventHandler(this.DragThumb_DragCompleted);
        }

        private void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var transitionItemViewModelBase = this.DataContext as TransitionItemViewModelBase;
            if (transitionItemViewModelBase != null && transitionItemViewModelBase.IsSelected)
            {
                var selectedItems = transitionItemViewModelBase.SelectedItems.OfType<TransitionItemViewModelBase>().ToList();
                // The minimum is taken over every selected item before any of them moves, so all
                // move by the same offset; a NaN coordinate counts as 0.
                double minLeft = selectedItems.Min(item => double.IsNaN(item.Left) ? 0 : item.Left);
                double minTop = selectedItems.Min(item => double.IsNaN(item.Top) ? 0 : item.Top);

                foreach (var item in selectedItems)
                {
                    // Clamping to minus the smallest coordinate stops the group at the edge: with
                    // minLeft 15 and a change of -40, every item moves by -15, so the leftmost one
                    // lands at 0.
                    double deltaHorizontal = Math.Max(-minLeft, e.HorizontalChange);
                    double deltaVertical = Math.Max(-minTop, e.VerticalChange);


                    item.Left += deltaHorizontal;

                    item.Top += deltaVertical;

                    if (item is SettingsTransitionItemViewModel lTransitionItemViewModel)
                    {
                        // Each child rectangle of a settings item gets a 0.001 nudge on Top and
                        // Left for every delta, so the nudge builds up over a drag.
                        if (lTransitionItemViewModel.ItemControlRectViewModels?.Count > 0)
                        {
                            foreach (ItemControlRectViewModel lItemControlRectViewModel in lTransitionItemViewModel.ItemControlRectViewModels)
                            {
                                lItemControlRectViewModel.Top = lItemControlRectViewModel.Top + 0.001;
                                lItemControlRectViewModel.Left = lItemControlRectViewModel.Left + 0.001;
                            }
                        }
                    }

                    if (item.Parent is TransitionControlViewModel lParent)
                    {
                        // The element is matched by parsing its Guid attribute and comparing it
                        // with the item's Guid; when nothing matches, the XML stays unchanged and
                        // nothing is saved.
                        XElement lElement = lParent.XDoc.Descendants("Element").Where(x => Guid.Parse(x.Attribute("Guid").Value) == item.Guid).FirstOrDefault();
                        if (lElement != null)
                        {
                            lElement.Attribute("Top").Value = item.Top.ToString();
                            lElement.Attribute("Left").Value = item.Left.ToString();
                            lParent.Project.Value.BusinessFile.SaveXml();
                        }
                    }
                }
                e.Handled = true;
            }
        }

        private void DragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var transitionItemViewModelBase = this.DataContext as TransitionItemViewModelBase;
            // Nothing happens unless the dragged item is selected and its parent is a
            // TransitionControlViewModel.
            if (transitionItemViewModelBase != null && transitionItemViewModelBase.IsSelected && transitionItemViewModelBase.Parent is TransitionControlViewModel parent)
            {
                parent.DoUniProjectEvent();
            }
        }
    }
}
