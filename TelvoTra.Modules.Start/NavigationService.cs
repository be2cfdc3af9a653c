using System;
using Prism.Events;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;
using TelvoTra.Infrastructure.Services;

namespace TelvoTra.Modules.Start
{
    /// <summary>
    /// Opens a project from the start page and hands it to the editors.
    /// </summary>
    public class NavigationService
    {
        public const string ContentRegion = "ContentRegion";

        private readonly IEventAggregator _ea;
        private readonly IRegionManager _regionManager;

        public NavigationService(IEventAggregator ea, IRegionManager regionManager)
        {
            _ea = ea;
            _regionManager = regionManager;
        }

        /// <summary>
        /// Loads the whole project at path, gives it to the editors (as the content region's
        /// context and through UniProjectEvent), shows view in the content region, then runs
        /// onOpened. A new project's name is given as newName. A project that cannot be read
        /// throws before anything is shown.
        /// </summary>
        public void OpenProject(string view, string path, Action<ProjectFile> onOpened, string newName)
        {
            // The designer's form models belong to the project that was open before.
            FormModel.ClearInstanceCache();
            var project = new ProjectFile { Path = path, FileOperationService = new FileOperationService() };
            project.LoadWholeProject();
            if (newName != null)
            {
                project.Value.ProjectName = newName;
            }

            _regionManager.Regions[ContentRegion].Context = project;
            _ea.GetEvent<UniProjectEvent>().Publish(project);
            _regionManager.RequestNavigate(ContentRegion, new Uri(view, UriKind.Relative), result => onOpened?.Invoke(project));
        }
    }
}
