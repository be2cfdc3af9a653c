using System;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using SyvaRel;
using TelvoTra.Infrastructure;

namespace TelvoTra.Modules.Designer.ViewModels
{
    /// <summary>
    /// The project's resources: files are imported into the project, and the one picked is shown
    /// in the property list. Dragged onto the canvas, a resource is linked or placed as an image.
    /// </summary>
    public class ResourceViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly IRegionManager _rm;
        private ProjectFile _Project;
        private ResourceInfo _SelectedResource;

        public ProjectFile Project
        {
            get => _Project;
            set => SetProperty(ref _Project, value);
        }

        public ResourceInfo SelectedResource
        {
            get => _SelectedResource;
            set
            {
                if (SetProperty(ref _SelectedResource, value) && value != null)
                {
                    _rm.RequestNavigate("PropertyListRegion", new Uri("ResourcePropertyView", UriKind.Relative), nr =>
                    {
                        _ea.GetEvent<ResourceSelectedEvent>().Publish(value);
                    });
                }
            }
        }

        public DelegateCommand ImportCommand { get; }

        public ResourceViewModel(IRegionManager rm, IEventAggregator ea)
        {
            _rm = rm;
            _ea = ea;
            // As the other designer views do, the project is first read from the region.
            Project = _rm.Regions[Views.Designer.ResourceListRegion].Context as ProjectFile;
            _ea.GetEvent<UniProjectEvent>().Subscribe(project => Project = project);
            ImportCommand = new DelegateCommand(ExecuteImport);
        }

        private void ExecuteImport()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "リソース|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.pdf;*.mp3;*.mp4|すべてのファイル|*.*",
            };
            if (dialog.ShowDialog() == true)
            {
                SelectedResource = Import(dialog.FileName) ?? SelectedResource;
            }
        }

        /// <summary>
        /// Adds the file to the project's resources as one undo step; null when the file cannot be
        /// read as a resource.
        /// </summary>
        public ResourceInfo Import(string path)
        {
            if (Project?.Value == null)
            {
                return null;
            }
            var resource = ResourceInfo.CreateInstance(Project, path);
            if (resource == null)
            {
                return null;
            }
            using (Project.Value.Rollbacker?.CreateCommandGroup("ImportResource"))
            {
                resource.SetupParent(Project.Value);
                Project.Value.ResourceList.Add(resource);
            }
            return resource;
        }
    }
}
