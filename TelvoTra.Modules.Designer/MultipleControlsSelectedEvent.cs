/*
 * Prism event carrying a sequence of SelectedLayout values for several selected controls.
 */
using Prism.Events;
using System.Collections.Generic;
using static SyvaRel.FormInfo.GroupSelection;

namespace TelvoTra.Modules.Designer
{
    public class MultipleControlsSelectedEvent : PubSubEvent<IEnumerable<SelectedLayout>> { }
}
