using System.Drawing;

namespace TelvoTra.Modules.Designer.Properties
{
    /// <summary>
    /// The designer's pictures, embedded beside this file: the backgrounds shown under the
    /// transparent parts of a form (plain placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap TransparentBackground_None => Load("TransparentBackground_None.png");

        internal static Bitmap TransparentBackground_Light => Load("TransparentBackground_Light.png");

        internal static Bitmap TransparentBackground_Dark => Load("TransparentBackground_Dark.png");

        /// <summary>
        /// A copy of the picture, so it outlives the resource stream that GDI+ would otherwise keep.
        /// </summary>
        private static Bitmap Load(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + name))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
