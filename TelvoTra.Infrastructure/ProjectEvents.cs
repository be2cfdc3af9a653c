using Prism.Events;
using SyvaRel;

namespace TelvoTra.Infrastructure
{
    /// <summary>
    /// Published with the project that is open now, whenever it is opened or saved; every editor
    /// takes the project from here.
    /// </summary>
    public class UniProjectEvent : PubSubEvent<ProjectFile>
    {
    }

    /// <summary>
    /// Published with the path of the project the user picks on the start page.
    /// </summary>
    public class SelectedPathEvent : PubSubEvent<string>
    {
    }
}
