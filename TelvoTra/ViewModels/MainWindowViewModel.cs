using System;
using System.Windows;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.ViewModels;
using TelvoTra.Modules.Debug;
using TelvoTra.Modules.Start.ViewModels;
using Unity;

namespace TelvoTra.ViewModels
{
    /// <summary>
    /// The main window's menu: each command calls what the modules already have, and the open
    /// project comes from UniProjectEvent.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private const string ContentRegion = "ContentRegion";

        private readonly IRegionManager _rm;
        private readonly IEventAggregator _ea;
        private readonly IUnityContainer _container;
        private ProjectFile _Project;

        public ProjectFile Project
        {
            get => _Project;
            set
            {
                SetProperty(ref _Project, value);
                SaveAllCommand.RaiseCanExecuteChanged();
                CloseProjectCommand.RaiseCanExecuteChanged();
                StartPreviewCommand.RaiseCanExecuteChanged();
                SettingCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The editor switch the editors' own switcher bars share (Start Page, Business,
        /// Transition, Design).
        /// </summary>
        public EditorSwitcherViewModel EditorSwitcher { get; }

        public DelegateCommand NewProjectCommand { get; }
        public DelegateCommand OpenProjectCommand { get; }
        public DelegateCommand SaveAllCommand { get; }
        public DelegateCommand CloseProjectCommand { get; }
        public DelegateCommand ExitCommand { get; }
        public DelegateCommand StartPreviewCommand { get; }
        public DelegateCommand StopPreviewCommand { get; }
        public DelegateCommand StartRealTimePreviewCommand { get; }
        public DelegateCommand StopRealTimePreviewCommand { get; }
        public DelegateCommand SettingCommand { get; }
        public DelegateCommand VersionCommand { get; }
        public DelegateCommand LicenseInfoCommand { get; }
        public DelegateCommand UserRegistrationCommand { get; }

        public InteractionRequest<FlowSettingNotification> FlowSettingRequest { get; } = new InteractionRequest<FlowSettingNotification>();
        public InteractionRequest<VersionInfoNotification> VersionInfoRequest { get; } = new InteractionRequest<VersionInfoNotification>();
        public InteractionRequest<RegistrationNotification> RegistrationRequest { get; } = new InteractionRequest<RegistrationNotification>();

        public MainWindowViewModel(IRegionManager rm, IEventAggregator ea, IUnityContainer container)
        {
            _rm = rm;
            _ea = ea;
            _container = container;
            EditorSwitcher = container.Resolve<EditorSwitcherViewModel>();

            // New and open are the start page's own commands, run with the start page shown, once a
            // changed project has been saved or let go.
            NewProjectCommand = new DelegateCommand(() => OnStartPage(start => start.StartNewProjectCommand.Execute()));
            OpenProjectCommand = new DelegateCommand(() => OnStartPage(start => start.OpenProjectCommand.Execute()));
            SaveAllCommand = new DelegateCommand(() => Save(), () => Project != null);
            CloseProjectCommand = new DelegateCommand(CloseProject, () => Project != null);
            ExitCommand = new DelegateCommand(() => Application.Current.MainWindow.Close());

            // The previewer runs the saved project, so a save that fails starts nothing.
            StartPreviewCommand = new DelegateCommand(() => { if (Save()) Preview.StartPreview(Project); }, () => Project != null);
            StopPreviewCommand = new DelegateCommand(() => Preview.StopPreview());
            StartRealTimePreviewCommand = new DelegateCommand(() => Preview.StartRealTimePreview());
            StopRealTimePreviewCommand = new DelegateCommand(() => Preview.StopRealTimePreview());

            // The project's settings; with no project the same dialog shows only the licences.
            SettingCommand = new DelegateCommand(() => FlowSettingRequest.Raise(new FlowSettingNotification { Title = "プロジェクトの設定", Project = Project }), () => Project != null);
            LicenseInfoCommand = new DelegateCommand(() => FlowSettingRequest.Raise(new FlowSettingNotification { Title = "ライセンス情報" }));
            VersionCommand = new DelegateCommand(() => VersionInfoRequest.Raise(new VersionInfoNotification { Title = "バージョン情報" }));
            UserRegistrationCommand = new DelegateCommand(async () => await RegistrationUtility.InputNotificationExecute(_ea, _container.Resolve<IRegistration>(), RegistrationRequest));

            _ea.GetEvent<UniProjectEvent>().Subscribe(project => Project = project);
        }

        /// <summary>
        /// DebugModule registers it when the modules start, after this window is made.
        /// </summary>
        private PreviewService Preview => _container.Resolve<PreviewService>();

        private void OnStartPage(Action<StartViewModel> action)
        {
            if (!ConfirmSaveProject())
            {
                return;
            }
            _rm.RequestNavigate(ContentRegion, new Uri("StartView", UriKind.Relative), nr => action(_container.Resolve<StartViewModel>()));
        }

        /// <summary>
        /// Saves the whole project (which also exports its .uap with the registered licence); a
        /// save that fails says why and returns false.
        /// </summary>
        private bool Save()
        {
            try
            {
                Project.SaveWholeProject();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "保存できませんでした", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            _ea.GetEvent<SaveEvent>().Publish();
            return true;
        }

        /// <summary>
        /// After asking to save a changed project, the editors are left without it and the start
        /// page is shown.
        /// </summary>
        private void CloseProject()
        {
            if (!ConfirmSaveProject())
            {
                return;
            }
            _ea.GetEvent<UniProjectEvent>().Publish(null);
            _ea.GetEvent<CloseEvent>().Publish();
            _rm.RequestNavigate(ContentRegion, new Uri("StartView", UriKind.Relative), null);
        }

        /// <summary>
        /// Before the window closes (or the project does): with unsaved changes in the open
        /// project, asks whether to save them. Yes saves, and a save that fails keeps the window;
        /// No goes on without saving; Cancel keeps the window. Nothing to save goes on.
        /// </summary>
        public bool ConfirmSaveProject()
        {
            if (Project?.Value == null || !(Project.Value.CheckDirty() || Project.IsBusinessFileDirty))
            {
                return true;
            }
            switch (MessageBox.Show("プロジェクトは変更されています。保存しますか？", "TelvoTra", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return Save();
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }
    }
}
