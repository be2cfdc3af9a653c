/*
 * Prism event whose payload is a form model paired with the layout selected in it.
 */
using Prism.Events;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo.GroupSelection;

namespace TelvoTra.Modules.Designer
{
    public class ControlSelectedEvent : PubSubEvent<(FormModel model, SelectedLayout layout)> { }
}
