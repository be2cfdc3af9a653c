using TelvoTra.Modules.Debug;
using Unity;
using Xunit;

namespace TelvoTra.Tests
{
    /// <summary>
    /// The previewer is a WPF window; what runs here is the module's service and the real-time
    /// preview it starts on the engine (the stand-in).
    /// </summary>
    public class DebugTests
    {
        [Fact]
        public void TheModuleGivesTheShellOnePreviewServiceThatStartsAndStopsTheRealTimePreview()
        {
            var container = new UnityContainer();
            new DebugModule(container).Initialize();
            var preview = container.Resolve<PreviewService>();
            Assert.Same(preview, container.Resolve<PreviewService>());

            preview.StartRealTimePreview("1234", 50000);
            Assert.True(preview.IsRealTimePreviewing);
            preview.StopRealTimePreview();
            Assert.False(preview.IsRealTimePreviewing);
        }
    }
}
