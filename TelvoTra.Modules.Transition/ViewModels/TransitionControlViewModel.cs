using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Prism.Events;
using Prism.Mvvm;
using SyvaRel;
using TelvoTra.Infrastructure;

namespace TelvoTra.Modules.Transition.ViewModels
{
    /// <summary>
    /// The transition canvas: one item per flow Element of the project's business XML, placed
    /// at the element's Top/Left. DragThumb writes moved places back to XDoc and saves it.
    /// </summary>
    public class TransitionControlViewModel : BindableBase
    {
        private const double Spacing = 180;
        private const int Columns = 5;

        private readonly IEventAggregator _ea;

        public XDocument XDoc { get; private set; }

        public ProjectFile Project { get; private set; }

        public ObservableCollection<TransitionItemViewModelBase> Items { get; } = new ObservableCollection<TransitionItemViewModelBase>();

        public ObservableCollection<TransitionItemViewModelBase> SelectedItems { get; } = new ObservableCollection<TransitionItemViewModelBase>();

        public TransitionControlViewModel(IEventAggregator ea)
        {
            _ea = ea;
        }

        /// <summary>
        /// Makes the items of the project's flow. An element without a Guid gets one, and one
        /// without a place gets the next free cell of a grid, so that DragThumb can find and move
        /// it; an element linked to a form (SelectedImage) shows the controls of the form's active
        /// layout.
        /// </summary>
        public void Load(ProjectFile project)
        {
            Project = project;
            XDoc = project?.Value?.BusinessFile?.Value;
            SelectedItems.Clear();
            Items.Clear();
            int index = 0;
            foreach (var element in (XDoc?.Descendants("Element") ?? Enumerable.Empty<XElement>()).ToList())
            {
                if (!Guid.TryParse((string)element.Attribute("Guid"), out var guid))
                {
                    guid = Guid.NewGuid();
                    SetBeforeName(element, "Guid", guid.ToString());
                }
                if (!(double.TryParse((string)element.Attribute("Left"), out var left) & double.TryParse((string)element.Attribute("Top"), out var top)))
                {
                    left = 20 + index % Columns * Spacing;
                    top = 20 + index / Columns * Spacing;
                    SetBeforeName(element, "Left", left.ToString());
                    SetBeforeName(element, "Top", top.ToString());
                }
                var item = new SettingsTransitionItemViewModel
                {
                    Guid = guid,
                    Left = left,
                    Top = top,
                    Name = (string)element.Attribute("Name"),
                    Parent = this,
                    SelectedItems = SelectedItems,
                };
                var layout = long.TryParse((string)element.Attribute("SelectedImage"), out var formId) && formId != 0
                    ? project.Value.FormFiles.FirstOrDefault(f => f.Value?.UniId == formId)?.Value?.ActiveLayout
                    : null;
                if (layout != null)
                {
                    item.FormWidth = layout.Width;
                    item.FormHeight = layout.Height;
                    foreach (var control in layout.ControlLayoutList)
                    {
                        item.ItemControlRectViewModels.Add(new ItemControlRectViewModel { Left = control.Left, Top = control.Top, Width = control.Width, Height = control.Height });
                    }
                }
                Items.Add(item);
                index++;
            }
        }

        /// <summary>
        /// A new attribute goes before Name, which stays last: EditBusinessView renames an element
        /// through its last attribute.
        /// </summary>
        private static void SetBeforeName(XElement element, string name, string value)
        {
            if (element.Attribute(name) != null)
            {
                element.Attribute(name).Value = value;
                return;
            }
            var attributes = element.Attributes().ToList();
            var at = attributes.FindIndex(a => a.Name == "Name");
            attributes.Insert(at < 0 ? attributes.Count : at, new XAttribute(name, value));
            element.ReplaceAttributes(attributes);
        }

        /// <summary>
        /// A click selects the item alone, or with add toggles it in the selection; clicking an
        /// item that is already selected keeps the selection, so that the group can be dragged.
        /// Null clears the selection.
        /// </summary>
        public void Select(TransitionItemViewModelBase item, bool add)
        {
            if (item != null && item.IsSelected && !add)
            {
                return;
            }
            if (!add)
            {
                foreach (var other in SelectedItems.ToList())
                {
                    other.IsSelected = false;
                }
            }
            if (item != null)
            {
                item.IsSelected = !item.IsSelected;
            }
        }

        /// <summary>
        /// Hands the project, with its moved flow, to the other editors again.
        /// </summary>
        public void DoUniProjectEvent()
        {
            _ea.GetEvent<UniProjectEvent>().Publish(Project);
        }
    }
}
