/*
 * Prism event carrying the FormModel of the form that was selected.
 */
using Prism.Events;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Modules.Designer
{
    public class FormSelectedEvent : PubSubEvent<FormModel> { }
}
