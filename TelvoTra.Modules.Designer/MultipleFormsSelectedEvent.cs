/*
 * Prism event carrying a sequence of FormModel instances for several selected forms.
 */
using Prism.Events;
using System.Collections.Generic;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Modules.Designer
{
    public class MultipleFormsSelectedEvent : PubSubEvent<IEnumerable<FormModel>> { }
}
