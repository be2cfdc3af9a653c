/*
 * Payload for opening a recent project. The nullable index lets a missing position be told apart
 * from position 0.
 */
using System.Runtime.Serialization;
using Dorrafen.Models;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Models
{
	[DataContract]
	public class RecentProjectInfo : ProjectInfo
	{
		[DataMember(Name = "index")]
        public int? Index { get; set; }
		public RecentProjectInfo() : base() { }
		public RecentProjectInfo(ProjectInfo info) : base(info) { }
	}
}
