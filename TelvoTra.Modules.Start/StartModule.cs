/*
 * A Prism module that registers StartView with the Unity container, so that region navigation can
 * reach it.
 */
using Unity;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;

using TelvoTra.Modules.Start.Views;

namespace TelvoTra.Modules.Start
{
    public class StartModule : IModule
    {
        /// <summary>
        /// Set by the constructor and also open to Unity property injection.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        public StartModule(RegionManager regionManager, IUnityContainer container)
        {
            this.RegionManager = regionManager;
            this.Container = container;
        }

        public void Initialize()
        {
            Container.RegisterTypeForNavigation<StartView>();
        }
    }
}
