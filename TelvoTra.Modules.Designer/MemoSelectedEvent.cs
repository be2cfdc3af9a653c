/*
 * Prism event carrying the FlowMemo that was selected in the designer.
 */
using Prism.Events;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer
{
    public class MemoSelectedEvent : PubSubEvent<FlowMemo> { }
}
