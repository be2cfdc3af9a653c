/*
 * Has the same form-and-layout payload as ControlSelectedEvent, but as a distinct event type its
 * subscriptions stay separate.
 */
using Prism.Events;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo.GroupSelection;

namespace TelvoTra.Modules.Designer
{
    public class PropertyView_ControlSelectedEvent : PubSubEvent<(FormModel model, SelectedLayout layout)> { }
}
