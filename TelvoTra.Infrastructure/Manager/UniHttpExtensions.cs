/*
 * Provides the JSON helpers and payload shapes for the license service calls. ReadAsJsonAsync
 * decodes the full body as UTF-8 and deserializes it with Json.NET; CreateHttpContentFromObject
 * serializes an object into a UTF-8 JSON body that omits null properties.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelvoTra.Infrastructure.Manager
{
    internal static class UniHttpExtensions
    {
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var arr = await content.ReadAsByteArrayAsync();
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(arr, 0, arr.Length));
        }

        public static HttpContent CreateHttpContentFromObject(object obj)
        {
            var jsonsettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            var content = new StringContent(JsonConvert.SerializeObject(obj, jsonsettings),
                Encoding.UTF8,
                @"application/json");
            // Replaces the content type that StringContent set, dropping its charset parameter.
            content.Headers.ContentType = new MediaTypeHeaderValue(@"application/json");
            return content;
        }
    }

    /// <summary>
    /// Property names are used as the JSON field names as written, and category is an int, so it is
    /// always sent.
    /// </summary>
    public class UserRegistRequest
    {
        public string id { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string companycode { get; set; }
        public string companyname { get; set; }
        public string username { get; set; }
        public int category { get; set; }
    }

    public class RegistUserResponse
    {
        public bool ok { get; set; }
        public UserRegistRequest user { get; set; }
    }

    public class ConfirmResponse
    {
        public bool ok { get; set; }
    }

}
