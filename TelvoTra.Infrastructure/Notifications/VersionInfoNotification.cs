using Prism.Interactivity.InteractionRequest;

namespace TelvoTra.Infrastructure.Notifications
{
    /// <summary>
    /// As the message interaction trigger of "VersionInfo".Tarnsfer the version information.
    /// </summary>
    public class VersionInfoNotification : Confirmation
    {
        /// <summary>
        /// The verion of the flow.
        /// </summary>
        public string FlowVersion { get; set; }
    }
}
