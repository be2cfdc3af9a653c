using Prism.Events;
using Prism.Mvvm;
using SyvaRel;

namespace TelvoTra.Modules.Designer.ViewModels
{
    /// <summary>
    /// The resource picked in the resource list, for its property view.
    /// </summary>
    public class ResourcePropertyViewModel : BindableBase
    {
        private ResourceInfo _Resource;

        public ResourceInfo Resource
        {
            get => _Resource;
            set => SetProperty(ref _Resource, value);
        }

        public ResourcePropertyViewModel(IEventAggregator ea)
        {
            ea.GetEvent<ResourceSelectedEvent>().Subscribe(resource => Resource = resource);
        }
    }
}
