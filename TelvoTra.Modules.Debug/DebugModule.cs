using Unity;
using Unity.Lifetime;
using Prism.Modularity;

namespace TelvoTra.Modules.Debug
{
    /// <summary>
    /// Prism module that gives the shell its preview: one PreviewService for the whole program,
    /// which the Preview menu's start and stop commands call.
    /// </summary>
    public class DebugModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        public DebugModule(IUnityContainer container)
        {
            Container = container;
        }

        public void Initialize()
        {
            Container.RegisterType<PreviewService>(new ContainerControlledLifetimeManager());
        }
    }
}
