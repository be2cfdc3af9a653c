/*
 * Hosts the main window. It restores the saved position and size, and on close it asks to save the
 * project and stores the bounds again. When the window loads it starts the designer engine with a
 * log file. A window-message hook keeps a maximized window inside the monitor's work area. Started
 * from the constructor and not awaited, InitWebBrowserAsync gathers system and recent-project data
 * for a launch event. It then asks a web service for a banner address and shows that page in the
 * embedded browser, which is handed to the logger once loaded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using Dorrafen;
using Dorrafen.Models;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Manager.UserTracking;
using TelvoTra.ViewModels;

namespace TelvoTra.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // 位置とサイズを設定
            this.Left = Properties.Settings.Default.MainWindow_Left;
            this.Top = Properties.Settings.Default.MainWindow_Top;
            this.Width = Properties.Settings.Default.MainWindow_Width;
            this.Height = Properties.Settings.Default.MainWindow_Height;
            // Webサービスを使用してバナーを設置
            InitWebBrowserAsync();
        }

        /// <summary>
        /// 終了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 保存せずに閉じるときの確認
            var vm = this.DataContext as MainWindowViewModel;
            // Only an explicit false cancels the close; a missing view model gives null, and the
            // window closes.
            if (vm?.ConfirmSaveProject() == false)
            {
                e.Cancel = true;
                return;
            }

            // 最大化されていないとき位置とサイズを保存
            if (WindowState == WindowState.Normal)
            {
                Properties.Settings.Default.MainWindow_Left = this.Left;
                Properties.Settings.Default.MainWindow_Top = this.Top;
                Properties.Settings.Default.MainWindow_Width = this.Width;
                Properties.Settings.Default.MainWindow_Height = this.Height;
                Properties.Settings.Default.Save();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ログファイル
            string logFilePath = null;
            // Falls back to TelvoTra.log in the user's Personal (Documents) folder whenever no
            // path is set or its directory does not exist.
            if (string.IsNullOrEmpty(logFilePath) || !Directory.Exists(Path.GetDirectoryName(logFilePath)))
            {
                logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "TelvoTra.log";
            }
            // The engine log is created before the engine is switched into design mode.
            SyvaRel.DesignerRosetta.Create(logFilePath);
            // Designer起動
            SyvaRel.WindowsRosetta.SetMode(SyvaRel.WindowsRosetta.UNIMODE.DESIGN, false, 0);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var mainWindowPtr = new WindowInteropHelper(this).Handle;
            // With no window handle yet there is nothing to hook, so the work-area handling is
            // silently skipped.
            if (mainWindowPtr == IntPtr.Zero)
            {
                return;
            }
            var mainWindowSource = HwndSource.FromHwnd(mainWindowPtr);
            // From here on WindowProc sees every message sent to this window.
            mainWindowSource.AddHook(WindowProc);
        }

        /// <summary>
        /// ウィンドウコールバック
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Marks the message handled and returns zero, so the adjusted MINMAXINFO is
                    // what Windows uses.
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// 最大化した時のタスクバーを避けるように設定
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The structure is copied out of the message pointer, edited, and written back at the
            // end.
            var mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));
            var currentScreen = Win32.MonitorFromWindow(hwnd, Win32.MONITOR_DEFAULTTONEAREST);
            if (currentScreen != IntPtr.Zero)
            {
                var monitorInfo = new Win32.MONITORINFO();
                Win32.GetMonitorInfo(currentScreen, monitorInfo);
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;
                // Maximized position is relative to the monitor. Example: a 1920x1080 monitor with
                // a 60-pixel taskbar on the left has work area left 60. The maximized window then
                // starts at x 60 and is 1860 wide instead of covering the taskbar.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

                // Writing the edited copy back into lParam is what makes Windows apply the new
                // maximized bounds.
                Marshal.StructureToPtr(mmi, lParam, true);
            }
        }

        private async Task InitWebBrowserAsync()
        {
            try
            {
                // GA
                GAFlowLogger.Instance.set_system_info(getSystemInfo());
                // Each recent project's app header is read, and projects whose header is null are
                // dropped. The query is deferred and only runs at ToList below.
                var apps = RecentProjectManager.RecentProjects.Select(project => new
                {
                    project,
                    header = SyvaRel.WindowsRosetta.GetAppHeader(project.FilePath)
                }).Where(e => e.header != null).Select(e => GALoggerBase.getProjectInfo(e.project.ShowName, e.header));
                var launcherInfo = new LauncherInfo()
                {
                    Apps = apps.ToList()
                };
                GAFlowLogger.Instance.send_view_launch_event(launcherInfo);

                // IWebBrowser2のプロパティにアクセス
                Type type = typeof(System.Windows.Controls.WebBrowser);
                // Reflection reaches the non-public ActiveX browser object. Setting
                // IWebBrowser2.Silent to true suppresses its dialog boxes, such as script error
                // prompts.
                object ax = type.GetProperty("AxIWebBrowser2", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(webBrowser, null);
                // IWebBrowser2::SilentにTrueをセットする
                ax.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, ax, new object[] { true });

                // baseURL
                string baseURL = @"https://banner-api.example/prod";
                // API-KEY
                string API_KEY = @"YOUR_API_KEY";
                // KEY
                string KEY = GAFlowLogger.AWS_PATH;
                // The $VERSION and $TYPE placeholders in the path template are replaced with the
                // engine values to form the key sent in the request body.
                KEY = KEY.Replace("$VERSION", GALoggerBase.ENGINE_VERSION_NUMBER);
                KEY = KEY.Replace("$TYPE", GALoggerBase.ENGINE_TYPE);
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("x-api-key", API_KEY);

                    RemoteUrl remoteUrl;
                    StringContent content = new StringContent("{\"key\":\"" + KEY + "\"}", new System.Text.UTF8Encoding(), "application/json");
                    using (var res = await client.PostAsync(new Uri(baseURL), content))
                    {
                        // A failed request ends the method quietly and leaves the banner area
                        // empty.
                        if (!res.IsSuccessStatusCode)
                        {
                            return;
                        }
                        // The response text is turned back into UTF-8 bytes because
                        // DataContractJsonSerializer reads from a stream.
                        using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(await res.Content.ReadAsStringAsync())))
                        {
                            var serializer = new DataContractJsonSerializer(typeof(RemoteUrl));
                            remoteUrl = (RemoteUrl)serializer.ReadObject(stream);
                        }
                    }
                    // The banner is shown only when the service returned an object with ok set.
                    if (remoteUrl == null || !remoteUrl.ok)
                    {
                        return;
                    }

                    // An invalid address throws here, and the outer catch handles it.
                    Uri url = new Uri(remoteUrl.url);
                    string html = null;
                    using (var res = await client.GetAsync(url))
                    {
                        if (!res.IsSuccessStatusCode)
                        {
                            return;
                        }
                        html = await res.Content.ReadAsStringAsync();
                    }
                    if (html != null)
                    {
                        // html
                        webBrowser.LoadCompleted += web_LoadCompleted;
                        using (var res = await client.GetAsync(url))
                        {
                            if (!res.IsSuccessStatusCode)
                            {
                                return;
                            }
                            html = await res.Content.ReadAsStringAsync();
                            webBrowser.NavigateToString(html);
                        }
                    }

                }//end using
            }
            catch (Exception ex)
            {
                // Errors go to debug output only, so a missing banner does not affect the rest of
                // the window.
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        private void web_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // The logger receives the browser only after the banner page has loaded.
            GAFlowLogger.Instance.WebBrowser = webBrowser;
        }

        private SystemInfo getSystemInfo()
        {
            // Fields are filled in order. An exception stops the remaining fields, but the partly
            // filled object is still returned.
            var sysInfo = new SystemInfo();
            try
            {
                // OS
                sysInfo.os = Environment.OSVersion.ToString();
                // app version
                int major = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
                int minor = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
                int build = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build;
                sysInfo.app_version = major.ToString() + "." + minor.ToString() + "." + build.ToString();

                // screen resolution
                var currentScreen = Win32.MonitorFromWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, Win32.MONITOR_DEFAULTTONEAREST);
                if (currentScreen != IntPtr.Zero)
                {
                    var monitorInfo = new Win32.MONITORINFO();
                    Win32.GetMonitorInfo(currentScreen, monitorInfo);
                    var rcWorkArea = monitorInfo.rcWork;
                    sysInfo.screen_resolution = string.Format("{0}x{1}", (rcWorkArea.right - rcWorkArea.left), (rcWorkArea.bottom - rcWorkArea.top));
                }

                // cpu_info
                ManagementClass mo = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mo.GetInstances();
                // With several processor instances, the last one's name is kept.
                foreach (ManagementObject item in moc)
                {
                    sysInfo.cpu_info = item.Properties["Name"].Value.ToString();
                    item.Dispose();
                }
                moc.Dispose();
                mo.Dispose();

                // memory
                mo = new ManagementClass("Win32_OperatingSystem");
                moc = mo.GetInstances();
                foreach (ManagementObject item in moc)
                {
                    // TotalVisibleMemorySize is reported by WMI in kilobytes and stored as that
                    // text.
                    sysInfo.memory = item.Properties["TotalVisibleMemorySize"].Value.ToString();
                    item.Dispose();
                }
                moc.Dispose();
                mo.Dispose();

                // language
                System.Globalization.CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture; // 現在のスレッドロケール 
                // The culture name, for example ja-JP.
                sysInfo.language = currentCulture.Name;

                // window_size
                sysInfo.window_size = Width + "x" + Height;

                // dpi
                int screenDpiX = (int)typeof(SystemParameters).GetProperty("DpiX", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null, null);
                sysInfo.dpi = screenDpiX.ToString();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            return sysInfo;
        }
    }
}
