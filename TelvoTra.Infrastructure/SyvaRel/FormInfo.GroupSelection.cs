using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        /// <summary>
        /// Controls selected together: one ungrouped control (GroupId 0) or every control of one
        /// group, each with its layout.
        /// </summary>
        public class GroupSelection : IEnumerable<GroupSelection.SelectedLayout>
        {
            public long GroupId { get; set; }

            public List<SelectedLayout> Layouts { get; set; }

            public GroupSelection()
            {
                Layouts = new List<SelectedLayout>();
            }

            /// <summary>
            /// Takes the group from the first layout.
            /// </summary>
            public GroupSelection(IEnumerable<SelectedLayout> layouts)
            {
                Layouts = layouts.ToList();
                GroupId = Layouts.FirstOrDefault()?.Layout?.GroupId ?? 0;
            }

            public IEnumerator<SelectedLayout> GetEnumerator() => Layouts.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public class SelectedLayout
            {
                public UniControl Control { get; set; }

                public ControlLayout Layout { get; set; }

                public SelectedLayout()
                {
                }

                /// <summary>
                /// A copy of the control's layout in the given form layout, for building another
                /// form. The copy of the control comes with its layout in the form's active layout
                /// only; with any other form layout Control is null, so a control is copied once.
                /// </summary>
                public SelectedLayout(UniControl control, FormLayout layout)
                {
                    Layout = layout.ControlLayoutList.FirstOrDefault(l => l.ModelId == control.UniId)?.Clone();
                    Control = layout == control.ParentForm?.ActiveLayout ? control.Clone() : null;
                }
            }
        }
    }
}
