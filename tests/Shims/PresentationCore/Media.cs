// Test helper standing in for the WPF colour and bitmap types that the form model names.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0xFF, 0, 0, 0);
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public static Color Gray => Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>No bitmap is drawn in the tests: layouts only carry a null one.</summary>
    public class WriteableBitmap
    {
        public WriteableBitmap Clone() => new WriteableBitmap();
    }
}
