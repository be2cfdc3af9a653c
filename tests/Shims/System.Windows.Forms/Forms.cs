// Test helper standing in for the WinForms cursor and folder dialog, which .NET on Linux lacks.
namespace System.Windows.Forms
{
    public class Cursor
    {
        public static Cursor Current { get; set; }
    }

    public static class Cursors
    {
        public static Cursor WaitCursor { get; } = new Cursor();

        public static Cursor Default { get; } = new Cursor();
    }
}

namespace System.Windows.Forms
{
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public abstract class CommonDialog
    {
        public DialogResult ShowDialog() => RunDialog() ? DialogResult.OK : DialogResult.Cancel;

        protected abstract bool RunDialog();
    }

    /// <summary>
    /// Answers OK with the folder a test chose through NextFolder, or Cancel when none was chosen.
    /// </summary>
    public class FolderBrowserDialog : CommonDialog
    {
        public static string NextFolder { get; set; }

        public string Description { get; set; }

        public Environment.SpecialFolder RootFolder { get; set; }

        public string SelectedPath { get; set; }

        public bool ShowNewFolderButton { get; set; }

        protected override bool RunDialog()
        {
            if (NextFolder == null)
            {
                return false;
            }
            SelectedPath = NextFolder;
            NextFolder = null;
            return true;
        }
    }
}
