/*
 * Sends usage statistics to an analytics script hosted in a WebBrowser by calling named JavaScript
 * functions with JSON built from model objects. Until a browser is assigned, calls are stored in a
 * concurrent queue. Assigning the WebBrowser property replays that queue once and then turns
 * queuing off for good, so calls made later while no browser is set are dropped. Calls made while
 * a browser is present run on the application dispatcher, and script errors are ignored. The
 * static constructor formats the assembly version into the engine version fields.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;
using SyvaRel;
using static SyvaRel.WindowsRosetta;
using Dorrafen.Models;
using ProjectInfo = Dorrafen.Models.ProjectInfo;
using System.Reflection;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows;

namespace Dorrafen
{
    /**
     * Google Analyticsを用いて利用統計情報を取得する。
     * \anchor dev_desktop_view_GALoggerBase
     * \see Tips::軽量Google Analytics連携API(.Net)
    */
    public class GALoggerBase
    {
        public static readonly string ENGINE_VERSION_NUMBER;
        public static readonly int ENGINE_VERSION_REVISION;

        public const string ENGINE_TYPE = "standard";  //エンジンの動作環境

        // 680-versionのAWS_URL
        public const string AWS_URL = "https://analytics-api.example/prod";
        // 680-versionのAWS_KEY
        public const string AWS_KEY = "YOUR_API_KEY";

        /// <summary>
        /// Null until assigned; while it is null, calls are queued or dropped depending on whether
        /// the queue still exists.
        /// </summary>
        private WebBrowser _browser;
        /// <summary>
        /// Pending script calls, each a function name plus its arguments; set to null once
        /// ProcessQueue has run, which disables queuing.
        /// </summary>
        private ConcurrentQueue<Tuple<string, string[]>> queue;

        static GALoggerBase()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            ENGINE_VERSION_NUMBER = string.Format("{0:0}.{1:00}.{2:00}", version.Major, version.Minor, version.Build);

            ENGINE_VERSION_REVISION = version.Revision;
        }

        protected static T Deserialize<T>(string json)
        {

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // With UseSimpleDictionaryFormat, dictionaries are read as plain JSON objects
                // rather than as arrays of key/value pairs.
                var settings = new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                };
                return (T)new DataContractJsonSerializer(typeof(T), settings).ReadObject(ms);
            }
        }
        protected static string Serialize(object graph)
        {
            using (var ms = new MemoryStream())
            {
                string result = String.Empty;
                // 2013/10/15 カスタムディメンション情報送出により配列が発生した為、UseSimpleDictionaryFormat = trueに設定
                //            情報を取得できないと Javascript の判定で送出が行われない事象への対応です
                DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };

                // Any serialization failure is swallowed and the empty string is returned, so the
                // script receives an empty argument instead of the caller failing.
                try
                {
                    new DataContractJsonSerializer(graph.GetType(), settings).WriteObject(ms, graph);
                    result = Encoding.UTF8.GetString(ms.ToArray());
                }
                catch (Exception)
                {
                }
                return result;
            }
        }

        public WebBrowser WebBrowser
        {
            get { return _browser; }
            set
            {
                _browser = value;
                // Every assignment, even of null, flushes the queue; after the first one the queue
                // is already null and the flush returns at once.
                ProcessQueue();
            }
        }

        protected GALoggerBase()
        {
            this._browser = null;
            this.queue = new ConcurrentQueue<Tuple<string, string[]>>();
        }

        public static ProjectInfo getProjectInfo(string projectName, AppHeaderInfo appHeaderInfo)
        {
            ProjectInfo param = new ProjectInfo();       // プロジェクト情報		
            param.title = projectName;                // プロジェクト名
            if (appHeaderInfo != null)
            {
                param.platform = (appHeaderInfo != null) ? appHeaderInfo.platformType : (byte)0;                                   // プラットフォーム
                param.app_version = string.Format("{0}.{1}.{2}.{3}", appHeaderInfo.appVersionMajor, appHeaderInfo.appVersionMinor, appHeaderInfo.appVersionBuild, appHeaderInfo.appVersionRevision);                  // プロジェクトで使用しているエンジンバージョン
                param.compiler_version = string.Format("{0}.{1}.{2}.{3}", appHeaderInfo.compilerVersionMajor, appHeaderInfo.compilerVersionMinor, appHeaderInfo.compilerVersionBuild, appHeaderInfo.compilerVersionRevision);              // プロジェクトで使用しているコンパイラ
                param.author = appHeaderInfo.userId;              // プロジェクト作者
            }
            return param;
        }
        void ProcessQueue()
        {
            // The field is detached before replaying so that the queue is used only once; if the
            // browser is null at that moment, its entries are discarded.
            var queue = this.queue;
            this.queue = null;
            if (queue == null)
            {
                return;
            }
            if (WebBrowser != null)
            {
                foreach (var tk in queue)
                {
                    try
                    {
                        // Each queued call is tried on its own, so one failing script call does
                        // not stop the rest.
                        WebBrowser.InvokeScript(tk.Item1, tk.Item2);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        protected void InvokeScript(string funcName, string param)
        {
            if (this.WebBrowser != null)
            {
                // Dispatcher.Invoke blocks the calling thread until the UI thread has made the
                // script call, since the browser control belongs to that thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        this.WebBrowser.InvokeScript(funcName, param);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else if (this.queue != null)
            {
                this.queue?.Enqueue(Tuple.Create(funcName, new[] { param }));
            }
            
        }
        protected void NotifyEvent(string eventName, string param)
        {
            if (this.WebBrowser != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // All events go through the single notify_event function, with the event
                        // name and its parameter as two arguments.
                        this.WebBrowser.InvokeScript("notify_event", eventName, param);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else if (this.queue != null)
            {
                this.queue?.Enqueue(Tuple.Create("notify_event", new[] { eventName, param }));
            }
            
        }

        public void set_system_info(SystemInfo systemInfo)
        {
            string json = Serialize(systemInfo);
            InvokeScript("set_system_info", json);
        }

        public void set_user_info(UserInfo userInfo)
        {
            string json = Serialize(userInfo);
            InvokeScript("set_user_info", json);
        }
        public void set_current_project()
        {
            set_current_project(WindowsRosetta.GetCurrentProject());
        }

        public void close_current_project()
        {
            // Passing null tells the script that no project is open.
            set_current_project(null);
        }

        protected void set_current_project(string json)
        {
            InvokeScript("set_current_project", json);
        }

        /// <summary>
        /// Flushes anything still queued to the current browser, then clears the browser, so later
        /// calls are neither sent nor queued.
        /// </summary>
        public void MarkIgnoreRequests()
        {
            this.ProcessQueue();
            this.WebBrowser = null;
        }
    }
}
