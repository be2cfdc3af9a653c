/*
 * Payload of a news-item click, sent as event.url, with each field serialized under its snake_case
 * DataMember name. Colours and date are kept as plain strings.
 */
using System;
using System.Runtime.Serialization;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Models
{
	[DataContract]
	public class NewsInfo
	{
		[DataMember(Name = "url")]
		public string Url { get; set; }
	
		[DataMember(Name = "title")]
		public string Title { get; set; }
	
		[DataMember(Name = "is_new")]
		public bool IsNew { get; set; }
	
		[DataMember(Name = "bgcolor")]
		public string BgColor { get; set; }
	
		[DataMember(Name = "forecolor")]
		public string ForeColor { get; set; }
	
		[DataMember(Name = "index")]
		public int Index { get; set; }
	
		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "date")]
		public string Date { get; set; }
	}
}
