using System.Windows;
using System.Windows.Threading;
using Prism.Regions;
using Unity;

namespace TelvoTra
{
    /// <summary>
    /// The entry point: runs the bootstrapper, which shows the main window with the modules
    /// loaded, and opens the start page in it. An error that no job catches is shown, and the
    /// program goes on.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var bootstrapper = new TelvoTraBootstrapper();
            bootstrapper.Run();
            // Once the main window is up; a start that fails still ends the program.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            bootstrapper.Container.Resolve<IRegionManager>().RequestNavigate("ContentRegion", "StartView", null);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "TelvoTra", MessageBoxButton.OK, MessageBoxImage.Error);
            e.Handled = true;
        }
    }
}
