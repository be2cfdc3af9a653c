using Prism.Interactivity.InteractionRequest;
using System.Linq;
using  SyvaRel;

namespace TelvoTra.Infrastructure.Notifications
{
    //Derived from Prism.Interactivity.InteractionRequest.Confirmation
    /// <summary>
    /// As the message interaction trigger of "Flow Setting".Tarnsfer information of project when the flow' setting item is selected.
    /// </summary>
    public class FlowSettingNotification : Confirmation
    {
        /// <summary>
        /// The project whose settings are edited.
        /// </summary>
        public ProjectFile Project { get; set; }
        /// <summary>
        /// Starts unconfirmed, so closing the dialog without confirming reads as a cancel.
        /// </summary>
        public FlowSettingNotification() :base()
        {
            Confirmed = false;

        }
    }
}
