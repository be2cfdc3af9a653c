/*
 * Prism module that registers BusinessView with the Unity container as a navigation target when
 * the module is initialized.
 */
using Unity;
using Prism.Modularity;
using Prism.Regions;
using TelvoTra.Modules.Business.Views;
using TelvoTra.Infrastructure;
using Prism.Unity;

namespace TelvoTra.Modules.Business
{
    public class BusinessModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }


        public BusinessModule(RegionManager regionManager, IUnityContainer container) 
        {
            RegionManager = regionManager;
            Container = container;
        }

        public void Initialize()
        {
            // Registers the view under its type name, so navigation requests by that name resolve
            // a BusinessView from the container.
            Container.RegisterTypeForNavigation<BusinessView>();

        }
    }
}
