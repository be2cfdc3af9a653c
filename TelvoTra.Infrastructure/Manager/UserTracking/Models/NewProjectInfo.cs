/*
 * Payload for a project creation: the ProjectInfo fields plus a create_directory flag that
 * defaults to false.
 */
using System.Runtime.Serialization;
using Dorrafen.Models;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Models
{
	[DataContract]
	public class NewProjectInfo : ProjectInfo
	{
		[DataMember(Name = "create_directory")]
		public bool CreateDirectory { get; set; } = false;
		public NewProjectInfo() : base() {}
		public NewProjectInfo(ProjectInfo info) : base(info) { }
	}
}
