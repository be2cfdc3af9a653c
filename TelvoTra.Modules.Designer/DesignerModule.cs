/*
 * Prism module that wires the designer's views into Unity and into named regions. Initialize first
 * registers each view type for navigation, then attaches views to the regions that Views.Designer
 * names, so Prism creates and adds them when those regions appear. Container and RegionManager are
 * marked for Unity property injection and are also set in the constructor, so Initialize can use
 * them either way.
 */
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using Unity;
using Xceed.Wpf.Toolkit.PropertyGrid;
using TelvoTra.Modules.Designer.Views;
using System.Windows;

namespace TelvoTra.Modules.Designer
{
    public class DesignerModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        public DesignerModule(RegionManager regionManager, IUnityContainer container)
        {
            this.RegionManager = regionManager;
            this.Container = container;
        }

        public void Initialize()
        {
            // These registrations must run before any by-name navigation to these views.
            Container.RegisterTypeForNavigation<CentralDesignView>();
            Container.RegisterTypeForNavigation<ControlPropertyView>();
            Container.RegisterTypeForNavigation<Views.Designer>();
            Container.RegisterTypeForNavigation<FormPropertyView>();
            Container.RegisterTypeForNavigation<FormsView>();
            Container.RegisterTypeForNavigation<EmptyView>();
            Container.RegisterTypeForNavigation<MemoView>();
            Container.RegisterTypeForNavigation<PropertyView>();
            Container.RegisterTypeForNavigation<ResourceView>();
            Container.RegisterTypeForNavigation<ResourcePropertyView>();



            // The regions Designer declares, by the names it declares them under.
            RegionManager.RegisterViewWithRegion(Views.Designer.FormListRegion, typeof(FormsView));

            RegionManager.RegisterViewWithRegion(Views.Designer.CentralRegion, typeof(CentralDesignView));
            RegionManager.RegisterViewWithRegion(Views.Designer.ResourceListRegion, typeof(ResourceView));
            RegionManager.RegisterViewWithRegion(Views.Designer.PropertyRegion, typeof(PropertyView));
            // PropertyRegion gets a second registration, so view discovery adds MemoView alongside
            // PropertyView when that region is created.
            RegionManager.RegisterViewWithRegion(Views.Designer.PropertyRegion, typeof(MemoView));
        }
    }
}
