/*
 * Keeps one shared news list that is loaded at startup from a JSON cache file under the temp
 * folder and refreshed from a web feed. The constructor uses the current thread culture to pick
 * the Japanese or the English feed and its matching cache file, then tries to load that cache into
 * News. UpdateNews downloads the feed and replaces News only when the body deserializes, and
 * SaveNews writes News back to the cache file. The view model calls SaveNews only after a download
 * returns items, so a failed download leaves the cache as it was.
 */
using System;
using System.Threading.Tasks;
using TelvoTra.Modules.Start.Models;
using System.Net.Http;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Linq;
using System.Globalization;

namespace TelvoTra.Modules.Start
{
    public class NewsManager
    {
        /// <summary>
        /// Created once, when the type is first used, so the culture check and the cache load
        /// happen at that moment.
        /// </summary>
        public static NewsManager Instance { get; } = new NewsManager();

        /// <summary>
        /// Null until the cache load or a download succeeds, and shared with every caller that
        /// reads its items.
        /// </summary>
        public DorrafenNewsArray News;

        private const string cacheDirName = "cache";

        public const bool IS_PROD = true;
        private const string URL = "https://news.example/prd-public/";
        private const string url_jp = "index.ja.json";
        private const string url_en = "index.en.json";

        private CultureInfo cultureInfo;

        private string localAppPath = string.Empty;
        private string localTempPath = string.Empty;
        private string cacheDirFullPath = string.Empty;
        private string cacheFileFullPath = string.Empty;
        private string targetUrl = string.Empty;

        private NewsManager()
        {
            //アプリフォルダ
            localAppPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            localTempPath = Path.GetTempPath();
            // GetTempPath ends with a directory separator, so plain concatenation gives a
            // subfolder named cache inside the temp folder.
            cacheDirFullPath = localTempPath + cacheDirName;
           
            // make sure Thread.CurrentThread.CurrentCulture is available before application start. 
            cultureInfo = Thread.CurrentThread.CurrentCulture;

            // A culture name such as ja or ja-JP selects the Japanese feed and cache file, and a
            // culture such as en-US or de-DE selects the English pair.
            if (cultureInfo.Name.StartsWith("ja"))
            {
                targetUrl = URL + url_jp;
                cacheFileFullPath = cacheDirFullPath + "\\" + url_jp;
            }
            else
            {
                targetUrl = URL + url_en;
                cacheFileFullPath = cacheDirFullPath + "\\" + url_en;
            }

            bool exists = false;

            if (Directory.Exists(cacheDirFullPath))
            {
                exists = true;
            }
            else
            {
                // If the folder cannot be created, the error is swallowed and exists stays false,
                // so the cache read is skipped and News stays null.
                try
                {
                    exists = Directory.CreateDirectory(cacheDirFullPath).Exists;
                }
                catch(Exception)
                {
                    // do nothing
                }
            }

            // A missing, unreadable or corrupt cache file only writes a console message, so the
            // list starts empty until a download succeeds.
            if (exists && File.Exists(cacheFileFullPath))
            {
                try
                {
                    using (var stream = new StreamReader(cacheFileFullPath))
                    {
                        News = JsonUtility.Deserialize<DorrafenNewsArray>(stream.ReadToEnd());
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        public async Task<DorrafenNewsArray> UpdateNews()
        {
           
            return await FeedNews(targetUrl);
        }

        /// <summary>
        /// Overwrites the cache file with the current News, since FileMode.Create truncates any
        /// existing file. Errors, such as a missing cache folder, go to the console and are
        /// otherwise ignored.
        /// </summary>
        public void SaveNews()
        {
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(DorrafenNewsArray));
                using (FileStream fs = new FileStream(cacheFileFullPath, FileMode.Create))
                {
                    ser.WriteObject(fs, News);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// JSON through the data-contract serializer, as UTF-8 text.
        /// </summary>
        public static class JsonUtility
        {
            public static string Serialize(object graph)
            {
                using (var stream = new MemoryStream())
                {
                    // The serializer is built from the runtime type of graph, not from a declared
                    // type.
                    new DataContractJsonSerializer(graph.GetType()).WriteObject(stream, graph);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }

            public static T Deserialize<T>(string message)
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(message)))
                {
                    // Throws when message is not valid JSON for T, and callers in this class catch
                    // that.
                    return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
                }
            }
        }

        private async Task<DorrafenNewsArray> FeedNews(string url)
        {
            // Exceptions from GetAsync, such as a network failure, are not caught here and reach
            // the caller.
            using (HttpClient req = new HttpClient())
            using (HttpResponseMessage res = await req.GetAsync(new Uri(url)))
            {
                // A non-success status leaves News untouched and returns it, so the result may
                // still be the cached list or null.
                if (res.IsSuccessStatusCode)
                {
                    string json = await res.Content.ReadAsStringAsync();
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                    {
                        try
                        {
                            //validation
                            JsonUtility.Deserialize<DorrafenNewsArray>(Encoding.UTF8.GetString(ms.ToArray()));
                            // ToArray does not move the stream position, so ReadObject still reads
                            // from the start. Bad JSON makes the earlier deserialize throw before
                            // News is assigned.
                            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(DorrafenNewsArray));
                            News = (DorrafenNewsArray)ser.ReadObject(ms);
                        }
                        catch (Exception)
                        {
                            //do nothing
                        }
                    }
                }
            }
            // On a failed download or parse this returns the earlier News, so the result alone
            // does not show whether the list is fresh or stale.
            return News;
        }
    }
}
