using System.Windows;
using Prism.Regions;
using Unity;

namespace TelvoTra
{
    /// <summary>
    /// The entry point: runs the bootstrapper, which shows the main window with the modules
    /// loaded, and opens the start page in it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var bootstrapper = new TelvoTraBootstrapper();
            bootstrapper.Run();
            bootstrapper.Container.Resolve<IRegionManager>().RequestNavigate("ContentRegion", "StartView", null);
        }
    }
}
