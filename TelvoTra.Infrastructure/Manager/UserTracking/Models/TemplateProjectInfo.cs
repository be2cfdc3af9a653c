/*
 * Payload for opening a template project: the ProjectInfo fields plus a name serialized as "name".
 */
using System.Runtime.Serialization;
using Dorrafen.Models;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Models
{
	[DataContract]
	public class TemplateProjectInfo : ProjectInfo
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }
		public TemplateProjectInfo() : base() { }
		public TemplateProjectInfo(ProjectInfo info) : base(info) { }
	}
}
