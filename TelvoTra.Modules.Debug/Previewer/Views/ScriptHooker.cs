using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace TelvoTra.Modules.Previewer.Views
{
    /// <summary>
    /// The object a previewer page reaches as window.external: a web view's, which knows its
    /// browser and GPS timeout, or a draw view's, which hands its page the view's settings.
    /// </summary>
    [ComVisible(true)]
    public class ScriptHooker
    {
        private readonly WebBrowser webView;
        private readonly long gpsTimeout;
        private readonly long uniId;
        private readonly string jsonEnv;

        public ScriptHooker(WebBrowser webView, long gpsTimeout)
        {
            this.webView = webView;
            this.gpsTimeout = gpsTimeout;
        }

        public ScriptHooker(long uniId, string jsonEnv)
        {
            this.uniId = uniId;
            this.jsonEnv = jsonEnv;
        }

        /// <summary>
        /// The draw view's settings (pen size, buttons) as JSON; drawing.html reads them.
        /// </summary>
        public string GetJsonEnv()
        {
            return jsonEnv;
        }
    }
}
