/*
 * Prism event carrying an optional location and a size for a memo being created.
 */
using Prism.Events;
using System.Windows;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer
{
    public class CreatingMemoEvent : PubSubEvent<(Point? location, Size size)> { }
}
