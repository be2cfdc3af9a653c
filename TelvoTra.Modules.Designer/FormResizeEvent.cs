/*
 * Prism event with no payload, signalling only that a form was resized.
 */
using Prism.Events;

namespace TelvoTra.Modules.Designer
{
    public class FormResizeEvent : PubSubEvent { }
}
