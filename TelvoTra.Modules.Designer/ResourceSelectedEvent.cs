/*
 * Prism event carrying the ResourceInfo of the resource that was selected.
 */
using Prism.Events;
using SyvaRel;

namespace TelvoTra.Modules.Designer
{
    public class ResourceSelectedEvent : PubSubEvent<ResourceInfo> { }
}
