using SyvaRel;
using TelvoTra.Modules.Previewer.Views;

namespace TelvoTra.Modules.Debug
{
    /// <summary>
    /// What the shell's Preview menu calls: a preview runs the saved project in the previewer
    /// window, and a real-time preview runs the engine's developer server that a device pairs
    /// with.
    /// </summary>
    public class PreviewService
    {
        private PreviewerView previewer;

        public bool IsRealTimePreviewing { get; private set; }

        /// <summary>
        /// Shows the previewer running the project, which the caller has saved; a preview already
        /// running is stopped first.
        /// </summary>
        public void StartPreview(ProjectFile project)
        {
            StopPreview();
            previewer = new PreviewerView();
            previewer.Closed += (sender, e) => previewer = null;
            previewer.Show();
            previewer.Start(project);
        }

        /// <summary>
        /// Closing the previewer stops the engine (Window_Closing).
        /// </summary>
        public void StopPreview()
        {
            previewer?.Close();
        }

        /// <summary>
        /// Asks the pairing code and the port the device will use, then starts the developer
        /// server with them; nothing starts when either is not given.
        /// </summary>
        public int? StartRealTimePreview()
        {
            string pairingCode = "", port = "";
            if (TextInputDialog.ShowDialog("ペアリングコード", ref pairingCode, TEXT_INPUT_TYPE.NUMBER)
                && TextInputDialog.ShowDialog("ポート番号", ref port, TEXT_INPUT_TYPE.NUMBER)
                && int.TryParse(port, out var number) && pairingCode.Length > 0)
            {
                return StartRealTimePreview(pairingCode, number);
            }
            return null;
        }

        /// <summary>
        /// Starts the developer server; the engine's answer is returned.
        /// </summary>
        public int StartRealTimePreview(string pairingCode, int port)
        {
            var result = DesignerRosetta.DevEnvStartServer(pairingCode, port);
            IsRealTimePreviewing = true;
            return result;
        }

        public int StopRealTimePreview()
        {
            IsRealTimePreviewing = false;
            return WindowsRosetta.DevEnvStop();
        }
    }
}
