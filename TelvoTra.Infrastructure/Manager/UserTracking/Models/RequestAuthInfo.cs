/*
 * Registration-request payload. SubscribeEvents fills it from LicenseInfo, mapping Email to mail
 * and CompanyName to company.
 */
using Dorrafen.Models;
using System.Runtime.Serialization;
using SyvaRel;

namespace TelvoTra.Infrastructure.Manager.UserTracking.Models
{
    [DataContract]
    public class RequestAuthInfo
    {
        [DataMember(Name = "mail")]
        public string Mail { get; set; }
        
        [DataMember(Name = "company")]
        public string Company { get; set; }
        
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
