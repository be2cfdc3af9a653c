/*
 * Prism event whose payload is a single string for an updated group.
 */
using Prism.Events;

namespace TelvoTra.Modules.Designer
{
    public class GroupUpdatedEvent : PubSubEvent<string> { }
}
