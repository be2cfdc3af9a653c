/*
 * Data contracts for a news list: DorrafenNewsArray wraps an items array of DorrafenNews entries,
 * each with type, colour, title, url and date strings and an isNew flag.
 */
using System.Runtime.Serialization;

namespace TelvoTra.Modules.Start.Models
{
    [DataContract]
    public class DorrafenNewsArray
    {
        /// <summary>
        /// DataMember sets no Name, so the serialized keys are these lowercase property names.
        /// </summary>
        [DataMember]
        public DorrafenNews[] items { get; set; }
    }

    [DataContract]
    public class DorrafenNews
    {
        [DataMember]
        public string type { get; set; }

        [DataMember]
        public string typeBGColor { get; set; }

        [DataMember]
        public string typeFGColor { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string date { get; set; }

        [DataMember]
        public bool isNew { get; set; }
    }
}
