/*
 * Turns application events into analytics notifications through a single shared logger.
 * SubscribeEvents connects each event from the aggregator to a sender method. Each sender passes
 * an event name, plus its payload serialized by the base Serialize, to the base NotifyEvent;
 * events without a payload pass null. Some handlers first gather data, such as the client id, the
 * save-time project info or the business XML merged into the current project.
 */
using Dorrafen;
using Dorrafen.Models;
using ProjectInfo = Dorrafen.Models.ProjectInfo;
using System;
using System.Collections.Generic;
using Prism.Events;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using SyvaRel;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Unity;

namespace TelvoTra.Infrastructure.Manager.UserTracking
{
	public class GAFlowLogger : GALoggerBase
	{
		#region singleton

		/// <summary>
		/// Created once at type load. The constructor is protected so that subclasses such as
		/// GAFlowDummyLogger can exist, but Instance is always a plain GAFlowLogger.
		/// </summary>
		public static GAFlowLogger Instance { get; } = new GAFlowLogger();
		protected GAFlowLogger()
		{
		}

		#endregion

		public void SubscribeEvents(IEventAggregator ea, IUnityContainer container)
		{
			ea.GetEvent<ShowStartViewEvent>().Subscribe(send_view_start_event);
			ea.GetEvent<ShowBusinessViewEvent>().Subscribe(send_view_business_event);
			ea.GetEvent<ShowTransitionViewEvent>().Subscribe(send_view_transition_event);
			ea.GetEvent<ShowDesignViewEvent>().Subscribe(send_view_design_event);
			ea.GetEvent<ShowRegisterDialogEvent>().Subscribe(send_view_auth_event);
			ea.GetEvent<ShowNewProjectDialogEvent>().Subscribe(send_view_create_project_event);
			// The lambda subscriptions pass keepSubscriberReferenceAlive = true. Prism otherwise
			// holds subscribers weakly, and a closure object referenced by nothing else could be
			// collected, silently ending the subscription.
			ea.GetEvent<RequestRegisterKeyEvent>().Subscribe(lic => send_reqauth_event(new RequestAuthInfo()
			{
				Name = lic.Name,
				Mail = lic.Email,
				Company = lic.CompanyName
			}), true);
			// Any failure to resolve IRegistration or get the client id is swallowed, and the user
			// info is still set with a null guid.
			ea.GetEvent<UserUpdatedEvent>().Subscribe(lic =>
			{
				string clientId = null;
				try
				{
					clientId = container.Resolve<IRegistration>().GetClientId();
				}
				catch { }
				set_user_info(new UserInfo()
				{
					guid = clientId,
					user_id = lic.ValidationCode,
				});
			}, true);
			// The nullable result collapses to a bool: both false and null are sent as is_succeed
			// = false.
			ea.GetEvent<RegisterEvent>().Subscribe(is_succeed => send_auth_event(is_succeed == true), true);
			ea.GetEvent<CreateProjectEvent>().Subscribe(send_create_project_event);
			ea.GetEvent<OpenProjectEvent>().Subscribe(send_open_project_event);
			// The ProjectFile argument selects the hiding overload below, not the base method.
			ea.GetEvent<SetCurrentProjectEvent>().Subscribe(project => set_current_project(project));
			ea.GetEvent<OpenTemplateProjectEvent>().Subscribe(send_template_project_event);
			ea.GetEvent<NewsClickEvent>().Subscribe(send_url_event);
			// At save time the application header and project name are pulled from WindowsRosetta
			// and combined into the ProjectInfo that is sent.
			ea.GetEvent<SaveEvent>().Subscribe(() =>
			{
				var app = WindowsRosetta.GetAppHeader();
				var project_name = WindowsRosetta.DevEnvGetName();
				var info = getProjectInfo(project_name, app);
				send_save_event(info);
			}, true);
			ea.GetEvent<CloseEvent>().Subscribe(send_view_quit_event);
		}
		#region event sender

		/// <summary>
		/// The event name is passed with the payload already serialized, so the payload types'
		/// serialized member names become the notification's keys.
		/// </summary>
		private void SendEvent<T>(string @event, T info , [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			string json = Serialize(info);
			NotifyEvent(@event, json);
		}

		private void SendEvent(string @event, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			NotifyEvent(@event, null);
		}

		public const string AWS_PATH = "flow/$VERSION/$TYPE-windows.html";

		/// <summary>
		/// Matches the final closing brace and any whitespace after it, so a field can be appended
		/// inside the top-level JSON object.
		/// </summary>
		static Regex Pattern { get; } = new Regex(@"}\s*$");
		/// <summary>
		/// Hides the base method that takes a string. When both the current project JSON and the
		/// business XML exist, the XML is converted to JSON and appended as a "business" field. For
		/// example, {"name":"a"} becomes {"name":"a","business":{…}}. Without XML the JSON is
		/// passed unchanged, and without current JSON the base receives null.
		/// </summary>
		public new void set_current_project(ProjectFile project)
		{
			string json = WindowsRosetta.GetCurrentProject();
			if (json != null)
			{
				if (project?.Value?.BusinessFile?.XMLDocument != null)
				{
					var bus = JsonConvert.SerializeXNode(project.Value.BusinessFile.XMLDocument);
					json = Pattern.Replace(json, @",""business"":" + bus + "}");
				}
			}
			base.set_current_project(json);
		}
		/// <summary>
		/// No subscription in SubscribeEvents routes here; the launcher info must be passed in by a
		/// direct call. The same holds for send_genuap_event.
		/// </summary>
		public void send_view_launch_event(LauncherInfo launcherInfo)
		{
			SendEvent(@"view.launch", launcherInfo);
		}
		public void send_view_start_event()
		{
			SendEvent(@"view.start");
		}

		public void send_view_auth_event()
		{
			SendEvent(@"view.auth");
		}

		public void send_reqauth_event(RequestAuthInfo info)
		{
			SendEvent(@"event.reqauth", info);
		}

		/// <summary>
		/// The payload is a one-entry dictionary keyed is_succeed.
		/// </summary>
		public void send_auth_event(bool isSucceed)
		{
			SendEvent(@"event.auth", new Dictionary<string, bool>() { ["is_succeed"] = isSucceed });
		}

		public void send_view_business_event()
		{
			SendEvent(@"view.business");
		}

		public void send_view_transition_event()
		{
			SendEvent(@"view.transition");
		}

		public void send_view_design_event()
		{
			SendEvent(@"view.design");
		}

		public void send_genuap_event(ProjectInfo info)
		{
			SendEvent(@"event.genuap", info);
		}

		public void send_save_event(ProjectInfo info)
		{
			SendEvent(@"event.save", info);
		}

		public void send_view_quit_event()
		{
			SendEvent(@"view.quit");
		}

		public void send_view_create_project_event()
		{
			SendEvent(@"view.create_project");
		}

		public void send_create_project_event(NewProjectInfo info)
		{
			SendEvent(@"event.create_project", info);
		}

		public void send_open_project_event(RecentProjectInfo info)
		{
			SendEvent(@"event.open_project", info);
		}

		public void send_url_event(NewsInfo info)
		{
			SendEvent(@"event.url", info);
		}

		public void send_template_project_event(TemplateProjectInfo info)
		{
			SendEvent(@"event.template_project", info);
		}
		#endregion
	}

	/// <summary>
	/// A logger that calls the base MarkIgnoreRequests on construction and otherwise behaves like
	/// GAFlowLogger.
	/// </summary>
	public class GAFlowDummyLogger : GAFlowLogger
	{
		public GAFlowDummyLogger()
		{
			MarkIgnoreRequests();
		}
	}
}
