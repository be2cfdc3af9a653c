/*
 * Plain data contracts for user, system, project and remote-URL records. Each public property is
 * marked DataMember with no Name, so a DataContract serializer uses the property name itself, such
 * as user_id, as the serialized member name.
 */
using System.Runtime.Serialization;

namespace Dorrafen.Models
{

    [DataContract]
    public class UserInfo
    {
        [DataMember]
        public string guid { get; set; }
        [DataMember]
        public string user_id { get; set; }
    }

    [DataContract]
    public class SystemInfo
    {
        [DataMember]
        public string os { get; set; }
        [DataMember]
        public string app_version { get; set; }
        [DataMember]
        public string screen_resolution { get; set; }
        [DataMember]
        public string cpu_info { get; set; }
        [DataMember]
        public string memory { get; set; }
        [DataMember]
        public string language { get; set; }
        [DataMember]
        public string window_size { get; set; }
        [DataMember]
        public string dpi { get; set; }
    }

    [DataContract]
    public class ProjectInfo
    {
        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so this empty
        /// constructor keeps plain construction available.
        /// </summary>
        public ProjectInfo()
        { }

        /// <summary>
        /// Copies all five members from another instance, field by field; a null argument throws
        /// NullReferenceException on the first read.
        /// </summary>
        public ProjectInfo(ProjectInfo info)
        {
            this.title = info.title;
            this.author = info.author;
            this.platform = info.platform;
            this.app_version = info.app_version;
            this.compiler_version = info.compiler_version;
        }

        [DataMember]
        public string title { get; set; }
        [DataMember]
        public string author { get; set; }
        /// <summary>
        /// Held as a single byte, so only values from 0 to 255 fit.
        /// </summary>
        [DataMember]
        public byte platform { get; set; }
        [DataMember]
        public string app_version { get; set; }
        [DataMember]
        public string compiler_version { get; set; }
    }

    [DataContract]
    public class RemoteUrl
    {
        [DataMember]
        public bool ok { get; set; }
        [DataMember]
        public string url { get; set; }
    }
}
