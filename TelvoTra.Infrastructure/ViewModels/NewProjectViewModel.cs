/*
 * Backs a new-project dialog. It loads its starting values from the persisted application settings
 * and offers fixed lists of target devices, layouts and themes. Picking a device or theme runs a
 * command that copies the matching size or theme colours into bound properties. On confirmation it
 * checks the name and folder, saves the choices back to the settings, and writes two XML files
 * into the folder. The dialog host hands in a ProjectSettingNotification through Notification,
 * which also refreshes Location, and supplies FinishInteraction, which both the confirm and cancel
 * paths call to close the dialog; the notification receives the result only after both files are
 * saved.
 */
using System;
using System.Xml.Linq;
using TelvoTra.Infrastructure.Properties;
using Microsoft.Win32;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;

namespace TelvoTra.Infrastructure.ViewModels
{
    /// <summary>
    /// Implements IInteractionRequestAware so the Prism interaction request can pass in the
    /// notification and the close callback; SetProperty from BindableBase stores a value and raises
    /// change notification only when the value actually differs.
    /// </summary>
    public class NewProjectViewModel : BindableBase, IInteractionRequestAware
    {
        /// <summary>
        /// Width and height are floats bound to the dialog; TargetDeviceSelectionChange overwrites
        /// both when a known device is chosen, and they are saved to the settings but written into
        /// neither project file.
        /// </summary>
        private float projectWidth;
        public float ProjectWidth
        {
            get { return projectWidth; }
            set { SetProperty(ref projectWidth, value); }
        }

        private float projectHeight;
        public float ProjectHeight
        {
            get { return projectHeight; }
            set { SetProperty(ref projectHeight, value); }
        }

        private string projectName;
        public string ProjectName
        {
            get { return projectName; }
            set { SetProperty(ref projectName, value); }
        }

        private string orientation;
        public string Orientation
        {
            get { return orientation; }
            set
            {
                // A null value is ignored, so a binding that clears its selection keeps the
                // previous orientation, and that older value is what gets saved to the settings.
                if (value != null)
                {
                    SetProperty(ref orientation, value);
                }
            }
        }

        private bool adjust;
        public bool Adjust
        {
            get { return adjust; }
            set { SetProperty(ref adjust, value); }
        }
        /// <summary>
        /// Folder the project files are written into; it starts from GetInitLocationPath, can be
        /// replaced through the folder browser, and is changed for a moment inside
        /// StartNewProjectWithSettings when CreateDir is set.
        /// </summary>
        private string location;
        public string Location
        {
            get { return location; }
            set { SetProperty(ref location, value); }
        }

        /// <summary>
        /// Relative path of the preview image, kept in step with the four colour strings below by
        /// the same theme branches.
        /// </summary>
        private string themeImage;
        public string ThemeImage
        {
            get { return themeImage; }
            set { SetProperty(ref themeImage, value); }
        }

        /// <summary>
        /// The colour strings come from the Theme resource class and follow the theme only through
        /// the constructor and ThemeSelectionChange; setting SelectedTheme alone does not update
        /// them.
        /// </summary>
        private string projectGridBackground;

        public string ProjectGridBackground
        {
            get { return projectGridBackground; }
            set { SetProperty(ref projectGridBackground, value); }
        }


        private string projectBackground;

        public string ProjectBackground
        {
            get { return projectBackground; }
            set { SetProperty(ref projectBackground, value); }
        }

        private string projectForeground;

        public string ProjectForeground
        {
            get { return projectForeground; }
            set { SetProperty(ref projectForeground, value); }
        }

        private string projectBorderBrush;

        public string ProjectBorderBrush
        {
            get { return projectBorderBrush; }
            set { SetProperty(ref projectBorderBrush, value); }
        }


        /// <summary>
        /// When set, StartNewProjectWithSettings creates a subfolder named after the project and
        /// writes both files inside it instead of directly into Location.
        /// </summary>
        private bool createDir;
        public bool CreateDir
        {
            get { return createDir; }
            set { SetProperty(ref createDir, value); }
        }



        /// <summary>
        /// Caption shared by every message box this dialog shows.
        /// </summary>
        private const string messageBoxTitle = "新規プロジェクト作成";
        /// <summary>
        /// Typed copy of the dialog's notification; it stays null until the host assigns a
        /// ProjectSettingNotification, and the result is written back through it.
        /// </summary>
        private ProjectSettingNotification notification;

        public INotification Notification
        {
            get { return notification; }
            set
            {
                // Other notification types are ignored. Location is refreshed each time the dialog
                // is reused with a new notification.
                if (value is ProjectSettingNotification projectSettingNotification)
                {
                    this.notification = projectSettingNotification;

                    Location = GetInitLocationPath();

                    this.OnPropertyChanged(() => this.Notification);
                }
            }
        }


        /// <summary>
        /// Assigned by the interaction host; the confirm and cancel paths call it without a null
        /// check, so it must be set before either command runs.
        /// </summary>
        public Action FinishInteraction { get; set; }


        /// <summary>
        /// Backing lists for the combo boxes; they start empty and the constructor fills them, and
        /// each public setter replaces the whole list and raises change notification.
        /// </summary>
        private List<string> targetDeviceList = new List<string>();
        /// <summary>
        /// Starting at an empty string keeps the selections non-null until the constructor copies
        /// in the saved values.
        /// </summary>
        private string selectedTargetDevice = "";

        private List<string> layoutList = new List<string>();
        private string selectedLayout = "";

        private List<string> themeList = new List<string>();
        private string selectedTheme = "";


        // コンストラクタ
        public NewProjectViewModel()
        {
            // These values come from the settings written by the last confirmation that passed
            // validation, so the dialog reopens with the previous choices.
            SelectedTargetDevice = Settings.Default.TargetDevice;
            ProjectWidth = Settings.Default.ProjectWidth;
            ProjectHeight = Settings.Default.ProjectHeight;
            ProjectName = Settings.Default.ProjectName;
            SelectedLayout = Settings.Default.Layout;
            SelectedTheme = Settings.Default.Theme;

            Orientation = Settings.Default.Orientation; ;
            Adjust = Settings.Default.Adjust; ;
            CreateDir = Settings.Default.CreateDir;

            // The preview is chosen from the saved theme name directly; a name matching none of
            // the six branches leaves ThemeImage and the four colours null.
            if (Settings.Default.Theme == "Dark")
            {
                ThemeImage = "../images/Dark.png";
                ProjectGridBackground = Theme.Unidesigner_Dark_GridBackground;
                ProjectBackground = Theme.Unidesigner_Dark_Background;
                ProjectForeground = Theme.Unidesigner_Dark_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Dark_Borderbrush;
            }
            else if (Settings.Default.Theme == "Sophisticated")
            {
                ThemeImage = "../images/Sophisticated.png";
                ProjectGridBackground = Theme.Unidesigner_Sophisticated_GridBackground;
                ProjectBackground = Theme.Unidesigner_Sophisticated_Background;
                ProjectForeground = Theme.Unidesigner_Sophisticated_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Sophisticated_Borderbrush;
            }
            else if (Settings.Default.Theme == "Spark")
            {
                ThemeImage = "../images/Spark.png";
                ProjectGridBackground = Theme.Unidesigner_Spark_GridBackground;
                ProjectBackground = Theme.Unidesigner_Spark_Background;
                ProjectForeground = Theme.Unidesigner_Spark_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Spark_Borderbrush;
            }
            else if (Settings.Default.Theme == "Evolution")
            {
                ThemeImage = "../images/Evolution.png";
                ProjectGridBackground = Theme.Unidesigner_Evolution_GridBackground;
                ProjectBackground = Theme.Unidesigner_Evolution_Background;
                ProjectForeground = Theme.Unidesigner_Evolution_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Evolution_Borderbrush;
            }
            else if (Settings.Default.Theme == "Clean")
            {
                ThemeImage = "../images/Clean.png";
                ProjectGridBackground = Theme.Unidesigner_Clean_GridBackground;
                ProjectBackground = Theme.Unidesigner_Clean_Background;
                ProjectForeground = Theme.Unidesigner_Clean_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Clean_Borderbrush;
            }
            else if (Settings.Default.Theme == "Elegant")
            {
                ThemeImage = "../images/Elegant.png";
                ProjectGridBackground = Theme.Unidesigner_Elegant_GridBackground;
                ProjectBackground = Theme.Unidesigner_Elegant_Background;
                ProjectForeground = Theme.Unidesigner_Elegant_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Elegant_Borderbrush;
            }

            // Location is read again here even though the Notification setter also refreshes it,
            // so a view model used before any notification still has a folder.
            Location = GetInitLocationPath();

            // Commands take no parameter; each handler reads the values already stored by the
            // bindings.
            StartNewProjectWithSettingsCommand = new DelegateCommand(StartNewProjectWithSettings);
            CancelCommand = new DelegateCommand(CancelInteraction);
            TargetDeviceSelectionChangeCommand = new DelegateCommand(TargetDeviceSelectionChange);
            ThemeSelectionChangeCommand = new DelegateCommand(ThemeSelectionChange);
            ProjectLocationButtonCommand = new DelegateCommand(ProjectLocationButton);


            // The lists are filled after the selections were set from the settings; the selection
            // properties are plain strings, so a saved value absent from its list is still held as
            // is.
            SetTargetDevice();
            SetLayout();
            SetTheme();
        }

        /// <summary>
        /// Each entry carries its size in its text, and TargetDeviceSelectionChange matches these
        /// exact strings to set width and height, so both must be changed together.
        /// </summary>
        void SetTargetDevice()
        {
            targetDeviceList.Add("汎用(960x540)");
            targetDeviceList.Add("汎用(1280x720)");
            targetDeviceList.Add("汎用(1920x1080)");
            targetDeviceList.Add("iphone5(1136x568)");
            targetDeviceList.Add("iphone6/7/8(1334x750)");
            targetDeviceList.Add("iphoneX(2436x1125)");
        }
        /// <summary>
        /// Only the list of choices; SelectedLayout is saved to the Layout setting and is not used
        /// to build either file.
        /// </summary>
        void SetLayout()
        {
            layoutList.Add("Portrait");
            layoutList.Add("Landscape");
        }
        /// <summary>
        /// The same six names are matched exactly by the branches in the constructor and
        /// ThemeSelectionChange.
        /// </summary>
        void SetTheme()
        {
            themeList.Add("Dark");
            themeList.Add("Sophisticated");
            themeList.Add("Spark");
            themeList.Add("Evolution");
            themeList.Add("Clean");
            themeList.Add("Elegant");
        }

        ///////////////////////////////////////
        //タブ１関連
        ///////////////////////////////////////



        // DelegateCommand
        public DelegateCommand StartNewProjectWithSettingsCommand { get; private set; }

        /// <summary>
        /// Closes the dialog without writing files or changing the notification.
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Bound to a selection-changed event; without a parameter, the handler relies on
        /// SelectedTargetDevice already holding the new value when it runs.
        /// </summary>
        public DelegateCommand TargetDeviceSelectionChangeCommand { get; private set; }

        public DelegateCommand ThemeSelectionChangeCommand { get; private set; }

        public DelegateCommand ProjectLocationButtonCommand { get; private set; }

        // 新規プロジェクト開始
        private void StartNewProjectWithSettings()
        {
            var chosenLocation = Location;
            try
            {
                //プロジェクト名が空白か
                if (ProjectName == null || ProjectName.Trim() == "")
                {
                    System.Windows.MessageBox.Show("プロジェクト名を入力してください。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //保存場所が空白か
                if (Location == null || Location.Trim() == "")
                {
                    System.Windows.MessageBox.Show("保存場所を入力してください。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //プロジェクト名に利用できない文字がないか
                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                // GetInvalidFileNameChars includes the path separators, so a name containing a
                // backslash is rejected here rather than producing nested folders.
                if (ProjectName.IndexOfAny(invalidFileNameChars) >= 0)
                {
                    System.Windows.MessageBox.Show("プロジェクト名に利用できない文字が使用されています。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //保存場所に利用できない文字がないか
                char[] invalidPathChars = Path.GetInvalidPathChars();
                // GetInvalidPathChars still allows separators and drive colons, so a full path
                // passes; whether the folder exists is checked only later.
                if (location.IndexOfAny(invalidPathChars) >= 0)
                {
                    System.Windows.MessageBox.Show("保存場所に利用できない文字が使用されています。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The settings are saved as soon as validation passes, before any folder or file
                // is created, so the choices persist even if the user later declines or a write
                // fails.
                Settings.Default.TargetDevice = SelectedTargetDevice;
                Settings.Default.ProjectWidth = ProjectWidth;
                Settings.Default.ProjectHeight = ProjectHeight;
                Settings.Default.ProjectName = ProjectName;
                Settings.Default.Layout = SelectedLayout;
                Settings.Default.Theme = SelectedTheme;

                Settings.Default.Orientation = Orientation;
                Settings.Default.Adjust = Adjust;
                Settings.Default.CreateDir = CreateDir;
                Settings.Default.Location = Location;
                Settings.Default.Save();

                //保存場所がなければ
                if (!string.IsNullOrWhiteSpace(Location) && !Directory.Exists(Location))
                {
                    if (System.Windows.MessageBox.Show("指定されたフォルダーは存在しません。作成しますか？", messageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        // CreateDirectory also creates missing parent folders; any failure is
                        // reported here and ends the attempt.
                        try { Directory.CreateDirectory(Location); }
                        catch
                        {
                            System.Windows.MessageBox.Show("フォルダーの作成に失敗しました。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else { return; }
                }



                //ディレクトリ作成する場合
                if (CreateDir)
                {
                    // Unlike the steps above, a failure here has no local catch and goes to the
                    // outer handler. Example: Location C:\Work and name Demo create C:\Work\Demo,
                    // which then becomes the base of both file paths.
                    Directory.CreateDirectory(Location + "\\" + ProjectName);
                    Location = Location + "\\" + ProjectName;
                }

                //ファイルがすでに存在している場合
                var filePath = Location + "\\" + ProjectName + ".ufp";
                // Example: Location C:\Work, name Demo and CreateDir off give C:\Work\Demo.ufp; No
                // is the default button, and answering No stops before either file is written.
                if (File.Exists(filePath))
                {
                    if (System.Windows.MessageBox.Show($"{filePath}は既に存在します。上書きしますか？", messageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                //新規作成時ファイル出力
                XDocument projectDocument = new XDocument();
                // The project file holds the name and a Business element whose path is relative,
                // so the flow file is expected next to the project file.
                XElement projectElement = new XElement("Project");
                projectElement.SetAttributeValue("ProjectName", ProjectName);

                XElement businessElement = new XElement("Business");
                businessElement.SetAttributeValue("path", ProjectName + ".ufb");
                projectElement.Add(businessElement);

                projectDocument.Add(projectElement);

                // If this save fails nothing has been written, but any folder created above is
                // kept.
                try { projectDocument.Save(filePath); }
                catch
                {
                    System.Windows.MessageBox.Show("ファイルの保存に失敗しました。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //新規作成時ファイル出力
                XDocument flowDocument = new XDocument();
                // The flow file's root carries the project name and the same attribute set as its
                // children, with Level 0 marking the root.
                XElement rootElement = new XElement("ProjectRoot");
                rootElement.SetAttributeValue("SelectedImage", "0");
                rootElement.SetAttributeValue("Level", "0");
                rootElement.SetAttributeValue("SEQ", "1");
                rootElement.SetAttributeValue("Info1", "");
                rootElement.SetAttributeValue("Info2", "");
                rootElement.SetAttributeValue("Info3", "");
                rootElement.SetAttributeValue("Top", "");
                rootElement.SetAttributeValue("Left", "");
                rootElement.SetAttributeValue("Id", "");
                rootElement.SetAttributeValue("Name", ProjectName);

                // The root is created without a namespace, so nsp is the empty namespace. The child
                // elements are then written without a prefix.
                var nsp = rootElement.Name.Namespace;
                // Three Level 1 children follow, numbered by SEQ 1 to 3, each with empty position
                // and identifier attributes and a fixed display name.
                var record = new XElement(nsp + "Element",
                     new XAttribute("SelectedImage", "0"),
                     new XAttribute("Level", "1"),
                     new XAttribute("SEQ", "1"),
                     new XAttribute("Info1", ""),
                     new XAttribute("Info2", ""),
                     new XAttribute("Info3", ""),
                     new XAttribute("Top", ""),
                     new XAttribute("Left", ""),
                     new XAttribute("Id", ""),
                     new XAttribute("Guid", ""),
                     new XAttribute("Name", "業務フロー１")
                     )
                { Value = "" };

                rootElement.Add(record);
                record = new XElement(nsp + "Element",
                    new XAttribute("SelectedImage", "0"),
                    new XAttribute("Level", "1"),
                    new XAttribute("SEQ", "2"),
                    new XAttribute("Info1", ""),
                    new XAttribute("Info2", ""),
                    new XAttribute("Info3", ""),
                    new XAttribute("Top", ""),
                    new XAttribute("Left", ""),
                    new XAttribute("Id", ""),
                    new XAttribute("Guid", ""),
                    new XAttribute("Name", "業務フロー２")
                    )
                { Value = "" };
                rootElement.Add(record);
                record = new XElement(nsp + "Element",
                    new XAttribute("SelectedImage", "0"),
                    new XAttribute("Level", "1"),
                    new XAttribute("SEQ", "3"),
                    new XAttribute("Info1", ""),
                    new XAttribute("Info2", ""),
                    new XAttribute("Info3", ""),
                    new XAttribute("Top", ""),
                    new XAttribute("Left", ""),
                    new XAttribute("Id", ""),
                    new XAttribute("Guid", ""),
                    new XAttribute("Name", "業務フロー３")
                    )
                { Value = "" };
                rootElement.Add(record);
                flowDocument.Add(rootElement);

                // Same base name with the .ufb extension, matching the path recorded in the
                // project file; if this save fails, the .ufp file already written stays on disk.
                filePath = Location + "\\" + ProjectName + ".ufb";

                try { flowDocument.Save(filePath); }
                catch
                {
                    System.Windows.MessageBox.Show("ファイルの保存に失敗しました。", messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 処理が途中で終わらず最後まで通ったら 終了処理
                if (notification != null)
                {
                    // Only a run that saved both files gets here; ProjectPath receives Location
                    // including any subfolder, read before the finally block puts back the chosen
                    // folder.
                    notification.ProjectName = ProjectName;
                    notification.ProjectPath = Location;
                    notification.Confirmed = true;

                    var ver = Assembly.GetExecutingAssembly().GetName().Version;
                    notification.CreationProperties = new NewProjectInfo
                    {
                        app_version = "1.0.0.0",
                        compiler_version = $"{ver.Major}.{ver.Minor}.{ver.Build}.{ver.Revision}",
                        platform = 16,
                        title = projectName,
                        CreateDirectory = CreateDir
                    };

                }

                // The dialog closes only after success; a validation return or an exception leaves
                // it open so the user can correct the input.
                FinishInteraction();

            }
            catch (Exception ex)
            {
                // Shows the message of any exception not handled by the inner catches, such as
                // from subfolder creation, the existence check or FinishInteraction itself.
                System.Windows.MessageBox.Show(ex.Message, messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, including the early returns after validation. When
                // CreateDir is set, Location gets the project name appended, so putting back the
                // location the user chose stops a second attempt from nesting another subfolder
                // inside the first.
                Location = chosenLocation;
            }
        }

        // キャンセル
        private void CancelInteraction()
        {
            // Nothing is saved and the notification is untouched, so Confirmed keeps whatever
            // value it already had.
            FinishInteraction();
        }

        public List<string> TargetDeviceList
        {
            get { return targetDeviceList; }
            set
            {
                targetDeviceList = value;
                RaisePropertyChanged("TargetDeviceList");
            }
        }

        /// <summary>
        /// Plain field setter: change notification is raised on every assignment, even when the
        /// value is the same.
        /// </summary>
        public string SelectedTargetDevice
        {
            get { return selectedTargetDevice; }
            set
            {
                selectedTargetDevice = value;
                RaisePropertyChanged("SelectedTargetDevice");
            }
        }

        /// <summary>
        /// Example: choosing iphone5(1136x568) sets width 1136 and height 568; any string not in
        /// the list leaves both unchanged, and Orientation is not considered.
        /// </summary>
        private void TargetDeviceSelectionChange()
        {
            if (selectedTargetDevice == "汎用(960x540)")
            {
                ProjectWidth = 960;
                ProjectHeight = 540;
            }
            else if (selectedTargetDevice == "汎用(1280x720)")
            {
                ProjectWidth = 1280;
                ProjectHeight = 720;
            }
            else if (selectedTargetDevice == "汎用(1920x1080)")
            {
                ProjectWidth = 1920;
                ProjectHeight = 1080;
            }
            else if (selectedTargetDevice == "iphone5(1136x568)")
            {
                ProjectWidth = 1136;
                ProjectHeight = 568;
            }
            else if (selectedTargetDevice == "iphone6/7/8(1334x750)")
            {
                ProjectWidth = 1334;
                ProjectHeight = 750;
            }
            else if (selectedTargetDevice == "iphoneX(2436x1125)")
            {
                ProjectWidth = 2436;
                ProjectHeight = 1125;
            }
        }


        public List<string> LayoutList
        {
            get { return layoutList; }
            set
            {
                layoutList = value;
                RaisePropertyChanged("LayoutList");
            }
        }

        public string SelectedLayout
        {
            get { return selectedLayout; }
            set
            {
                selectedLayout = value;
                RaisePropertyChanged("SelectedLayout");
            }
        }

        public List<string> ThemeList
        {
            get { return themeList; }
            set
            {
                themeList = value;
                RaisePropertyChanged("ThemeList");
            }
        }

        public string SelectedTheme
        {
            get { return selectedTheme; }
            set
            {
                selectedTheme = value;
                RaisePropertyChanged("SelectedTheme");
            }
        }


        /// <summary>
        /// Falls back to the user's Documents folder followed by \Flow when no location was saved;
        /// the folder is not created here, only checked and offered for creation on confirmation.
        /// </summary>
        private string GetInitLocationPath()
        {
            // 自動記憶が有効になってない場合 空白になっている為

            var path = Settings.Default.Location.ToString();
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Flow";
            }

            return path;
        }

        /// <summary>
        /// Same mapping as in the constructor, but driven by the selected value; an unknown name
        /// here keeps the previous preview and colours rather than clearing them.
        /// </summary>
        private void ThemeSelectionChange()
        {
            if (selectedTheme == "Dark")
            {
                ThemeImage = "../images/Dark.png";
                ProjectGridBackground = Theme.Unidesigner_Dark_GridBackground;
                ProjectBackground = Theme.Unidesigner_Dark_Background;
                ProjectForeground = Theme.Unidesigner_Dark_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Dark_Borderbrush;
            }
            else if (selectedTheme == "Sophisticated")
            {
                ThemeImage = "../images/Sophisticated.png";
                ProjectGridBackground = Theme.Unidesigner_Sophisticated_GridBackground;
                ProjectBackground = Theme.Unidesigner_Sophisticated_Background;
                ProjectForeground = Theme.Unidesigner_Sophisticated_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Sophisticated_Borderbrush;
            }
            else if (selectedTheme == "Clean")
            {
                ThemeImage = "../images/Clean.png";
                ProjectGridBackground = Theme.Unidesigner_Clean_GridBackground;
                ProjectBackground = Theme.Unidesigner_Clean_Background;
                ProjectForeground = Theme.Unidesigner_Clean_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Clean_Borderbrush;
            }
            else if (selectedTheme == "Elegant")
            {
                ThemeImage = "../images/Elegant.png";
                ProjectGridBackground = Theme.Unidesigner_Elegant_GridBackground;
                ProjectBackground = Theme.Unidesigner_Elegant_Background;
                ProjectForeground = Theme.Unidesigner_Elegant_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Elegant_Borderbrush;
            }
            else if (selectedTheme == "Evolution")
            {
                ThemeImage = "../images/Evolution.png";
                ProjectGridBackground = Theme.Unidesigner_Evolution_GridBackground;
                ProjectBackground = Theme.Unidesigner_Evolution_Background;
                ProjectForeground = Theme.Unidesigner_Evolution_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Evolution_Borderbrush;
            }
            else if (selectedTheme == "Spark")
            {
                ThemeImage = "../images/Spark.png";
                ProjectGridBackground = Theme.Unidesigner_Spark_GridBackground;
                ProjectBackground = Theme.Unidesigner_Spark_Background;
                ProjectForeground = Theme.Unidesigner_Spark_Foreground;
                ProjectBorderBrush = Theme.Unidesigner_Spark_Borderbrush;
            }
        }

        private void ProjectLocationButton()
        {
            // The browser opens at the current Location only when that folder exists; cancelling
            // the dialog leaves Location unchanged.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            string inputPath = Location;

            if (!string.IsNullOrWhiteSpace(inputPath) && Directory.Exists(inputPath))
            {
                dialog.SelectedPath = inputPath;
            }
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Location = dialog.SelectedPath;
            }
        }


    }
}
