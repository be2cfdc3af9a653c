/*
 * Prism pub/sub event types that carry user actions to GAFlowLogger.SubscribeEvents. The
 * payload-free events mark a view or dialog being shown, a save or a close. The typed events carry
 * license, project, template or news data, which the logger forwards or reshapes.
 */
using Prism.Events;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Events
{
    public class ShowStartViewEvent : PubSubEvent
    {
    }
  	public class ShowBusinessViewEvent : PubSubEvent
    {
    }
  	public class ShowTransitionViewEvent : PubSubEvent
    {
    }
  	public class ShowDesignViewEvent : PubSubEvent
    {
    }
  	public class ShowRegisterDialogEvent : PubSubEvent
    {
    }
  	public class ShowNewProjectDialogEvent : PubSubEvent { }
  	/// <summary>
  	/// The LicenseInfo payload is copied into a RequestAuthInfo (name, email, company) before it is
  	/// sent.
  	/// </summary>
  	public class RequestRegisterKeyEvent : PubSubEvent<LicenseInfo>
    {
    }
  	/// <summary>
  	/// The subscriber reads the payload's ValidationCode as the user id.
  	/// </summary>
  	public class UserUpdatedEvent : PubSubEvent<LicenseInfo>
    {
    }
  	public class CreateProjectEvent : PubSubEvent<NewProjectInfo>
    {
    }
  	public class OpenProjectEvent : PubSubEvent<RecentProjectInfo>
    {
    }
  	/// <summary>
  	/// The ProjectFile's business XML, if present, is merged into the current project JSON.
  	/// </summary>
  	public class SetCurrentProjectEvent : PubSubEvent<SyvaRel.ProjectFile>
    {
    }
  	public class OpenTemplateProjectEvent : PubSubEvent<TemplateProjectInfo>
    {
    }
  	public class NewsClickEvent : PubSubEvent<NewsInfo>
    {
    }
  	public class SaveEvent : PubSubEvent
    {
    }
  	public class CloseEvent : PubSubEvent
    {
    }
  	/// <summary>
  	/// Published after a registration attempt: true when the key is valid, null when it was
  	/// refused.
  	/// </summary>
  	public class RegisterEvent : PubSubEvent<bool?>
    {
    }
}
