/*
 * Starts the application through Prism's Unity bootstrapper, whose Run calls these overrides in a
 * fixed order. The module catalog is filled first, then the container is configured, and only
 * after that is the shell window resolved and shown. ConfigureContainer must resolve the region
 * manager and event aggregator that base.ConfigureContainer registers before it can build the
 * shared view models. It also subscribes the flow logger last, once every registration it might
 * resolve is in place.
 */
using Unity;
using Unity.Lifetime;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System.Windows;
using TelvoTra.Modules.Business;
using TelvoTra.Modules.Business.ViewModels;
using TelvoTra.Modules.Debug;
using TelvoTra.Modules.Designer;
using TelvoTra.Modules.Designer.ViewModels;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.Manager;
using TelvoTra.Infrastructure.Manager.UserTracking;
using TelvoTra.Infrastructure.Services;
using TelvoTra.Infrastructure.ViewModels;
using TelvoTra.Modules.Start;
using TelvoTra.Modules.Start.ViewModels;
using TelvoTra.Modules.Transition;
using TelvoTra.Modules.Transition.ViewModels;

namespace TelvoTra
{
    /// <summary>
    /// Unity-based Prism bootstrapper that builds the shell window, registers the feature modules
    /// and pre-registers shared view models and services.
    /// </summary>
    internal class TelvoTraBootstrapper : UnityBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            // Resolving through the container lets Unity inject the window's dependencies. Because
            // WPF makes the first window created the application's main window, InitializeShell
            // can show it.
            return Container.Resolve<Views.MainWindow>();
        }

        protected override void InitializeShell()
        {
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureModuleCatalog()
        {
            base.ConfigureModuleCatalog();

            // The cast gives access to the AddModule overloads of the concrete ModuleCatalog
            // class.
            var catalog = (ModuleCatalog)ModuleCatalog;
            catalog.AddModule(typeof(StartModule));
            catalog.AddModule(typeof(BusinessModule));
            catalog.AddModule(typeof(DesignerModule));
            var typeTransition = typeof(TransitionModule);
            // This module is added through an explicit ModuleInfo, named after its class and
            // located by assembly-qualified type name. With WhenAvailable it is initialized as
            // soon as the catalog loads, not on demand.
            catalog.AddModule(
                new ModuleInfo()
                {
                    ModuleName = typeTransition.Name,
                    ModuleType = typeTransition.AssemblyQualifiedName,
                    InitializationMode = InitializationMode.WhenAvailable
                }
                );
            catalog.AddModule(typeof(DebugModule));
        }

        protected override void ConfigureContainer()
        {
            // Must run first so the Prism services resolved below are already registered.
            base.ConfigureContainer();
            var regionManager = Container.Resolve<IRegionManager>();
            var eventAggregator = Container.Resolve<IEventAggregator>();
            // These view models are built by hand and registered as instances with a
            // container-controlled lifetime. Every later resolve therefore returns the same
            // object.
            Container.RegisterInstance(new TransitionViewModel(regionManager, eventAggregator, Container), new ContainerControlledLifetimeManager());
            Container.RegisterInstance(new BusinessViewModel(regionManager, Container, eventAggregator), new ContainerControlledLifetimeManager());
            Container.RegisterInstance(new DesignerViewModel(regionManager, eventAggregator, Container), new ContainerControlledLifetimeManager());
            // One start page and one editor switch, so the menu reaches the ones on screen and
            // the switch knows the open project from the start.
            Container.RegisterType<StartViewModel>(new ContainerControlledLifetimeManager());
            Container.RegisterType<EditorSwitcherViewModel>(new ContainerControlledLifetimeManager());
            // The Flow licence, as the .uap export reads it, and the file service.
            Container.RegisterInstance<IRegistration>(new LicenseManager(LicenseType.WindowsFlow), new ContainerControlledLifetimeManager());
            // Registered with no lifetime manager, so each resolve creates a new
            // FileOperationService.
            Container.RegisterType<IFileOperationService, FileOperationService>();
            GAFlowLogger.Instance.SubscribeEvents(eventAggregator, Container);
        }
    }
}
