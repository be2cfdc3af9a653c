/*
 * Prism event with no payload, so subscribers only learn that a control update happened.
 */
using Prism.Events;

namespace TelvoTra.Modules.Designer
{
    public class ControlUpdateEvent : PubSubEvent { }
}
