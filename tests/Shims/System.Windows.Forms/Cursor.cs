// Test helper standing in for System.Windows.Forms.Cursor, which .NET on Linux lacks.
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
