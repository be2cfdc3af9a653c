using Unity;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using TelvoTra.Modules.Transition.Views;

namespace TelvoTra.Modules.Transition
{
    /// <summary>
    /// Prism module that makes TransitionView available to region navigation, under the name the
    /// editor switcher uses.
    /// </summary>
    public class TransitionModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        public TransitionModule(RegionManager regionManager, IUnityContainer container)
        {
            RegionManager = regionManager;
            Container = container;
        }

        public void Initialize()
        {
            Container.RegisterTypeForNavigation<TransitionView>();
        }
    }
}
