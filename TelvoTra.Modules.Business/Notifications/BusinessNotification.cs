using Prism.Interactivity.InteractionRequest;

namespace TelvoTra.Modules.Business.Notifications
{
    /// <summary>
    /// The request of the add-node dialog: the name of the node to add.
    /// </summary>
    public class BusinessNotification : Confirmation
    {
        public string NodeName { get; set; }
    }
}
