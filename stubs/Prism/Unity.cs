// Stand-in for Prism 6 (Prism.Unity): the bootstrapper that starts the program on a Unity
// container, and navigation registration.
using System;
using System.Linq;
using System.Windows;
using Prism.Events;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        /// <summary>
        /// Builds the module catalog, then the container, then the shell (whose region hosts join the
        /// region manager as its XAML loads), then initializes every module in catalog order.
        /// </summary>
        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual IUnityContainer CreateContainer() => new UnityContainer();

        /// <summary>Registers the catalog, and one event aggregator and one region manager for the whole program.</summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance(ModuleCatalog);
            Container.RegisterInstance<IEventAggregator>(new EventAggregator(), new ContainerControlledLifetimeManager());
            var regionManager = new RegionManager
            {
                Resolve = (type, name) => Container.Resolve(type, name),
            };
            Container.RegisterInstance<IRegionManager>(regionManager, new ContainerControlledLifetimeManager());
            RegionManager.Shell = regionManager;
            ViewModelLocator.ViewModelFactory = type => Container.Resolve(type);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            foreach (var module in ModuleCatalog.Modules.ToList())
            {
                var type = Type.GetType(module.ModuleType, true);
                ((IModule)Container.Resolve(type)).Initialize();
            }
        }
    }

    public static class UnityExtensions
    {
        /// <summary>Registers T so that region navigation finds it by its class name.</summary>
        public static IUnityContainer RegisterTypeForNavigation<T>(this IUnityContainer container)
        {
            return container.RegisterType(typeof(object), typeof(T), typeof(T).Name);
        }
    }
}
