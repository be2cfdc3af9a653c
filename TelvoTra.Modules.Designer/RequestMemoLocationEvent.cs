/*
 * Prism event with no payload that asks for a memo location.
 */
using Prism.Events;

namespace TelvoTra.Modules.Designer
{
    public class RequestMemoLocationEvent : PubSubEvent { }
}
