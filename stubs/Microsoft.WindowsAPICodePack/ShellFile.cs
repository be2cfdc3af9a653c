// Stand-in for the Windows API Code Pack. The Windows shell's thumbnail handlers are not rebuilt:
// a file's thumbnail is a plain tile that names the file's extension.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail(this);
        }

        public string Path { get; }

        public ShellThumbnail Thumbnail { get; }

        /// <summary>The file must exist, as it must for the shell.</summary>
        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }
            return new ShellFile(path);
        }

        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        private readonly ShellFile file;

        internal ShellThumbnail(ShellFile file)
        {
            this.file = file;
        }

        /// <summary>A new 256 x 256 bitmap each time; the caller owns it.</summary>
        public Bitmap ExtraLargeBitmap
        {
            get
            {
                var bitmap = new Bitmap(256, 256);
                using (var g = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 40))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.Clear(Color.WhiteSmoke);
                    g.DrawRectangle(Pens.Gray, 0, 0, 255, 255);
                    var text = System.IO.Path.GetExtension(file.Path).TrimStart('.').ToUpperInvariant();
                    g.DrawString(text, font, Brushes.DimGray, new RectangleF(0, 0, 256, 256), format);
                }
                return bitmap;
            }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>The program imports this namespace and calls nothing in it.</summary>
    public class CommonOpenFileDialog
    {
    }
}
