/*
 * Data contract for a JSON object whose "apps" array holds ProjectInfo entries.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Dorrafen.Models
{
	[DataContract]
	public class LauncherInfo
	{
        [DataMember(Name = "apps")]
        public List<ProjectInfo> Apps { get; set; }
	}
}
