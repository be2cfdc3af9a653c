/*
 * Runs the start screen: it creates new projects, opens .ufp files from a dialog or the recent
 * list, copies template folders, and toggles the screen between two layouts. The project paths all
 * end in NavigationService.OpenProject with the BusinessView, whose callback publishes
 * SetCurrentProjectEvent and then an event saying how the project was opened. Paths are recorded
 * in RecentProjectManager when a project is created or opened, and dropped when a recent file no
 * longer exists. Cross-module signals go through the shared IEventAggregator, which also feeds
 * registration state back in through RegisterChanged.
 */
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.ViewModels;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Services;
using TelvoTra.Modules.Start.Models;

using System.Diagnostics;

using SyvaRel;

namespace TelvoTra.Modules.Start.ViewModels
{
    public class StartViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Resolves IRegistration on demand, both for registration input and for the author id of
        /// new projects.
        /// </summary>
        private readonly IUnityContainer container;

        private const int RECENT_PROJECT_MAX = 10;

        private string runtimeRootDir;
        /// <summary>
        /// Folder of the running executable; LoadTemplateProject resolves template paths against
        /// it.
        /// </summary>
        public string RuntimeRootDir
        {
            get { return runtimeRootDir; }
            set { SetProperty(ref runtimeRootDir, value); }
        }

        private string templateDir;
        public string TemplateDir
        {
            get { return templateDir; }
            set { SetProperty(ref templateDir, value); }
        }

        private ObservableCollection<RecentProject> recentProjects = new ObservableCollection<RecentProject>();
        ///<summary>最近参照したプロジェクト</summary>
        public ObservableCollection<RecentProject> RecentProjects
        {
            get { return recentProjects; }
            set { SetProperty(ref recentProjects, value); }
        }

        /// <summary>
        /// Starts as an empty RecentProject instead of null, so LoadRecentProject can read FilePath
        /// before anything is selected.
        /// </summary>
        private RecentProject selectedRecentProject = new RecentProject();
        ///<summary>選択された最近参照したプロジェクト</summary>
        public RecentProject SelectedRecentProject
        {
            get { return selectedRecentProject; }
            set { SetProperty(ref selectedRecentProject, value); }
        }

        public InteractionRequest<RegistrationNotification> InputNotificationRequest { get; } = new InteractionRequest<RegistrationNotification>();

        public NewsViewModel NewsViewModel { get; }

        /// <summary>
        /// Layout state is kept as strings: visibility names and grid row, column and span numbers.
        /// WebViewExpand compares this value with "Visible" and "Collapsed", so any other value
        /// leaves the layout unchanged.
        /// </summary>
        private string webViewVisibility;
        public string WebViewVisibility
        {
            get { return webViewVisibility; }
            set { SetProperty(ref webViewVisibility, value); }
        }

        private string bannerVisibility;
        public string BannerVisibility
        {
            get { return bannerVisibility; }
            set { SetProperty(ref bannerVisibility, value); }
        }

        private string expandGridRow;
        public string ExpandGridRow
        {
            get { return expandGridRow; }
            set { SetProperty(ref expandGridRow, value); }
        }

        private string expandGridColumn;
        public string ExpandGridColumn
        {
            get { return expandGridColumn; }
            set { SetProperty(ref expandGridColumn, value); }
        }

        private string expandGridRowSpan;
        public string ExpandGridRowSpan
        {
            get { return expandGridRowSpan; }
            set { SetProperty(ref expandGridRowSpan, value); }
        }

        private string gridRow_1;
        public string GridRow_1
        {
            get { return gridRow_1; }
            set { SetProperty(ref gridRow_1, value); }
        }

        private string gridColumn_1;
        public string GridColumn_1
        {
            get { return gridColumn_1; }
            set { SetProperty(ref gridColumn_1, value); }
        }

        private string gridColumnSpan_1;
        public string GridColumnSpan_1
        {
            get { return gridColumnSpan_1; }
            set { SetProperty(ref gridColumnSpan_1, value); }
        }

        private string gridRow_2;
        public string GridRow_2
        {
            get { return gridRow_2; }
            set { SetProperty(ref gridRow_2, value); }
        }

        private string gridColumn_2;
        public string GridColumn_2
        {
            get { return gridColumn_2; }
            set { SetProperty(ref gridColumn_2, value); }
        }

        private string gridColumnSpan_2;
        public string GridColumnSpan_2
        {
            get { return gridColumnSpan_2; }
            set { SetProperty(ref gridColumnSpan_2, value); }
        }

        private string gridRow_3;
        public string GridRow_3
        {
            get { return gridRow_3; }
            set { SetProperty(ref gridRow_3, value); }
        }

        private string gridColumn_3;
        public string GridColumn_3
        {
            get { return gridColumn_3; }
            set { SetProperty(ref gridColumn_3, value); }
        }

        private string gridColumnSpan_3;
        public string GridColumnSpan_3
        {
            get { return gridColumnSpan_3; }
            set { SetProperty(ref gridColumnSpan_3, value); }
        }

        private string expandArrow;
        public string ExpandArrow
        {
            get { return expandArrow; }
            set { SetProperty(ref expandArrow, value); }
        }

        private string _selectedPath;
        public string SelectedPath
        {
            get { return _selectedPath; }
            set { SetProperty(ref _selectedPath, value); }
        }

        /// <summary>
        /// Holds the last non-null RegisterEvent payload and starts as false.
        /// </summary>
        private bool _registeredVisibility;
        public bool RegisteredVisibility
        {
            get { return _registeredVisibility; }
            set { SetProperty(ref _registeredVisibility, value); }
        }

        public NewProjectViewModel NewProjectViewModel { get; set; }

        public InteractionRequest<ProjectSettingNotification> NewProjectRequest { get; private set; }

        public DelegateCommand StartNewProjectCommand { get; private set; }

        public DelegateCommand WebViewExpandCommand { get; private set; }

        public DelegateCommand LoadRecentProjectCommand { get; private set; }

        public DelegateCommand OpenProjectCommand { get; private set; }

        public DelegateCommand<string> LoadProjectCommand { get; private set; }

        public DelegateCommand<string> LoadTemplateProjectCommand { get; private set; }

        public DelegateCommand ShowVersionCommand { get; }

        public InteractionRequest<VersionInfoNotification> VersionInfoRequest { get; } = new InteractionRequest<VersionInfoNotification>();

        public DelegateCommand InputNotificationCommand { get; }

        public DelegateCommand ShowStartGuideCommand { get; private set; }


        private IEventAggregator _ea;
        /// <summary>
        /// Wires the commands, then sets the initial layout, which is the same layout WebViewExpand
        /// restores from the collapsed state. The RegisterEvent subscription is made last.
        /// </summary>
        public StartViewModel(IRegionManager regionManager, IEventAggregator ea, IUnityContainer container)
        {
            _ea = ea;
            _regionManager = regionManager;
            this.container = container;
            // Uses the main module's file, so RuntimeRootDir is the executable's folder and does
            // not depend on the working directory.
            DirectoryInfo parent = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName);
            RuntimeRootDir = parent.FullName;

            NewsViewModel = new NewsViewModel(_ea);

            // 新規プロジェクト作成ダイアログ
            NewProjectRequest = new InteractionRequest<ProjectSettingNotification>();
            StartNewProjectCommand = new DelegateCommand(StartNewProject);
            NewProjectViewModel = new NewProjectViewModel();
            OpenProjectCommand = new DelegateCommand(OpenProject);
            LoadRecentProjectCommand = new DelegateCommand(LoadRecentProject);
            LoadProjectCommand = new DelegateCommand<string>(LoadProject);
            LoadTemplateProjectCommand = new DelegateCommand<string>(LoadTemplateProject);
            // The lambda awaits InputNotificationExecute, which catches its own exceptions, so
            // none leave the async command.
            InputNotificationCommand = new DelegateCommand(async () => { await InputNotificationExecute(); });

            WebViewExpandCommand = new DelegateCommand(WebViewExpand);

            ShowVersionCommand = new DelegateCommand(() => VersionInfoRequest.Raise(new VersionInfoNotification { Title = "バージョン情報" }));

            ShowStartGuideCommand = new DelegateCommand(() => {
                // The guide is looked up next to this assembly, not under RuntimeRootDir: an
                // assembly in C:\App\Modules gives C:\App\Modules\doc\StartGuide.pdf.
                string startGuidePath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, "doc", "StartGuide.pdf");
                try
                {
                    // The PDF is launched only when Util.FindExecutableFile returns a non-empty
                    // result, and failures in the lookup or the launch are ignored.
                    if (!String.IsNullOrEmpty(Util.FindExecutableFile(startGuidePath)))
                    {
                        Process.Start(startGuidePath);
                    }
                }
                catch { }
            });

            // バナーの表示設定
            WebViewVisibility = "Visible";
            BannerVisibility = "Collapsed";

            // 開く・閉じるボタンの表示設定
            ExpandGridRow = "1";
            ExpandGridColumn = "5";
            ExpandGridRowSpan = "2";

            // 左上のグリッドの表示設定
            GridRow_1 = "1";
            GridColumn_1 = "1";
            GridColumnSpan_1 = "2";

            // 右上のグリッドの表示設定
            GridRow_2 = "1";
            GridColumn_2 = "3";
            GridColumnSpan_2 = "2";

            // 下のグリッドの表示設定
            GridRow_3 = "2";
            GridColumn_3 = "1";
            GridColumnSpan_3 = "2";

            // グリッドの開く・閉じるボタン
            ExpandArrow = "＞";

            // Takes the collection exposed by RecentProjectManager; LoadProject later looks up
            // positions in it.
            RecentProjects = RecentProjectManager.RecentProjects;

            _ea.GetEvent<RegisterEvent>().Subscribe(RegisterChanged);
        }

        /// <summary>
        /// A null payload is ignored and leaves RegisteredVisibility as it was.
        /// </summary>
        private void RegisterChanged(bool? registered)
        {
            if (registered.HasValue)
            {
                RegisteredVisibility = registered.Value;
            }

        }

        private async Task InputNotificationExecute()
        {
            try
            {
                // IRegistration is resolved on every call, and a failure in resolving it or in the
                // dialog is discarded below, so the command fails silently.
                await RegistrationUtility.InputNotificationExecute(_ea, container.Resolve<IRegistration>(), InputNotificationRequest);
            }
            catch (Exception)
            {
            }
        }

        #region プロジェクト作成

        /// <summary>
        /// 新規プロジェクト画面を表示します
        /// </summary>
        private void StartNewProject()
        {
            ProjectSettingNotification notification = new ProjectSettingNotification();
            notification.Title = "新規プロジェクト作成";

            // Listeners get ShowNewProjectDialogEvent before the dialog request is raised.
            _ea.GetEvent<ShowNewProjectDialogEvent>().Publish();

            NewProjectRequest.Raise(notification, returned =>
            {
                // Only a confirmed result creates a project; a null or cancelled result publishes
                // ShowStartViewEvent instead.
                if (returned != null && returned.Confirmed)
                {
                    string authorId = null;
                    // The author id stays null if resolving IRegistration or reading its license
                    // info throws, and the project is still created.
                    try
                    {
                        authorId = container.Resolve<IRegistration>().GetLicenseInfo().ValidationCode;
                    }
                    catch
                    {
                    }
                    returned.CreationProperties.author = authorId;
                    NewProject(returned);
                }
                else
                {
                    _ea.GetEvent<ShowStartViewEvent>().Publish();
                }
            });
        }

        /// <summary>
        /// Shorthand for navigating without a caller callback.
        /// </summary>
        private void Navigate(string navigatePath)
        {
            Navigate(navigatePath, null);
        }
        /// <summary>
        /// A null path does nothing. In the navigation result, the caller's callback runs first,
        /// then one of four view events is published when the path matches exactly; any other path
        /// publishes nothing.
        /// </summary>
        private void Navigate(string navigatePath, Action<NavigationResult> callback)
        {
            if (navigatePath != null)
            {
                _regionManager.RequestNavigate(NavigationService.ContentRegion, new Uri(navigatePath, UriKind.Relative), nr =>
                {
                    if (callback != null)
                    {
                        callback(nr);
                    }

                    switch (navigatePath)
                    {
                        case "BusinessView":
                            _ea.GetEvent<ShowBusinessViewEvent>().Publish();
                            break;
                        case "TransitionView":
                            _ea.GetEvent<ShowTransitionViewEvent>().Publish();
                            break;
                        case "Designer":
                            _ea.GetEvent<ShowDesignViewEvent>().Publish();
                            break;
                        case "StartView":
                            _ea.GetEvent<ShowStartViewEvent>().Publish();
                            break;
                    }
                });
            }
        }

        ///<summary>プロジェクトを新規作成する</summary>
        private void NewProject(ProjectSettingNotification notification)
        {
            // Built by plain concatenation: ProjectPath "C:\Work" and ProjectName "Demo" give
            // "C:\Work\Demo.ufp".
            string path = notification.ProjectPath + @"\" + notification.ProjectName + ".ufp";
            // The path is recorded before the project is opened; LoadRecentProject passes true
            // instead when it drops a missing file from the history.
            RecentProjectManager.SaveRecentProject(path, false);

            var navigationSvc = new NavigationService(_ea, _regionManager);
            // Only this call passes a project name to OpenProject; its callback publishes
            // SetCurrentProjectEvent before CreateProjectEvent with the creation properties.
            navigationSvc.OpenProject("BusinessView", path, (project) =>
            {
                _ea.GetEvent<SetCurrentProjectEvent>().Publish(project);
                _ea.GetEvent<CreateProjectEvent>().Publish(notification.CreationProperties);
            }, notification.ProjectName);
        }

        #endregion

        #region プロジェクトを開く
        private void OpenProject()
        {
            //プロジェクトを開くダイアログを表示する
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Fenbenexプロジェクトファイル|*.ufp";
            // ShowDialog returns a nullable bool, and both null and false count as a cancel.
            bool? ret = dialog.ShowDialog();

            if (ret != true)
            {
                return;
            }

            SelectedPath = dialog.FileName;

            // The project is loaded first and its path recorded in the recent list afterwards.
            LoadProject(SelectedPath);

            //選択したファイルを参照したプロジェクトに保存する
            RecentProjectManager.SaveRecentProject(SelectedPath, false);
        }

        /// <summary>
        /// Empty path: nothing happens after the event. Path whose file is gone: a message is shown
        /// and the path is removed from the history. Otherwise the project is loaded and its path
        /// recorded again.
        /// </summary>
        public void LoadRecentProject()
        {
            var projectPath = SelectedRecentProject.FilePath;
            // Published before any check, so it also fires for an empty path.
            _ea.GetEvent<SelectedPathEvent>().Publish(projectPath);

            //プロジェクトパスが有効かどうかを判定する
            bool isEmpty = string.IsNullOrEmpty(projectPath);

            //プロジェクトパスが存在しなければ
            if (!isEmpty && !File.Exists(projectPath))
            {
                System.Windows.MessageBox.Show("該当プロジェクトがディスク上に存在しないため、履歴から削除します", "最近使用したプロジェクト", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                //履歴から削除する
                RecentProjectManager.SaveRecentProject(projectPath, true);
            }
            else if (!isEmpty)
            {
                LoadProject(projectPath);
                RecentProjectManager.SaveRecentProject(projectPath, false);
            }
        }

        private void LoadProject(string filepath)
        {
            LoadProject(filepath, null);
        }

        /// <summary>
        /// Without a template name, the open is reported by OpenProjectEvent with the project's
        /// position in the recent list. With a template name, it is reported by
        /// OpenTemplateProjectEvent carrying that name.
        /// </summary>
        private void LoadProject(string filepath, string templateName)
        {
            // Normalised to a full path only when the file exists, so a relative path becomes
            // absolute before it is compared with FilePath; a path with no file is passed on
            // unchanged.
            if (File.Exists(filepath))
            {
                FileInfo file = new FileInfo(filepath);
                filepath = file.FullName;
            }

            // FindIndex gives -1 when the path is absent, which is sent as a null Index; for a
            // list [A, B, C] and path B, Index is 1. The index is taken before the callers record
            // the path again.
            if (string.IsNullOrEmpty(templateName))
            {
                //開いたプロジェクトが開かれたプロジェクトのリストの上から何番目にあるかＮＡに送る
                int index = RecentProjects.FindIndex(p => p.FilePath == filepath);
                var navigationSvc = new NavigationService(_ea, _regionManager);
                navigationSvc.OpenProject("BusinessView", filepath, (project) =>
                {
                    _ea.GetEvent<SetCurrentProjectEvent>().Publish(project);

                    var appHeader = WindowsRosetta.GetAppHeader();
                    // Project info is built from the file name without its extension and from the
                    // app header.
                    var projectInfo = Dorrafen.GALoggerBase.getProjectInfo(Path.GetFileNameWithoutExtension(filepath), appHeader);

                    _ea.GetEvent<OpenProjectEvent>().Publish(  new RecentProjectInfo(projectInfo){
                        Index = index < 0 ? null : index
                    } );
                }, null);
            }
            else
            {
                var navigationSvc = new NavigationService(_ea, _regionManager);
                navigationSvc.OpenProject("BusinessView", filepath, (project) =>
                {
                    _ea.GetEvent<SetCurrentProjectEvent>().Publish(project);

                    var appHeader = WindowsRosetta.GetAppHeader();
                    var projectInfo = Dorrafen.GALoggerBase.getProjectInfo(Path.GetFileNameWithoutExtension(filepath), appHeader);

                    _ea.GetEvent<OpenTemplateProjectEvent>().Publish(new TemplateProjectInfo(projectInfo){
                        Name = templateName
                    });
                }, null);
            }
        }

        /// <summary>
        /// Copies the whole folder holding the template file into a folder the user picks, then
        /// opens the copied .ufp as a template.
        /// </summary>
        private void LoadTemplateProject(string templatePath)
        {
            //保存ダイアログを表示する
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "保存するフォルダを指定してください。";
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            // Only the initial selection in the browser; the user's choice replaces it.
            dialog.SelectedPath = @"C:\Windows";
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            //テンプレートをコピーする
            var destDir = dialog.SelectedPath;
            // templatePath is relative to RuntimeRootDir: "templates\Sample\Sample.ufp" makes the
            // parent <root>\templates\Sample, whose contents go into destDir, and the project
            // opened is destDir\Sample.ufp with template name "Sample".
            var target = Path.Combine(RuntimeRootDir, templatePath);
            var parent = Directory.GetParent(target);

            // The user is asked only when a name would collide, and any answer but Yes stops
            // before anything is copied.
            if (FileOverlaps(parent.FullName, destDir))
            {
                if (System.Windows.MessageBox.Show("プロジェクトがすでに存在します。上書きしますか？", "上書き確認", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Copy errors, such as a missing source directory, are not caught here.
            DirectoryCopy(parent.FullName, destDir, true);

            var ufpPath = Path.Combine(destDir, Path.GetFileName(target));
            // If the copy has no .ufp at the expected path, an error naming the source path is
            // shown and nothing opens.
            if (File.Exists(ufpPath))
            {
                //テンプレートを開く
                LoadProject(ufpPath, Path.GetFileNameWithoutExtension(templatePath));
            }
            else
            {
                System.Windows.MessageBox.Show(target, "ファイルが見つかりません", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>ディレクトリ直下に重複するファイルがあるかどうかを調査する</summary>
        private static bool FileOverlaps(string srcDirName, string dstDirName)
        {
            // Returns false when either directory is missing. A top-level file collides if the
            // destination holds a file or directory of that name. A subdirectory collides if the
            // destination holds a file of that name, or a directory of that name with a collision
            // inside it, checked recursively. Same-named directories with no colliding contents do
            // not count.
            var dir = new DirectoryInfo(srcDirName);
            var parentDir = new DirectoryInfo(dstDirName);

            if (!dir.Exists || !parentDir.Exists)
            {
                return false;
            }

            foreach (FileInfo file in dir.EnumerateFiles())
            {
                string targetFilePath = Path.Combine(parentDir.FullName, file.Name);
                if (File.Exists(targetFilePath) || Directory.Exists(targetFilePath))
                {
                    return true;
                }
            }

            foreach (DirectoryInfo dirItem in dir.EnumerateDirectories())
            {
                string targetFilePath = Path.Combine(parentDir.FullName, dirItem.Name);

                if (File.Exists(targetFilePath))
                {
                    return true;
                }

                if (Directory.Exists(targetFilePath) && FileOverlaps(dirItem.FullName, targetFilePath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>ディレクトリの中身をすべてコピーする。存在すれば上書きする</summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            // A missing source throws DirectoryNotFoundException, both at the top level and inside
            // the recursion.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // The subdirectory list is taken before the destination is created, so it holds only
            // what the source had at this point.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            foreach (FileInfo file in dir.GetFiles())
            {
                // Existing files are overwritten, and destination files with other names are left
                // in place.
                string targetFilePath = Path.Combine(destDirName, file.Name);
                //存在したら削除する
                if (Directory.Exists(targetFilePath))
                {
                    // A destination directory with the file's name is deleted with its contents so
                    // the file can be written there.
                    new DirectoryInfo(targetFilePath).Delete(true);
                }

                file.CopyTo(targetFilePath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                // Each subdirectory is merged into a destination folder of the same name, which
                // the recursive call creates if needed.
                foreach (DirectoryInfo subdir in dirs)
                {
                    string targetFilePath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, targetFilePath, copySubDirs);
                }
            }
        }
        #endregion

        /// <summary>
        /// From "Visible", the web view collapses and the banner shows; the three grids each move
        /// one column right (1→2, 3→4, 1→2), the toggle button moves from column 5 to 7, and the
        /// arrow becomes ＜. From "Collapsed", the constructor's layout is restored. Rows and spans
        /// stay the same in both layouts.
        /// </summary>
        private void WebViewExpand()
        {
            if (WebViewVisibility == "Visible")
            {
                // バナーの表示設定
                WebViewVisibility = "Collapsed";
                BannerVisibility = "Visible";

                // 開く・閉じるボタンの表示設定
                ExpandGridRow = "1";
                ExpandGridColumn = "7";
                ExpandGridRowSpan = "2";

                // 左上のグリッドの表示設定
                GridRow_1 = "1";
                GridColumn_1 = "2";
                GridColumnSpan_1 = "2";

                // 右上のグリッドの表示設定
                GridRow_2 = "1";
                GridColumn_2 = "4";
                GridColumnSpan_2 = "2";

                // 下のグリッドの表示設定
                GridRow_3 = "2";
                GridColumn_3 = "2";
                GridColumnSpan_3 = "2";

                // グリッドの開く・閉じるボタン
                ExpandArrow = "＜";
            }
            else if (WebViewVisibility == "Collapsed")
            {
                // バナーの表示設定
                WebViewVisibility = "Visible";
                BannerVisibility = "Collapsed";

                // 開く・閉じるボタンの表示設定
                ExpandGridRow = "1";
                ExpandGridColumn = "5";
                ExpandGridRowSpan = "2";

                // 左上のグリッドの表示設定
                GridRow_1 = "1";
                GridColumn_1 = "1";
                GridColumnSpan_1 = "2";

                // 右上のグリッドの表示設定
                GridRow_2 = "1";
                GridColumn_2 = "3";
                GridColumnSpan_2 = "2";

                // 下のグリッドの表示設定
                GridRow_3 = "2";
                GridColumn_3 = "1";
                GridColumnSpan_3 = "2";

                // グリッドの開く・閉じるボタン
                ExpandArrow = "＞";
            }
        }
    }
}
