/*
 * Prism event carrying the ProjectFile that was selected in the designer.
 */
using Prism.Events;
using SyvaRel;

namespace TelvoTra.Modules.Designer
{
    public class ProjectSelectedEvent : PubSubEvent<ProjectFile> { }
}
